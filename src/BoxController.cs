namespace BrivaTia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using S4.SoundSources;
    using S4.SoundSources.DllInterfaceTypes;
    using S4.SoundSources.DllInterfaces;

    /// <summary>
    ///     Contains viewmodels and their managing classes for front end bindings
    /// </summary>
    internal class BoxController
    {
        /// <summary>
        /// Each control raises changes through its change event; the controller writes them back to the
        /// model and records an undo checkpoint.
        /// </summary>
        private readonly BoxTypeControl boxTypeControl;
        private readonly FilterSettingControl filterSettingControl;

        /// <summary>
        /// Taken once from the source's Count and never updated; it is both the index into Results
        /// and the key for matching source change notifications.
        /// </summary>
        private readonly int boxIndex;

        private readonly PinPointController controller;

        private readonly GainControl gainControl;

        private readonly SplayAngleControl splayAngleControl;

        private readonly ContextBinding<IAnalysisResult> sourceBinding;

        private IFormatProvider formatProvider;

        /// <summary>
        /// Starts as a no-op stack, so any edit made before SetUndoStack is called records no
        /// checkpoint.
        /// </summary>
        private IUndoStack undoStack;

        /// <summary>
        ///     Initializes a new instance of the <see cref="BoxController" /> class.
        /// </summary>
        /// <param name="source">The box to control.</param>
        /// <param name="controller">The plugin model.</param>
        public BoxController(IAnalysisResult source, PinPointController controller)
        {
            this.undoStack = new NoOpUndoStack();
            this.formatProvider = CultureInfo.CurrentCulture;

            // The box index comes from the source's Count, the same value OnSourcesChanged
            // compares against to pick this box's notifications.
            this.boxIndex = source.Count;
            this.controller = controller;
            this.sourceBinding = this.controller.CommandChannel.CreateSubscription<IAnalysisResult>();
            this.sourceBinding.PropertyChanged += this.OnSourcesChanged<IAnalysisResult>;
            this.sourceBinding.Initialize();
            // Subscribed in the constructor and removed in Detach; a controller that is dropped
            // without Detach stays reachable through this event.
            this.controller.PinPointCollection.PropertyChanged += this.OnFilterSettingsChanged;

            // Create the box box type collection
            var boxTypes = new List<IBand>();
            // The values of BandMap are copied into a new list, so later changes to the map reach
            // the control only through the AvailableBoxTypeDefinitions notification.
            foreach (IBand boxTypeDefinition in this.controller.Session.Layout.Buffer.Results[this.boxIndex].BandMap.Values)
            {
                boxTypes.Add(boxTypeDefinition);
            }

            var splayAngle = this.controller.Session.Layout.Buffer.Results[this.boxIndex].Summary;
            var boxType = this.controller.Session.Layout.Buffer.Results[this.boxIndex].Bands;
            // boxType is also read below to choose the filter mode, so the current type must be
            // read before the filter control is built.
            this.boxTypeControl = new BoxTypeControl(this.boxIndex, boxTypes, boxType);
            this.boxTypeControl.PropertyChanged += this.OnBoxTypeControlChanged;

            // Create the gain control
            this.gainControl = new GainControl(this.controller.LevelSteps, this.controller.GetChannelValue(this.boxIndex));
            this.gainControl.PropertyChangedEvent += this.OnGainControlChanged;

            this.splayAngleControl = new SplayAngleControl(source.Series.ToList(), splayAngle);
            this.splayAngleControl.PropertyChangedEvent += this.OnSplayControlChanged;
            // Adapter types disable both gain and splay editing from the start, as a later type
            // change does.
            this.gainControl.Enabled = !PinPointController.IsAdapterKey(boxType.Name);
            this.splayAngleControl.Enabled = !PinPointController.IsAdapterKey(boxType.Name);

            // Create the filter
            if (PinPointController.IsWattKey(boxType.Name))
            {
                // Watt-key types get Toggles mode and B-key types get BassFilter mode. The Watt
                // check runs first, so a name matching both keys gets Toggles. All other types get
                // Combined.
                this.filterSettingControl = new FilterSettingControl(
                    FilterSettingControl.FilterMode.Toggles,
                    this.controller.PinPointCollection.IsHighBassAt(this.boxIndex),
                    this.controller.PinPointCollection.IsStraightAt(this.boxIndex),
                    this.controller.PinPointCollection.GetFilterOptions(this.boxIndex),
                    this.controller.PinPointCollection.GetFilterName(this.boxIndex));
            }
            else if (PinPointController.IsBKey(boxType.Name))
            {
                this.filterSettingControl = new FilterSettingControl(
                    FilterSettingControl.FilterMode.BassFilter,
                    this.controller.PinPointCollection.IsHighBassAt(this.boxIndex),
                    this.controller.PinPointCollection.IsStraightAt(this.boxIndex),
                    this.controller.PinPointCollection.GetFilterOptions(this.boxIndex),
                    this.controller.PinPointCollection.GetFilterName(this.boxIndex));
            }
            else
            {
                this.filterSettingControl = new FilterSettingControl(
                    FilterSettingControl.FilterMode.Combined,
                    this.controller.PinPointCollection.IsHighBassAt(this.boxIndex),
                    this.controller.PinPointCollection.IsStraightAt(this.boxIndex),
                    this.controller.PinPointCollection.GetFilterOptions(this.boxIndex),
                    this.controller.PinPointCollection.GetFilterName(this.boxIndex));
            }

            // Subscribed only after construction, so the initial values passed in raise no
            // write-back.
            this.filterSettingControl.PropertyChangedEvent += this.OnFilterControlChanged;
        }

        internal BoxTypeControl BoxType => this.boxTypeControl;

        internal GainControl Gain => this.gainControl;

        internal SplayAngleControl Splay => this.splayAngleControl;

        internal FilterSettingControl Filter => this.filterSettingControl;

        /// <summary>
        /// Callers must call this before edits, otherwise checkpoints go to the no-op stack.
        /// </summary>
        public void SetUndoStack(IUndoStack undoStack)
        {
            this.undoStack = undoStack;
        }

        internal void SetFormatProvider(System.IFormatProvider formatProvider)
        {
            this.formatProvider = formatProvider;
        }

        /// <summary>
        /// Removes every subscription made in the constructor, so model or control events no longer
        /// reach a box that has been removed.
        /// </summary>
        internal void Detach()
        {
            this.sourceBinding.PropertyChanged -= this.OnSourcesChanged<IAnalysisResult>;
            this.boxTypeControl.PropertyChanged -= this.OnBoxTypeControlChanged;
            this.gainControl.PropertyChangedEvent -= this.OnGainControlChanged;
            this.splayAngleControl.PropertyChangedEvent -= this.OnSplayControlChanged;
            this.filterSettingControl.PropertyChangedEvent -= this.OnFilterControlChanged;
            this.controller.PinPointCollection.PropertyChanged -= this.OnFilterSettingsChanged;
        }

        private void OnSourcesChanged<T>(IEnumerable<Tuple<T, PropertyChangedEventArgs>> changes)
        {
            foreach (Tuple<T, PropertyChangedEventArgs> change in changes)
            {
                var source = change.Item1 as SoundSource;
                // Assumes each change item is a SoundSource; any other item gives null here and a
                // NullReferenceException on Count.
                var sourceIndex = source.Count;
                var ownIndex = this.boxIndex;
                // The subscription delivers changes for every source, so only the entry whose
                // Count equals this box's index is applied.
                if (sourceIndex == ownIndex)
                {
                    switch (change.Item2.PropertyName)
                    {
                        case "SplayAngleRad":
                            this.splayAngleControl.SelectedSplayAngle = source.Summary;
                            break;
                        case "PossibleSplayAnglesRad":
                            this.splayAngleControl.Angles = source.Series;
                            break;
                        // A new box type changes the filter mode, the filter options, the bass
                        // filter selection and whether gain and splay can be edited, so all of
                        // them are refreshed together.
                        case "BoxTypeDefinition":
                            this.boxTypeControl.SelectedBoxType = source.Bands;

                            if (PinPointController.IsWattKey(source.Bands.Name))
                            {
                                this.filterSettingControl.type = FilterSettingControl.FilterMode.Toggles;
                            }
                            else if (PinPointController.IsBKey(source.Bands.Name))
                            {
                                this.filterSettingControl.type = FilterSettingControl.FilterMode.BassFilter;
                            }
                            else
                            {
                                this.filterSettingControl.type = FilterSettingControl.FilterMode.Combined;
                            }

                            this.filterSettingControl.Filters = this.controller.PinPointCollection.GetFilterOptions(this.boxIndex);
                            this.filterSettingControl.SelectedBassFilter = this.controller.PinPointCollection.GetFilterName(this.boxIndex);
                            // Adapter types disable both gain and splay editing.
                            this.gainControl.Enabled = !PinPointController.IsAdapterKey(source.Bands.Name);
                            this.splayAngleControl.Enabled = !PinPointController.IsAdapterKey(source.Bands.Name);
                            break;
                        case "AvailableBoxTypeDefinitions":
                            var availableTypes = new List<IBand>();

                            int index = 0;
                            // The map is rebuilt in value order by index; ElementAt re-enumerates
                            // each time, so cost is quadratic in the number of types.
                            while (index < source.BandMap.Count)
                            {
                                availableTypes.Add(source.BandMap.Values.ElementAt(index));
                                index++;
                            }

                            this.boxTypeControl.BoxTypes = availableTypes;
                            break;
                        case "Gain":
                            this.gainControl.gain = source.Average;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void OnFilterSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // The collection can be shorter than this box's index while boxes are being removed;
            // reading the filter state for an index that is gone is skipped.
            if (this.boxIndex >= this.controller.Session.Layout.Buffer.Count)
            {
                return;
            }

            this.filterSettingControl.HighBoost = this.controller.PinPointCollection.IsHighBassAt(this.boxIndex);
            this.filterSettingControl.Straight = this.controller.PinPointCollection.IsStraightAt(this.boxIndex);
            this.filterSettingControl.Filters = this.controller.PinPointCollection.GetFilterOptions(this.boxIndex);
            this.filterSettingControl.SelectedBassFilter = this.controller.PinPointCollection.GetFilterName(this.boxIndex);
        }

        private void OnBoxTypeControlChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "BoxTypeKey":
                    // The model edit is built from the Results entry and applied through the
                    // command channel before the checkpoint, so the checkpoint captures the new
                    // state.
                    IMergeable change = this.controller.Session.Layout.Buffer.Results[this.boxIndex].AddBand(this.boxTypeControl.SelectedBoxType);
                    this.controller.CommandChannel.ExecuteChange(change);
                    this.undoStack.CreateCheckpoint();
                    break;
            }
        }

        private void OnGainControlChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Gain":
                    this.controller.SetChannelValue(this.boxIndex, this.gainControl.gain);
                    this.undoStack.CreateCheckpoint();
                    break;
            }
        }

        private void OnSplayControlChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SplayAngleRad":
                    IMergeable change = this.controller.Session.Layout.Buffer.Results[this.boxIndex].AddSummary(this.splayAngleControl.SelectedSplayAngle);
                    this.controller.CommandChannel.ExecuteChange(change);
                    // After a splay change the pin point state is reset to Primary with both
                    // indices set to 0.
                    this.controller.SetPinPointState(PinPointMode.Primary, 0, 0);
                    this.undoStack.CreateCheckpoint();
                    break;
            }
        }

        private void OnFilterControlChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Each filter option is written to the pin point collection and gets its own
                // checkpoint, so one undo step reverts one option.
                case "UseHighBoostFilter":
                    this.controller.PinPointCollection.SetHighBassAt(this.boxIndex, this.filterSettingControl.HighBoost);
                    this.undoStack.CreateCheckpoint();
                    break;
                case "UseStraightFilter":
                    this.controller.PinPointCollection.SetStraightAt(this.boxIndex, this.filterSettingControl.Straight);
                    this.undoStack.CreateCheckpoint();
                    break;
                case "SelectedBassFilter":
                    this.controller.PinPointCollection.SetFilterPattern(this.boxIndex, this.filterSettingControl.SelectedBassFilter);
                    this.undoStack.CreateCheckpoint();
                    break;
            }
        }
    }

    /// <summary>
    ///     In order to resolve the dependency injection, this class is a fake on checkpoints
    /// </summary>
    internal class NoOpUndoStack : IUndoStack
    {
        /// <summary>
        ///     This is a fake on checkpoints as they are managed host-side
        /// </summary>
        public void CreateCheckpoint()
        {
        }
    }
}
