/*
 * Tracks a pin-point selection over a session opened from a file: a mode (None, Primary, Secondary
 * or Both) plus a primary and a secondary index into the session layout. It also keeps the
 * layout's middle Response component snapped to the sample of the primary pin point. Layout edits
 * are built as IMergeable changes and applied through the session's change tracker. A batched
 * subscription on that tracker re-runs the frame-type rules whenever "FrameTypeDefinition"
 * changes. The mode switchers, the index setters and UpdatePinPointModeForFrameType all read and
 * write the same three fields, and they report results as "PinPointMode", "PinPoints" and
 * "Orientation" notifications. The class also writes its state to a keyed byte blob and reads it
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using S4.SoundSources.DllInterfaceTypes;

namespace BrivaTia
{
    /// <summary>
    /// Owns one session document and the pin-point state over it; the state is meaningful only
    /// while the layout's Buffer.Sink.Snapshot stays in step with the mode rules applied in
    /// UpdatePinPointModeForFrameType.
    /// </summary>
    public class PinPointController
    {
        /// <summary>
        /// Largest gap between the middle Response component and the primary pin point's sample
        /// that still counts as snapped; for example, values 3.000005 and 3.0 count as equal, so
        /// SwitchToSecondaryMode issues no change.
        /// </summary>
        static private readonly double PinPointTolerance = 0.00001D;
        /// <summary>
        /// Static and shared by every controller; it is filled once by the static constructor, and
        /// LevelSteps hands out this same list, so a change made through one instance shows up in
        /// all of them.
        /// </summary>
        static private readonly List<double> levelSteps = new List<double>();
        /// <summary>
        /// Persisted by SerializeConfiguration and replaced through the Label property on restore,
        /// so listeners hear about the change.
        /// </summary>
        private string label = "Sequenza";
        private readonly Document session;
        private readonly SessionLoader sessionLoader;
        private readonly ChangeTracker commandChannel;
        private readonly StaticsCalculator externalMessageSource;
        private readonly ContextBinding<IObservable> configurationBinding;
        /// <summary>
        /// A value of -1 means no primary pin point; the constructor sets it to -1 only when the
        /// snapshot is invalid.
        /// </summary>
        private int primaryPinPointIndex;
        /// <summary>
        /// A value of -1 means no secondary pin point; the setter stores a non-negative value only
        /// in Secondary or Both mode.
        /// </summary>
        private int secondaryPinPointIndex = -1;
        private PinPointMode pinPointMode;
        private readonly CabinetFilterSettings pinPointCollection;
        /// <summary>
        /// Replaced as a whole by the ExternalMessages setter and appended to AllMessages after the
        /// calculator's messages.
        /// </summary>
        private List<Message> externalMessages = new List<Message>();

        /// <summary>
        /// The subscription is created and initialized before the mode is chosen. With a valid
        /// snapshot, the controller starts in Primary and SwitchToSecondaryMode then moves it to
        /// Secondary, taking the nearest pin point and snapping Response to it. Otherwise it stays
        /// in None with no primary pin point.
        /// </summary>
        public PinPointController(string filename)
        {
            sessionLoader = SessionFactory.Open(new FileInfo(filename));
            session = sessionLoader.LinearArrayNetwork();
            commandChannel = session.StateManager;

            externalMessageSource = new StaticsCalculator(this);

            pinPointCollection = new CabinetFilterSettings(session, this);

            configurationBinding = commandChannel.CreateSubscription<IObservable>();
            // The handler receives batches of (source, change args) pairs rather than single
            // events.
            configurationBinding.PropertyChanged += new PropertyChangedBatchHandler<IObservable>(OnConfigurationChanged);
            configurationBinding.Initialize();

            if (session.Layout.Buffer.Sink.Snapshot.IsValid)
            {
                pinPointMode = PinPointMode.Primary;
                // Starting from Primary is needed because SwitchToSecondaryMode acts only on
                // Primary or Both; from None it would do nothing.
                SwitchToSecondaryMode();
            }
            else
            {
                pinPointMode = PinPointMode.None;
            }

            // This check is false only on the path that set None, so the primary index is cleared
            // only there.
            if (!session.Layout.Buffer.Sink.Snapshot.IsValid)
            {
                primaryPinPointIndex = -1;
            }
            // Raised unconditionally so listeners learn the initial state even if the mode switch
            // above reported nothing.
            RaisePropertyChanged("PinPointMode");
            RaisePropertyChanged("PinPoints");
        }

        internal byte[] Id
        {
            get
            {
                return session.Id;
            }
        }

        /// <summary>
        /// Reads the Average of the result at idx; idx is passed straight to the results list
        /// without a range check here.
        /// </summary>
        internal double GetChannelValue(int idx)
        {
            return session.Layout.Buffer.Results[idx].Average;
        }

        /// <summary>
        /// The new average is applied as a change through the tracker, so it goes the same way as
        /// every other layout edit in this class.
        /// </summary>
        internal void SetChannelValue(int idx, double value)
        {
            IMergeable change = session.Layout.Buffer.Results[idx].AddAverage(value);
            commandChannel.ExecuteChange(change);
        }

        /// <summary>
        /// Writes five values under keys prefixed "FocusConfiguration"; RestoreConfiguration reads
        /// the same key names back, so the two methods must stay in step.
        /// </summary>
        internal byte[] SerializeConfiguration()
        {
            ConfigWriter writer = new ConfigWriter();

            ConfigKey key = new ConfigKey("FocusConfiguration");
            writer.PutValue(key + "Label", this.label); writer.PutValue(key + "PinPointMode", (int)pinPointMode);
            writer.PutValue(key + "PrimaryPinPointIndex", primaryPinPointIndex); writer.PutValue(key + "SecondaryPinPointIndex", secondaryPinPointIndex);
            // The raw layout bytes are stored so a restore can reapply the whole layout, not only
            // the pin-point indices.
            writer.PutValue(key + "XglcConfig", session.Layout.Raw);
            return writer.ToBytes(true);
        }

        /// <summary>
        /// Applies raw layout bytes only and leaves the mode and indices untouched. The collection
        /// is unsubscribed while the change runs so it does not react to this controller's own
        /// edit. It is then resubscribed and re-reads its filters, so it reflects the new layout.
        /// </summary>
        public void ApplyPinPointData(byte[] state)
        {
            IMergeable change = session.Layout.AddRaw(state);
            pinPointCollection.UnsubscribeConfigChanged();
            commandChannel.ExecuteChange(change);
            pinPointCollection.SubscribeConfigChanged();
            pinPointCollection.ReadFiltersFromDevice();
            RaisePropertyChanged("PinPoints");
            RaisePropertyChanged("PinPointMode");
            RaisePropertyChanged("PinPointSettingLoadedFromFocusConfig");
        }

        /// <summary>
        /// Keys that are missing fall back to defaults: an empty label, a mode of 0, indices of -1
        /// and empty raw bytes. The mode and indices are written straight into the fields without
        /// the frame-type rules being applied.
        /// </summary>
        internal void RestoreConfiguration(byte[] state)
        {
            ConfigWriter reader = new ConfigWriter();
            reader.Load(state, true);

            ConfigKey key = new ConfigKey("FocusConfiguration");
            // Assigned through the property so a "Label" notification fires when the stored label
            // differs from the current one.
            string storedLabel; reader.GetValue(key + "Label", out storedLabel, ""); this.Label = storedLabel;
            int storedMode; reader.GetValue(key + "PinPointMode", out storedMode, 0); pinPointMode = (PinPointMode)storedMode;
            reader.GetValue(key + "PrimaryPinPointIndex", out primaryPinPointIndex, -1); reader.GetValue(key + "SecondaryPinPointIndex", out secondaryPinPointIndex, -1);
            byte[] tempXgl; reader.GetValue(key + "XglcConfig", out tempXgl, new byte[0]);
            IMergeable change = session.Layout.AddRaw(tempXgl);
            // This is the same unsubscribe, execute, resubscribe and re-read order as in
            // ApplyPinPointData, for the same reason.
            pinPointCollection.UnsubscribeConfigChanged();
            commandChannel.ExecuteChange(change);

            pinPointCollection.SubscribeConfigChanged();
            pinPointCollection.ReadFiltersFromDevice();
            RaisePropertyChanged("PinPoints");
            RaisePropertyChanged("PinPointMode");
            RaisePropertyChanged("PinPointSettingLoadedFromFocusConfig");
        }

        /// <summary>
        /// Counts results whose Bands.Name is "key_10N" or "key_10W", using IsTenWattKey; an empty
        /// result list gives 0.
        /// </summary>
        internal int CountNonTenWChannels()
        {
            IList<IAnalysisResult> channels = session.Layout.Buffer.Results;
            int count = 0;
            for (int index = 0; index < channels.Count; index++)
            {
                if (IsTenWattKey(channels[index].Bands.Name))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Counts results whose Bands.Name is "key_10B_Front" or "key_10B_Rear", using IsTenBKey.
        /// </summary>
        internal int CountNonTenBChannels()
        {
            IList<IAnalysisResult> channels = session.Layout.Buffer.Results;
            int count = 0;
            for (int index = 0; index < channels.Count; index++)
            {
                if (IsTenBKey(channels[index].Bands.Name))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Counts results whose Bands.Name is exactly "key_5W".
        /// </summary>
        internal int CountNonFiveWChannels()
        {
            IList<IAnalysisResult> channels = session.Layout.Buffer.Results;
            int count = 0;
            for (int index = 0; index < channels.Count; index++)
            {
                if (IsFiveWattKey(channels[index].Bands.Name))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Counts results whose Bands.Name is exactly "key_5B".
        /// </summary>
        internal int CountNonFiveBChannels()
        {
            IList<IAnalysisResult> channels = session.Layout.Buffer.Results;
            int count = 0;
            for (int index = 0; index < channels.Count; index++)
            {
                if (IsFiveBKey(channels[index].Bands.Name))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// A channel counts as empty when its spectrum has zero groups.
        /// </summary>
        internal bool IsChannelEmpty(int idx)
        {
            return session.Layout.Buffer.Results[idx].Spectrum.Groups.Count == 0;
        }

        /// <summary>
        /// The key predicates below use ordinal, case-sensitive string equality, so a null or
        /// differently cased key gives false.
        /// </summary>
        static internal bool IsAdapterKey(string key)
        {
            return key == "key_Adapter" || key == "key_DF_Adapter";
        }

        /// <summary>
        /// Covers the union of IsTenBKey and IsFiveBKey.
        /// </summary>
        static internal bool IsBKey(string key)
        {
            switch (key)
            {
                case "key_10B_Front":
                case "key_10B_Rear":
                case "key_5B":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Covers the union of IsTenWattKey and IsFiveWattKey.
        /// </summary>
        static internal bool IsWattKey(string key)
        {
            switch (key)
            {
                case "key_10N":
                case "key_10W":
                case "key_5W":
                    return true;
                default:
                    return false;
            }
        }

        static internal bool IsTenWattKey(string key)
        {
            return key == "key_10N" || key == "key_10W";
        }

        static internal bool IsFiveWattKey(string key)
        {
            return key == "key_5W";
        }

        static internal bool IsTenBKey(string key)
        {
            return key == "key_10B_Front" || key == "key_10B_Rear";
        }

        static internal bool IsTenBFrontKey(string key)
        {
            return key == "key_10B_Front";
        }

        static internal bool IsTenBRearKey(string key)
        {
            return key == "key_10B_Rear";
        }

        static internal bool IsFiveBKey(string key)
        {
            return key == "key_5B";
        }

        /// <summary>
        /// Looks up the layout index that matches the current middle Response component and reports
        /// whether it differs from the stored primary index. It only updates the index and never
        /// moves Response.
        /// </summary>
        private void UpdateNearestPinPoint(out bool indexChanged)
        {
            int nearestPinPointIndex = session.Layout.FindIndex(session.Layout.Response[1]);
            indexChanged = nearestPinPointIndex != primaryPinPointIndex;
            primaryPinPointIndex = nearestPinPointIndex;
        }

        /// <summary>
        /// Always issues an AddLevel change, even when Response is already within tolerance; the
        /// out flag reports only whether the value actually moved. Components 0 and 2 are kept. For
        /// example, a Response of (a, 3.2, b) with a sample of 3.0 gives (a, 3.0, b) and a flag of
        /// true.
        /// </summary>
        private void SnapToPrimaryPinPoint(out bool orientationChanged)
        {
            double twistFromIndex = session.Layout.GetSample(primaryPinPointIndex);

            orientationChanged = Math.Abs(session.Layout.Response[1] - twistFromIndex) > PinPointTolerance;
            IMergeable change = session.Layout.AddLevel(new AngleVector(session.Layout.Response[0], twistFromIndex, session.Layout.Response[2]));
            commandChannel.ExecuteChange(change);
        }

        /// <summary>
        /// From Secondary or Both, this moves to Primary and recomputes the primary index from the
        /// current Response without snapping it. None and Primary are left as they are.
        /// Notifications go mode first, then pins.
        /// </summary>
        private void SwitchToPrimaryMode()
        {
            bool modeChanged = false;
            bool redrawPins = false;
            switch (pinPointMode)
            {
                case PinPointMode.Secondary:
                    {
                        pinPointMode = PinPointMode.Primary;
                        modeChanged = true;
                        bool indexChanged;
                        UpdateNearestPinPoint(out indexChanged);
                        redrawPins = redrawPins || indexChanged;
                        break;
                    }
                case PinPointMode.Both:
                    {
                        pinPointMode = PinPointMode.Primary;
                        modeChanged = true;
                        bool indexChanged;
                        UpdateNearestPinPoint(out indexChanged);
                        redrawPins = redrawPins || indexChanged;
                        secondaryPinPointIndex = -1;
                        // Clearing the secondary index changes what is drawn, so the redraw flag
                        // is forced true whatever the index update reported.
                        redrawPins = true;
                        break;
                    }
                case PinPointMode.None:
                    break;
                case PinPointMode.Primary:
                    break;
            }

            if (modeChanged)
            {
                RaisePropertyChanged("PinPointMode");
            }

            if (redrawPins)
            {
                RaisePropertyChanged("PinPoints");
            }
        }

        /// <summary>
        /// Ends in Secondary with the primary index recomputed, Response snapped to that index and
        /// the secondary index cleared. It has an effect only from Primary or Both. Notifications
        /// go Orientation, then PinPointMode, then PinPoints.
        /// </summary>
        private void SwitchToSecondaryMode()
        {
            bool modeChanged = false;
            bool redrawPins = false;
            bool orientationChanged = false;
            switch (pinPointMode)
            {
                case PinPointMode.Primary:
                    {
                        pinPointMode = PinPointMode.Secondary;
                        modeChanged = true;
                        // The nearest index is taken from the current Response before any snap, so
                        // the snap below moves Response onto the sample of that same index.
                        int nearestPinPointIndex = session.Layout.FindIndex(session.Layout.Response[1]);
                        redrawPins = primaryPinPointIndex != nearestPinPointIndex;
                        primaryPinPointIndex = nearestPinPointIndex;
                        double twistFromIndex = session.Layout.GetSample(primaryPinPointIndex);
                        // Unlike SnapToPrimaryPinPoint, this inline path issues a change only when
                        // the gap exceeds the tolerance.
                        if (Math.Abs(session.Layout.Response[1] - twistFromIndex) > PinPointTolerance)
                        {
                            orientationChanged = true;
                            IMergeable change = session.Layout.AddLevel(new AngleVector(session.Layout.Response[0], twistFromIndex, session.Layout.Response[2]));
                            commandChannel.ExecuteChange(change);
                        }
                        redrawPins = redrawPins || secondaryPinPointIndex != -1;
                        secondaryPinPointIndex = -1;
                        break;
                    }
                case PinPointMode.Both:
                    {
                        pinPointMode = PinPointMode.Secondary;
                        modeChanged = true;
                        bool indexChanged;
                        UpdateNearestPinPoint(out indexChanged);
                        redrawPins = redrawPins || indexChanged;
                        bool redrawFocus;
                        // This path goes through the helper, so a change is issued even when
                        // Response is already within tolerance.
                        SnapToPrimaryPinPoint(out redrawFocus);
                        orientationChanged = orientationChanged || redrawFocus;
                        redrawPins = redrawPins || secondaryPinPointIndex != -1;
                        secondaryPinPointIndex = -1;
                        break;
                    }
                case PinPointMode.None:
                    break;
                case PinPointMode.Secondary:
                    break;
            }

            if (orientationChanged)
            {
                RaisePropertyChanged("Orientation");
            }

            if (modeChanged)
            {
                RaisePropertyChanged("PinPointMode");
            }

            if (redrawPins)
            {
                RaisePropertyChanged("PinPoints");
            }
        }

        /// <summary>
        /// Reconciles the mode with the frame type. From None, a valid snapshot gives Primary with
        /// the nearest index; an invalid one clears both indices. Primary stays while the snapshot
        /// is valid or named "SFrame4", and otherwise drops to None. Secondary stays and re-snaps
        /// while the snapshot is valid, and otherwise drops to None. Both drops to None only when
        /// the snapshot is invalid. With force set, all three notifications fire even when nothing
        /// changed.
        /// </summary>
        private void UpdatePinPointModeForFrameType(bool force)
        {
            bool modeChanged = false;
            bool redrawPins = false;
            bool orientationChanged = false;

            bool closedFrameType = session.Layout.Buffer.Sink.Snapshot.IsValid;
            bool sFrame4 = session.Layout.Buffer.Sink.Snapshot.Name == "SFrame4";
            switch (pinPointMode)
            {
                case PinPointMode.None:
                    if (closedFrameType)
                    {
                        pinPointMode = PinPointMode.Primary;
                        modeChanged = true;
                        bool indexChanged;
                        UpdateNearestPinPoint(out indexChanged);
                        // The secondary index is cleared because a fresh Primary mode has no
                        // secondary pin point.
                        redrawPins = indexChanged || secondaryPinPointIndex != -1;
                        secondaryPinPointIndex = -1;
                    }
                    else
                    {
                        redrawPins = redrawPins || primaryPinPointIndex != -1;
                        primaryPinPointIndex = -1;
                        redrawPins = redrawPins || secondaryPinPointIndex != -1;
                        secondaryPinPointIndex = -1;
                    }
                    break;
                case PinPointMode.Primary:
                    // A snapshot named "SFrame4" keeps Primary mode even when it is not valid.
                    if (closedFrameType || sFrame4)
                    {
                        bool indexChanged;
                        UpdateNearestPinPoint(out indexChanged);
                        redrawPins = redrawPins || indexChanged;
                        redrawPins = redrawPins || secondaryPinPointIndex != -1;
                        secondaryPinPointIndex = -1;
                    }
                    else
                    {
                        pinPointMode = PinPointMode.None;
                        modeChanged = true;
                        redrawPins = primaryPinPointIndex != -1 || secondaryPinPointIndex != -1;
                        primaryPinPointIndex = -1;
                        secondaryPinPointIndex = -1;
                    }
                    break;
                case PinPointMode.Secondary:
                    if (closedFrameType)
                    {
                        redrawPins = redrawPins || secondaryPinPointIndex != -1;
                        secondaryPinPointIndex = -1;
                        // The snap uses the stored primary index as it is, without looking up the
                        // nearest one first.
                        SnapToPrimaryPinPoint(out orientationChanged);
                    }
                    else
                    {
                        pinPointMode = PinPointMode.None;
                        modeChanged = true;
                        redrawPins = primaryPinPointIndex != -1 || secondaryPinPointIndex != -1;
                        primaryPinPointIndex = -1;
                        secondaryPinPointIndex = -1;
                    }
                    break;
                // A valid snapshot leaves Both mode and both indices untouched.
                case PinPointMode.Both:
                    if (!closedFrameType)
                    {
                        pinPointMode = PinPointMode.None;
                        modeChanged = true;
                        redrawPins = primaryPinPointIndex != -1 || secondaryPinPointIndex != -1;
                        primaryPinPointIndex = -1;
                        secondaryPinPointIndex = -1;
                    }
                    break;
            }

            // Notifications go Orientation, then PinPoints, then PinPointMode; this order differs
            // from the mode switchers.
            if (orientationChanged || force)
            {
                RaisePropertyChanged("Orientation");
            }

            if (redrawPins || force)
            {
                RaisePropertyChanged("PinPoints");
            }

            if (modeChanged || force)
            {
                RaisePropertyChanged("PinPointMode");
            }
        }

        /// <summary>
        /// Only "FrameTypeDefinition" entries matter. Each one reassigns all four flags from the
        /// current snapshot, checked in this order: name "FFrame2", name "SFrame4", invalid, any
        /// other valid snapshot. At most one branch below runs per batch.
        /// </summary>
        private void OnConfigurationChanged(IEnumerable<Tuple<IObservable, PropertyChangedEventArgs>> e15)
        {
            bool turnIndexToPrimary = false;
            bool turnIndexToSecondary = false;
            bool doReinildXgl = false;
            bool redrawPins = false;
            foreach (var item in e15)
            {
                switch (item.Item2.PropertyName)
                {
                    case "FrameTypeDefinition":
                        if (session.Layout.Buffer.Sink.Snapshot.Name == "FFrame2")
                        {
                            turnIndexToPrimary = false;
                            turnIndexToSecondary = true;
                            doReinildXgl = false;
                            redrawPins = false;
                        }
                        else if (session.Layout.Buffer.Sink.Snapshot.Name == "SFrame4")
                        {
                            turnIndexToPrimary = false;
                            turnIndexToSecondary = false;
                            doReinildXgl = true;
                            redrawPins = false;
                        }
                        else if (!session.Layout.Buffer.Sink.Snapshot.IsValid)
                        {
                            turnIndexToPrimary = true;
                            turnIndexToSecondary = false;
                            doReinildXgl = false;
                            redrawPins = false;
                        }
                        else
                        {
                            turnIndexToPrimary = false;
                            turnIndexToSecondary = false;
                            doReinildXgl = false;
                            redrawPins = true;
                        }
                        break;
                    default:
                        break;
                }
            }

            // The middle Response component is reset to 0.0 before reconciling. Because "SFrame4"
            // was already handled above, the invalid snapshot then leads to None.
            if (turnIndexToPrimary)
            {
                IMergeable blah = session.Layout.AddLevel(new AngleVector(session.Layout.Response[0], 0.0, session.Layout.Response[2]));
                commandChannel.ExecuteChange(blah);
                UpdatePinPointModeForFrameType(false);
                this.RaisePropertyChanged("PinPointLabels");
            }
            else if (turnIndexToSecondary || doReinildXgl)
            {
                pinPointMode = PinPointMode.Primary;

                IMergeable blah = session.Layout.AddLevel(new AngleVector(session.Layout.Response[0], 0.0, session.Layout.Response[2]));
                commandChannel.ExecuteChange(blah);

                UpdatePinPointModeForFrameType(true);
                this.RaisePropertyChanged("PinPointLabels");
            }
            else if (redrawPins)
            {
                UpdatePinPointModeForFrameType(false);
                this.RaisePropertyChanged("PinPointLabels");
            }
        }

        /// <summary>
        /// The backing delegate stays private; the public event forwards add and remove to it.
        /// </summary>
        private event PropertyChangedEventHandler InternalPropertyChanged;

        internal event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.InternalPropertyChanged += value;
            }
            remove
            {
                this.InternalPropertyChanged -= value;
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot leave a null reference.
            PropertyChangedEventHandler handler = this.InternalPropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns the shared static list itself, not a copy.
        /// </summary>
        internal List<double> LevelSteps
        {
            get
            {
                return levelSteps;
            }
        }

        /// <summary>
        /// The setter raises "Label" only when the value actually changes, using ordinal string
        /// comparison.
        /// </summary>
        internal string Label
        {
            get
            {
                return label;
            }
            set
            {
                if (label != value)
                {
                    label = value;
                    RaisePropertyChanged("Label");
                }
            }
        }

        internal Document Session
        {
            get
            {
                return session;
            }
        }

        internal SessionLoader SessionLoader
        {
            get
            {
                return sessionLoader;
            }
        }

        internal ChangeTracker CommandChannel
        {
            get
            {
                return commandChannel;
            }
        }

        internal StaticsCalculator ExternalMessageSource
        {
            get
            {
                return externalMessageSource;
            }
        }

        internal CabinetFilterSettings PinPointCollection
        {
            get
            {
                return pinPointCollection;
            }
        }

        /// <summary>
        /// Setting the same value does nothing. In None or Primary, the value is ignored and the
        /// frame-type rules recompute the index from Response. In Secondary, the value is stored
        /// and Response is snapped to its sample. In Both, it is stored without snapping. For
        /// example, in Secondary with index 2, setting 5 stores 5, moves the middle component to
        /// GetSample(5) and raises PinPoints, plus Orientation if it moved beyond the tolerance.
        /// </summary>
        internal int PrimaryPinPointIndex
        {
            get
            {
                return primaryPinPointIndex;
            }
            set
            {
                if (primaryPinPointIndex != value)
                {
                    bool redrawPins = false;
                    bool orientationChanged = false;

                    switch (pinPointMode)
                    {
                        case PinPointMode.None:
                            this.UpdatePinPointModeForFrameType(false);
                            break;
                        case PinPointMode.Primary:
                            this.UpdatePinPointModeForFrameType(false);
                            break;
                        case PinPointMode.Secondary:
                            // Always true here, because the outer check already found the values
                            // different.
                            redrawPins = primaryPinPointIndex != value;
                            primaryPinPointIndex = value;
                            this.SnapToPrimaryPinPoint(out orientationChanged);
                            break;
                        case PinPointMode.Both:
                            redrawPins = primaryPinPointIndex != value;
                            primaryPinPointIndex = value;
                            break;
                    }
                    if (orientationChanged)
                    {
                        this.RaisePropertyChanged("Orientation");
                    }

                    if (redrawPins)
                    {
                        this.RaisePropertyChanged("PinPoints");
                    }
                }
            }
        }

        /// <summary>
        /// Setting the same value does nothing. In None or Primary, the value is ignored and the
        /// mode is reconciled. In Secondary, a non-negative value switches to Both and stores it; a
        /// negative value calls SwitchToSecondaryMode, which leaves Secondary unchanged. In Both, a
        /// negative value returns to Secondary (re-snapping and clearing), and a non-negative one
        /// is stored.
        /// </summary>
        internal int SecondaryPinPointIndex
        {
            get
            {
                return secondaryPinPointIndex;
            }
            set
            {
                if (secondaryPinPointIndex != value)
                {
                    switch (pinPointMode)
                    {
                        case PinPointMode.None:
                            UpdatePinPointModeForFrameType(false);
                            break;
                        case PinPointMode.Primary:
                            UpdatePinPointModeForFrameType(false);
                            break;
                        case PinPointMode.Secondary:
                            if (value >= 0)
                            {
                                pinPointMode = PinPointMode.Both;
                                secondaryPinPointIndex = value;
                                RaisePropertyChanged("PinPoints");
                                RaisePropertyChanged("PinPointMode");
                            }
                            else
                            {
                                SwitchToSecondaryMode();
                            }
                            break;
                        case PinPointMode.Both:
                            if (value < 0)
                            {
                                SwitchToSecondaryMode();
                            }
                            else
                            {
                                secondaryPinPointIndex = value;
                                RaisePropertyChanged("PinPoints");
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only Primary and Secondary can be reached through this method; a request for None or
        /// Both leaves the state unchanged. Both is entered through the SecondaryPinPointIndex
        /// setter.
        /// </summary>
        internal void SetPinPointMode(PinPointMode mode)
        {
            var current = this.pinPointMode;
            if (current != mode)
            {
                switch (mode)
                {
                    case PinPointMode.Primary:
                        SwitchToPrimaryMode();
                        break;
                    case PinPointMode.Secondary:
                        SwitchToSecondaryMode();
                        break;
                    case PinPointMode.None:
                        break;
                    case PinPointMode.Both:
                        break;
                }
            }
        }

        /// <summary>
        /// The fields are written directly and then passed through the forced reconcile, so the
        /// frame-type rules still apply. For example, Both with an invalid snapshot ends as None
        /// with both indices at -1, and all three notifications fire.
        /// </summary>
        internal void SetPinPointState(PinPointMode pointmode, int index1, int index2)
        {
            this.pinPointMode = pointmode;
            this.primaryPinPointIndex = index1;
            this.secondaryPinPointIndex = index2;
            this.UpdatePinPointModeForFrameType(true);
        }

        internal PinPointMode PinPointMode
        {
            get
            {
                return pinPointMode;
            }
        }

        /// <summary>
        /// With a valid snapshot this is the middle Response component minus the primary pin
        /// point's sample; for example, 3.2 - 3.0 gives 0.2. After a snap it lies within the
        /// tolerance. With an invalid snapshot it is 0.0.
        /// </summary>
        internal double OrientationOffset
        {
            get
            {
                if (session.Layout.Buffer.Sink.Snapshot.IsValid)
                {
                    return session.Layout.Response[1] - session.Layout.GetSample(primaryPinPointIndex);
                }
                else
                {
                    return 0.0;
                }
            }
        }

        internal IList<Message> ExternalMessages
        {
            // The items are copied into a new list, so later edits to the caller's list do not
            // show up here.
            set
            {
                externalMessages = new List<Message>();
                foreach (var item in value)
                    externalMessages.Add(item);
                RaisePropertyChanged("ExternalMessages");
            }
        }

        /// <summary>
        /// Builds a new list on every read: limit warnings taken from Buffer.Pairs, with each text
        /// from the pair's sample Describe, then the calculator's messages, then the external
        /// messages, then the collection's messages, in that order.
        /// </summary>
        internal IList<Message> AllMessages
        {
            get
            {
                var messages = new List<Message>();
                {
                    var limitMessage = new Message();
                    limitMessage.Category = "gll Limit";
                    limitMessage.Type = MessageType.Warning;
                    foreach (Tuple<double, ISample> limit in session.Layout.Buffer.Pairs)
                    {
                        limitMessage.Text = limit.Item2.Describe();
                        messages.Add(limitMessage);
                    }
                }

                messages.AddRange(externalMessageSource.GetMessages());

                messages.AddRange(externalMessages);

                messages.AddRange(pinPointCollection.Messages);

                return messages;
            }
        }

        /// <summary>
        /// Runs once before first use of the class: fills levelSteps with 0 down to -12 in steps of
        /// one, then -60, for 14 entries in all.
        /// </summary>
        static PinPointController()
        {
            levelSteps.Add(0);
            levelSteps.Add(-1);
            levelSteps.Add(-2);
            levelSteps.Add(-3);
            levelSteps.Add(-4);
            levelSteps.Add(-5);
            levelSteps.Add(-6);
            levelSteps.Add(-7);
            levelSteps.Add(-8);
            levelSteps.Add(-9);
            levelSteps.Add(-10);
            levelSteps.Add(-11);
            levelSteps.Add(-12);
            levelSteps.Add(-60);
        }
    }
}
