/*
 * Adapts a pin-point controller built from a plugin data file to the host's sound-source
 * interfaces, turning the host's calls into changes run through the controller's command channel
 * and turning controller notifications into host events. Two subscriptions on that channel watch
 * source and state properties: position and orientation changes are forwarded, configuration
 * changes set a dirty flag, and box-count changes refresh the mouse handles. Positions cross an
 * axis swap in both directions, while orientations pass through unchanged. The embedded GUI
 * presenter is created on first use and receives the current unit scale and label. Report rigging
 * notes are chosen from the frame name and the first cabinet's band and summary strings.
 */
using S4.SoundSources;
using S4.SoundSources.DllInterfaceTypes;
using Message = S4.SoundSources.DllInterfaceTypes.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace BrivaTia
{
    /// <summary>
    /// Each interface event is stored in a private delegate field behind explicit add and remove
    /// accessors, so the class's own Raise methods can invoke the field directly.
    /// </summary>
    public class GllSoundSource : IAutoSplay, IHeightLimitEditor, ISourceProperties, ILinearrayPinPoints, IMessages, IReportProvider, IConfiguration, IFocusSoundSource, IMouseHandles, IEmbeddedGui
    {
        /// <summary>
        /// Z value reported for a handle whose channel the controller reports as empty, replacing
        /// the box's own height.
        /// </summary>
        private const double LockedHandleHeight = 1000d;
        /// <summary>
        /// Factor from metres to the active display unit, paired with UnitLabel; both are pushed to
        /// the presenter whenever either changes.
        /// </summary>
        protected double UnitScale;
        protected string UnitLabel;
        protected PinPointPresenter GuiHost;
        private readonly List<string> themes;
        protected PinPointController Gll;
        /// <summary>
        /// Starts true, is set again by every XglcConfig change and is cleared only by
        /// GetGllConfigurationChanged(true).
        /// </summary>
        protected bool ConfigurationDirty;
        private readonly ContextBinding<IStreamState> stateBinding;
        private readonly ContextBinding<IStreamSource> sourceBinding;
        private ICommonGuiConfiguration commonConfiguration;

        // From interface ISourceProperties
        private event SourceLabelChangedEvent labelChanged;
        // From interface ISourceProperties
        private event SourcePositionChangedEvent positionChanged;
        // From interface ISourceProperties
        private event SourceOrientationChangedEvent orientationChanged;
        /// <summary>
        /// Exposed through the GllConfigurationChanged accessors further down and raised at most
        /// once per batch of source changes.
        /// </summary>
        private event GllConfigurationChangedEvent gllConfigurationChanged;
        // From interface ILinearrayPinPoints
        private event S4.SoundSources.DllInterfaceTypes.PinPointModeChangedEvent pinPointModeChanged;
        // From interface ILinearrayPinPoints
        private event S4.SoundSources.DllInterfaceTypes.PinPointsChangedEvent pinPointsChanged;
        // From interface IMouseHandles
        private event MouseHandlesChangedEvent mouseHandlesChanged;
        // From interface IAutoSplay
        private event AutoSplayRequestedEvent autoSplayRequested;
        // From interface IHeightLimitEditor
        private event SpawnInternalHeightLimitEditorEvent spawnInternalHeightLimitEditor;

        // From interface IMouseHandles
        public event MouseHandlesChangedEvent MouseHandlesChanged
        {
            add {
                mouseHandlesChanged += value;
            }
            remove {
                mouseHandlesChanged -= value;
            }
        }

        // From interface ISourceProperties
        public event SourceLabelChangedEvent LabelChanged
        {
            add {
                labelChanged += value;
            }
            remove {
                labelChanged -= value;
            }
        }
        
        // From interface ISourceProperties
        public event SourcePositionChangedEvent PositionChanged
        {
            add {
                positionChanged += value;
            }
            remove {
                positionChanged -= value;
            }
        }
        
        // From interface ISourceProperties
        public event SourceOrientationChangedEvent OrientationChanged
        {
            add {
                orientationChanged += value;
            }
            remove {
                orientationChanged -= value;
            }
        }

        // From interface ILinearrayPinPoints
        public event S4.SoundSources.DllInterfaceTypes.PinPointModeChangedEvent PinPointModeChanged
        {
            add {
                pinPointModeChanged += value;
            }
            remove {
                pinPointModeChanged -= value;
            }
        }

        // From interface ILinearrayPinPoints
        public event S4.SoundSources.DllInterfaceTypes.PinPointsChangedEvent PinPointsChanged
        {
            add {
                pinPointsChanged += value;
            }
            remove {
                pinPointsChanged -= value;
            }
        }

        // From interface IAutoSplay
        public event AutoSplayRequestedEvent AutoSplayRequested
        {
            add {
                autoSplayRequested += value;
            }
            remove {
                autoSplayRequested -= value;
            }
        }

        // From interface IMessages
        public event MessageListChangedEvent MessageListChanged;

        // From interface IHeightLimitEditor
        public event SpawnInternalHeightLimitEditorEvent SpawnInternalHeightLimitEditor
        {
            add {
                spawnInternalHeightLimitEditor += value;
            }
            remove {
                spawnInternalHeightLimitEditor -= value;
            }
        }

        /// <summary>
        /// Order matters: the controller must exist before the two subscriptions can be created
        /// from its command channel, and each handler is attached before Initialize is called on
        /// its subscription.
        /// </summary>
        public GllSoundSource()
        {
        	UnitScale = 1;
            UnitLabel = "m";

            themes = new List<string>
            {
                LightTheme,
                DarkTheme
            };
            ConfigurationDirty = true;

            HandlerRegistry.Clear();

            // Texts of the panel, the statics messages and the report follow the UI culture.
            LocalizedText.SetCulture(System.Globalization.CultureInfo.CurrentUICulture.Name);

            // GetGllFileName throws when neither data file exists, so construction fails in that
            // case.
            Gll = new PinPointController(GetGllFileName());
            Gll.PropertyChanged += this.OnGllPropertyChanged;
            
            stateBinding = Gll.CommandChannel.CreateSubscription<IStreamState>();
            stateBinding.PropertyChanged += this.OnStatePropertiesChanged;
            stateBinding.Initialize();
            
            sourceBinding = Gll.CommandChannel.CreateSubscription<IStreamSource>();
            sourceBinding.PropertyChanged += this.OnSourcePropertiesChanged;
            sourceBinding.Initialize();

            // Each Raise method checks for a null handler first, so these calls are harmless when
            // nothing has subscribed yet.
            RaiseLabelChanged();
            RaisePinPointsChanged();
            RaisePinPointModeChanged();
        }

        // From interface IEmbeddedGui
        public IntPtr GetGuiHandle()
        {
            // Calling this creates the presenter through GetGuiHost if it does not exist yet.
            return GetGuiHost().GetViewHandle();
        }

        // From interface IEmbeddedGui
        public void SendKey(int keys)
        {
            // The key code is passed through unchanged as the presenter's display mode.
            GetGuiHost().SetDisplayMode(keys);
        }

        /// <summary>
        /// Only Label, PinPoints and PinPointMode are forwarded; any other property name is
        /// ignored.
        /// </summary>
        private void OnGllPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "Label":
                    RaiseLabelChanged();
                    break;
                
                case "PinPoints":
                    RaisePinPointsChanged();
                    break;
                
                case "PinPointMode":
                    RaisePinPointModeChanged();
                    break;
            }
        }

        /// <summary>
        /// A batch can hold several changes, so position and orientation events may fire more than
        /// once per call, while the configuration event fires at most once, after the loop.
        /// </summary>
        private void OnSourcePropertiesChanged(IEnumerable<Tuple<IStreamSource, PropertyChangedEventArgs>> changes)
        {
            var configurationChanged = false;
            
            foreach (var change in changes)
            {
                switch (change.Item2.PropertyName)
                {
                    case "Position":
                        // Copying the delegate to a local keeps it from turning null between the
                        // check and the call if a subscriber is removed.
                        var positionHandler = positionChanged;
                        
                        if (positionHandler != null)
                        {
                            // The host sees the position in external axes, so the layout curve is
                            // swapped before it is sent.
                            var position = ToExternal(Gll.Session.Layout.Curve);
                            positionHandler(null, new SourcePositionChangedEventArgs(position[0], position[1], position[2]));
                        }
                        
                        break;
                    
                    case "Orientation":
                        var orientationHandler = orientationChanged;
                        
                        if (orientationHandler != null)
                        {
                            // Orientation angles go to the host exactly as stored, with no axis
                            // conversion.
                            orientationHandler(null, new SourceOrientationChangedEventArgs(Gll.Session.Layout.Response[0], Gll.Session.Layout.Response[1], Gll.Session.Layout.Response[2]));
                        }
                        
                        break;
                    
                    case "XglcConfig":
                        configurationChanged = true;
                        ConfigurationDirty = true;
                        break;
                }
            }
            
            if (configurationChanged)
            {
                RaiseGllConfigurationChanged();
            }
        }

        private void OnStatePropertiesChanged(IEnumerable<Tuple<IStreamState, PropertyChangedEventArgs>> changes)
        {
            var boxCountChanged = false;
            
            foreach (var change in changes)
            {
                switch (change.Item2.PropertyName)
                {
                    case "NumberOfBoxes":
                        boxCountChanged = true;
                        break;
                }
            }
            
            if (boxCountChanged)
            {
                // Fired once per batch, with argument -1, no matter how many NumberOfBoxes changes
                // arrived.
                RaiseMouseHandlesChanged(null, new MouseHandlesChangedEventArgs(-1));
            }
        }

        /// <summary>
        /// Wired to the presenter's StateChanged event in GetGuiHost.
        /// </summary>
        private void OnSplayRequested()
        {
            RaiseAutoSplayRequested();
        }

        /// <summary>
        /// Wired to the presenter's RedrawRequested event in GetGuiHost.
        /// </summary>
        private void OnHeightLimitEditorRequested()
        {
            RaiseSpawnInternalHeightLimitEditor();
        }

        private void RaiseGllConfigurationChanged()
        {
            var handler = gllConfigurationChanged;
            
            if (handler != null)
            {
                // Sends the layout's raw bytes with encoding 0, the same values
                // GetGllConfiguration returns.
                handler(null, new GllConfigurationChangedEventArgs(true, Gll.Session.Layout.Raw, 0));
            }
        }

        /// <summary>
        /// Creates the presenter only once, subscribes its two events, and applies the current
        /// culture and units, so later unit changes must be pushed with SetUnits.
        /// </summary>
        public PinPointPresenter GetGuiHost()
        {
            var ck = GuiHost;
            
            if (ck == null)
            {
                GuiHost = new PinPointPresenter(Gll);
                GuiHost.StateChanged += this.OnSplayRequested;
                GuiHost.RedrawRequested += this.OnHeightLimitEditorRequested;
                GuiHost.SetFormatProvider(System.Globalization.CultureInfo.CurrentCulture);
                GuiHost.SetUnits(UnitScale, UnitLabel);
                ck = GuiHost;
            }
            
            return ck;
        }

        /// <summary>
        /// Maps internal (x, y, z) to (-y, x, z); for example, internal (1, 2, 3) becomes external
        /// (-2, 1, 3).
        /// </summary>
        private PositionVector ToExternal(PositionVector point)
        {
            return new PositionVector(-point[1], point[0], point[2]);
        }

        /// <summary>
        /// Inverse of ToExternal: external (a, b, c) becomes (b, -a, c), so external (-2, 1, 3)
        /// returns to internal (1, 2, 3).
        /// </summary>
        private PositionVector ToInternal(PositionVector point)
        {
            return new PositionVector(point[1], -point[0], point[2]);
        }

        public event GllConfigurationChangedEvent GllConfigurationChanged
        {
            add {
                gllConfigurationChanged += value;
            }
            remove {
                gllConfigurationChanged -= value;
            }
        }

        /// <summary>
        /// Do not implement.
        /// </summary>
        public List<TableRow> CreateReportTable()
        {
            // Any caller gets a NotSupportedException.
            throw new NotSupportedException();
        }

        public string GetGllFileName()
        {
            // The folder string is joined to the file name by plain concatenation, so it must
            // already end with a path separator.
            var ck = PathResolver.GetPluginFolder();
            
            // The .gll file wins when both files are present; the .dat file is used only when the
            // .gll file is absent.
            if (File.Exists(ck + "WelriZo-v2.gll"))
            {
                return ck + "WelriZo-v2.gll";
            }
            
            if (File.Exists(ck + "WelriZo-v2.dat"))
            {
                return ck + "WelriZo-v2.dat";
            }
            
            throw new Exception("gll file missing.");
        }

        /// <summary>
        /// Any exception thrown while reading the raw layout bytes is caught and reported as false
        /// with null data; the encoding is 0 in both cases.
        /// </summary>
        public bool GetGllConfiguration(out byte[] laData, out int iEncoding)
        {
            try
            {
                laData = Gll.Session.Layout.Raw;
                iEncoding = 0;
                return true;
            }
            catch (Exception)
            {
                laData = null;
                iEncoding = 0;
                return false;
            }
        }

        /// <summary>
        /// Opaque bytes produced by the controller; SetConfiguration hands them back to
        /// RestoreConfiguration unchanged.
        /// </summary>
        public byte[] GetConfiguration()
        {
            return Gll.SerializeConfiguration();
        }

        public void SetConfiguration(byte[] b)
        {
            Gll.RestoreConfiguration(b);
        }

        /// <summary>
        /// New data always resets the pin point state to Primary with both indices 0.
        /// </summary>
        public void LoadGllData(byte[] data)
        {
            Gll.ApplyPinPointData(data);
            Gll.SetPinPointState(PinPointMode.Primary, 0, 0);
        }

        /// <summary>
        /// Returns if the GLL has changed.
        /// </summary>
        public bool GetGllConfigurationChanged(bool resetFlag)
        {
            // The flag is read before it is cleared, so a call with resetFlag true still reports a
            // pending change once.
            var changed = ConfigurationDirty;
            
            if (resetFlag)
            {
                ConfigurationDirty = false;
            }
            
            return changed;
        }

        /// <summary>
        /// Do not implement.
        /// </summary>
        public void SetAirProperties(double tempCelsius, double pressurePa, double humidity, double speedOfSound)
        {
        }

        /// <summary>
        /// Also creates the presenter if needed so the new units reach it at once.
        /// </summary>
        public void SetUnitOfLength(double toCurrentUnit, string unitLabel)
        {
            UnitScale = toCurrentUnit;
            
            UnitLabel = unitLabel;
            
            GetGuiHost().SetUnits(UnitScale, UnitLabel);
        }

        /// <summary>
        /// The handle count equals the number of boxes in the layout buffer.
        /// </summary>
        public int GetMouseHandleCount()
        {
            return Gll.Session.Layout.Buffer.Count;
        }

        /// <summary>
        /// Out-of-range indices, negative or at least the handle count, return a default
        /// MouseHandleProperties; the loop body either returns or breaks on its first pass.
        /// </summary>
        public MouseHandleProperties GetMouseHandleProperties(int handleNum)
        {
            for (var index = handleNum; index >= 0; )
            {
                if (handleNum >= GetMouseHandleCount())
                {
                    break;
                }
                
                var box = Gll.Session.Layout.Buffer.Results[handleNum];
                var x = this.ToExternal(box.Minimum)[0];
                var z = this.ToExternal(box.Minimum)[2];
                
                // Handles for empty channels are moved to LockedHandleHeight no matter where their
                // box is.
                if (Gll.IsChannelEmpty(handleNum))
                {
                    z = LockedHandleHeight;
                }
                
                var length = 999;
                // The box's second level is turned from radians to degrees; for example, π/2
                // becomes π/2 / 2 / π × 360 = 90.
                return new MouseHandlePropertiesLineSegment(x, z, box.Levels[1] / 2 / Math.PI * 360, false, length, false);
            }

            return new MouseHandleProperties();
        }

        /// <summary>
        /// Host code in the same assembly can also fire the handle event through this method.
        /// </summary>
        internal void RaiseMouseHandlesChanged(object sender, MouseHandlesChangedEventArgs args)
        {
            if (mouseHandlesChanged != null)
            {
                mouseHandlesChanged(sender, args);
            }
        }

        public bool SetMouseHandleProperties(int handleNum, MouseHandleProperties properties, bool finished)
        {
            var segment = properties as MouseHandlePropertiesLineSegment;
            
            // Rejects out-of-range indices and any properties that are not a line segment,
            // reporting false without changing anything.
            if (handleNum < 0 || handleNum >= Gll.Session.Layout.Buffer.Count || segment == null)
            {
                return false;
            }
            
            var box = Gll.Session.Layout.Buffer.Results[handleNum];
            // Degrees back to radians, the inverse of GetMouseHandleProperties: 90 / 360 × 2π =
            // π/2.
            var angle = segment.AngleDegrees / 360 * 2 * Math.PI;
            // Only the second angle is replaced; the box's first and third levels are kept.
            var orientation = new AngleVector(box.Levels[0], angle, box.Levels[2]);
            var change = box.AddLevel(orientation);
            Gll.CommandChannel.ExecuteChange(change);
            
            return true;
        }

        public string Label
        {
            get {
                return Gll.Label;
            }
            set {
                Gll.Label = value;
            }
        }

        /// <summary>
        /// Do not implement.
        /// </summary>
        public void SetOrigin(double ox, double oy, double oz)
        {
        }

        public void GetPosition(out double x, out double y, out double z)
        {
            var position = ToExternal(Gll.Session.Layout.Curve);
            x = position[0];
            y = position[1];
            z = position[2];
        }

        /// <summary>
        /// External host coordinates are swapped back to internal axes before the change is built
        /// and run on the command channel.
        /// </summary>
        public void SetPosition(double x, double y, double z)
        {
            var position = ToInternal(new PositionVector(x, y, z));
            var change = Gll.Session.Layout.AddPeak(position);
            Gll.CommandChannel.ExecuteChange(change);
        }

        /// <summary>
        /// Returned in radians straight from the layout response, in the same order the orientation
        /// event uses.
        /// </summary>
        public void GetOrientation(out double horRadians, out double verRadians, out double rotRadians)
        {
            horRadians = Gll.Session.Layout.Response[0];
            verRadians = Gll.Session.Layout.Response[1];
            rotRadians = Gll.Session.Layout.Response[2];
        }

        public void SetOrientation(double horRadians, double verRadians, double rotRadians)
        {
            // A difference larger than 1E-06 radians counts as a vertical change; it is measured
            // before the new orientation is applied.
            var verticalChanged = Math.Abs(verRadians - Gll.Session.Layout.Response[1]) > 1E-06;
            var change = Gll.Session.Layout.AddLevel(new AngleVector(horRadians, verRadians, rotRadians));
            Gll.CommandChannel.ExecuteChange(change);
            
            // A vertical change resets the pin point state to Primary with both indices 0, the
            // same state LoadGllData sets after applying new data.
            if (verticalChanged)
            {
                Gll.SetPinPointState(PinPointMode.Primary, 0, 0);
            }
        }

        private void RaiseLabelChanged()
        {
            var handler = labelChanged;
            
            if (handler != null)
            {
                handler(null, new SourceLabelChangedEventArgs(Gll.Label));
            }
        }

        /// <summary>
        /// Subscribers receive only the mode; the indices travel through the pin points event.
        /// </summary>
        private void RaisePinPointModeChanged()
        {
            var handler = pinPointModeChanged;
            
            if (handler != null)
            {
                handler(Gll.PinPointMode);
            }
        }

        private void RaisePinPointsChanged()
        {
            var handler = pinPointsChanged;
            
            if (handler != null)
            {
                handler(Gll.PrimaryPinPointIndex, Gll.SecondaryPinPointIndex);
            }
        }

        /// <summary>
        /// The getter builds a new tuple on each read; the setter needs a non-null tuple of (mode,
        /// primary index, secondary index).
        /// </summary>
        public Tuple<PinPointMode, int, int> PinPointModusAndIndicees
        {
            get {
                return new Tuple<PinPointMode, int, int>(Gll.PinPointMode, Gll.PrimaryPinPointIndex, Gll.SecondaryPinPointIndex);
            }
            set {
                Gll.SetPinPointState(value.Item1, value.Item2, value.Item3);
            }
        }

        private void RaiseAutoSplayRequested()
        {
            var handler = autoSplayRequested;
            
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Returns the same list instance on every call, holding the light and dark names set in
        /// the constructor.
        /// </summary>
        public IList<string> Themes
        {
            get {
                return themes;
            }
        }

        /// <summary>
        /// Taken from the controller on every read, and ExternalMessages is stored there too.
        /// </summary>
        public IList<Message> CompleteMessageList
        {
            get {
                return Gll.AllMessages;
            }
        }

        public IList<Message> ExternalMessages
        {
            set {
                Gll.ExternalMessages = value;
            }
        }

        /// <summary>
        /// Reads Results[0], so the layout must hold at least one cabinet before a report asks for
        /// this.
        /// </summary>
        public IList<IReportGraphics> AdditionalRiggingInfo
        {
            get
            {
                
                // The frame name, the first cabinet's band name and its summary text decide which
                // rigging notes and images are added.
                string speaker_pole = Gll.Session.Layout.Buffer.Sink.Snapshot.Name;
                string bumperstick = Gll.Session.Layout.Buffer.Results[0].Bands.Name;
                string brace = Gll.Session.Layout.Buffer.Results[0].Summary.Item1;

                var AdditionalRiggingInfo = new List<IReportGraphics>();

                // This check stands on its own; the chain of else-if branches that follows starts
                // at the next line.
                if (speaker_pole == "SFrame1" && bumperstick == "key_5W") {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkToFrameLabel + "/" + LocalizedText.UseSequenza5FrameLinkWarning, ReportImages.c));}
                if (speaker_pole == "FFrame1" && bumperstick == "key_5W") {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkToFrameLabel + "/" + LocalizedText.UseSequenza5FrameLinkWarning, ReportImages.a));}
                else if (speaker_pole == "FFrame1" && bumperstick == "key_5B") {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkToFrameLabel, ReportImages.k));}

                else if (speaker_pole == "SFrame1" && bumperstick == "key_5B")
                {
                    // For SFrame1 with key_5B, the summary text picks the image: "0°" gives l,
                    // "-5°" gives m, "-10°" gives j, and any other value adds nothing.
                    if (brace == "0°") {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkToFrameLabel, ReportImages.l));}
                    else if (brace == "-5°") {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkToFrameLabel, ReportImages.m));}
                    else if (brace == "-10°") {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkToFrameLabel, ReportImages.j));}
                }

                else if (speaker_pole == "SFrame")
                {
                    // For SFrame with a 10N or 10W band, a summary containing "B" is checked
                    // before "A", so a summary with both letters gets image f.
                    if (bumperstick == "key_10N" || bumperstick == "key_10W")
                    {
                        if (brace.Contains("B")) {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkToFrameLabel + "/" + LocalizedText.UseSequenza10FrameLinkWarning, ReportImages.f));}
                        else if (brace.Contains("A")) {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkToFrameLabel + "/" + LocalizedText.UseSequenza10FrameLinkWarning, ReportImages.g));}
                    }
                }

                // When both channel counts are positive, the bass-to-top note is added, with image
                // h or i depending on whether the frame snapshot is valid.
                if (Gll.CountNonFiveBChannels() > 0 && Gll.CountNonFiveWChannels() > 0)
                {
                    if (Gll.Session.Layout.Buffer.Sink.Snapshot.IsValid) {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkBassToTopLabel, ReportImages.h));}
                    else {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkBassToTopLabel, ReportImages.i));}
                }

                else if (speaker_pole == "SFrame2" && Gll.CountNonTenWChannels() > 0)
                {
                    // Stays empty when no cabinet has a 10N or 10W band, and then neither branch
                    // below adds anything.
                    string parfil = ""; 
                    // Scans every cabinet, so the last matching cabinet's summary is the one kept.
                    for(int i = 0; i < Gll.Session.Layout.Buffer.Count; i++)
                    {
                        if (Gll.Session.GetCabinet(i).Bands.Name == "key_10N" || Gll.Session.GetCabinet(i).Bands.Name == "key_10W") 
                        {parfil = Gll.Session.GetCabinet(i).Summary.Item1;}
                    }
                    if (parfil.Contains("B")) {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkBassToTopLabel + "/" + LocalizedText.UseSequenza10FrameLinkWarning, ReportImages.f));}
                    else if (parfil.Contains("A")) {AdditionalRiggingInfo.Add(new ReportGraphic(LocalizedText.LinkBassToTopLabel + "/" + LocalizedText.UseSequenza10FrameLinkWarning, ReportImages.g));}
                }

                return AdditionalRiggingInfo;
            }
        }

        /// <summary>
        /// Pairs a localized description with an image for the report.
        /// </summary>
        public class ReportGraphic : IReportGraphics
        {
            private readonly string description;
            private readonly SerializableImage image;
            
            public ReportGraphic(string description, System.Drawing.Image image)
            {
                this.description = description;
                // The image is wrapped when the graphic is constructed, and that wrapper is what
                // the Image property returns.
                this.image = new SerializableImage(image);
            }

            public string Description
            {
                get {
                    return description;
                }
            }

            public SerializableImage Image
            {
                get {
                    return image;
                }
            }
        }

        private void RaiseSpawnInternalHeightLimitEditor()
        {
            var handler = spawnInternalHeightLimitEditor;
            
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Applies the active unit system at once and again on every ActiveUnitSystemChanged event,
        /// until DetachCommonConfiguration unsubscribes.
        /// </summary>
        public void AttachCommonConfiguration(ICommonGuiConfiguration configuration)
        {
            commonConfiguration = configuration;
            commonConfiguration.ActiveUnitSystemChanged += this.ApplyUnitSystem;
            ApplyUnitSystem();
        }

        /// <summary>
        /// SI keeps metres with scale 1, Imperial uses feet with 3.28084 per metre, and any other
        /// value falls back to metres.
        /// </summary>
        private void ApplyUnitSystem()
        {
            switch (commonConfiguration.ActiveUnitSystem)
            {
                case (UnitSystem.SI):
                    UnitLabel = "m";
                    UnitScale = 1;
                    break;
                
                case (UnitSystem.Imperial):
                    UnitLabel = "ft";
                    UnitScale = 3.28084;
                    break;
                
                default:
                    UnitLabel = "m";
                    UnitScale = 1;
                    break;
            }

            GetGuiHost().SetUnits(UnitScale, UnitLabel);
        }

        /// <summary>
        /// Only unsubscribes; the stored configuration reference is kept, and the call does nothing
        /// if Attach was never called.
        /// </summary>
        public void DetachCommonConfiguration()
        {
            if (commonConfiguration != null)
            {
                commonConfiguration.ActiveUnitSystemChanged -= this.ApplyUnitSystem;
            }
        }

        /// <summary>
        /// Static fields are set before any instance is built, so the constructor can put them in
        /// the theme list.
        /// </summary>
        private static readonly string LightTheme = "light";
        private static readonly string DarkTheme = "dark";
    }
}
