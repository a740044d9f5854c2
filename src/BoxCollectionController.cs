namespace BrivaTia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using S4.SoundSources;
    using S4.SoundSources.DllInterfaces;

    /// <summary>
    /// Contains viewmodels and their managing classes for front end bindings
    /// </summary>
    internal class BoxCollectionController
    {
        #region Publics

        /// <summary>
        /// Initializes a new instance of the <see cref="BoxCollectionController"/> class.
        /// </summary>
        /// <param name="controller">The plugin model.</param>
        /// <param name="flag">Passed on to the rigging control.</param>
        internal BoxCollectionController(PinPointController controller, bool flag)
        {
            // The format provider is set first because the rigging control constructor below takes
            // it.
            this.formatProvider = CultureInfo.CurrentCulture;
            // Box controllers created below get this stack; SetUndoStack later replaces it on them
            // as well.
            this.undoStack = new NoOpUndoStack(); // The host handles this part

            this.controller = controller;
            this.streamBinding = this.controller.CommandChannel.CreateSubscription<IStreamState>();
            this.streamBinding.PropertyChanged += this.OnStreamStateChanged;
            this.streamBinding.Initialize();

            this.frameBinding = this.controller.CommandChannel.CreateSubscription<IObservable>();
            this.frameBinding.PropertyChanged += this.OnFrameChanged;
            this.frameBinding.Initialize();

            this.controller.PropertyChanged += this.OnControllerPropertyChanged;

            // This controller and each BoxController subscribe to the same collection event. This
            // one updates the array-wide filter display and each box controller updates its own
            // filters.
            this.controller.PinPointCollection.PropertyChanged += this.OnFilterSettingsChanged;

            List<int> boxCounts = this.GetBoxCounts();

            int numberOfBoxes = this.controller.Session.Layout.Buffer.Count;
            var labels = new List<string>();
            foreach (KeyValuePair<string, LabelEntry> label in this.controller.SessionLoader.Configuration)
            {
                labels.Add(label.Value.Label);
            }

            string selectedLabel = this.controller.Session.Layout.Buffer.Sink.Snapshot.Label;
            bool frameFlag = this.controller.Session.Layout.Buffer.Sink.Snapshot.IsValid;
            double scale = this.controller.Session.Layout.Buffer.Scale;
            var loadPoints = this.controller.Session.Layout.Buffer.Sink.Snapshot.Entries.ToList();
            var pinPointLabels = new List<string>();
            int index;
            for (index = 0; index < loadPoints.Count; index++)
            {
                pinPointLabels.Add(loadPoints[index].Label);
            }

            double orientationOffset = this.controller.OrientationOffset;
            // The rigging control starts from the current frame: box count range, frame labels,
            // pin point labels and indices, mode, orientation offset and low-cut filter state.
            this.riggingControl = new RiggingControl(this.formatProvider, boxCounts, numberOfBoxes, labels, selectedLabel, frameFlag, scale, pinPointLabels, this.controller.PrimaryPinPointIndex, this.controller.SecondaryPinPointIndex, this.controller.PinPointMode, orientationOffset, this.controller.PinPointCollection.UsedLowShelfFiltersInfoString, this.controller.PinPointCollection.LowCutFiltersEnabled, flag);
            this.riggingControl.SetFormatProvider(this.formatProvider);
            this.riggingControl.PropertyChanged += this.OnRiggingPropertyChanged;
            this.riggingControl.ChangeNotified += this.OnRiggingChangeNotified;

            this.boxControllers = new List<BoxController>();
            IStreamState state = this.controller.Session.Layout.Buffer;
            index = 0;
            // One BoxController per current box, added in index order, so list position equals box
            // index; the incremental resize in OnStreamStateChanged relies on this.
            while (index < state.Count)
            {
                var boxController = new BoxController(state.Results[index], this.controller);
                // Registered under the result's Count, the same value BoxController stores as its
                // box index.
                HandlerRegistry.Register(state.Results[index].Count, boxController);
                boxController.SetUndoStack(this.undoStack);

                this.boxControllers.Add(boxController);
                // Controls are attached in the same order as the list, so RemoveLastControls
                // always pairs with the last controller.
                this.riggingControl.AttachControls(boxController.BoxType, boxController.Gain, boxController.Splay, boxController.Filter);
                index++;
            }
        }

        internal delegate void RefreshHandler();

        /// <summary>
        /// Gets the rigging control
        /// </summary>
        internal RiggingControl Rigging => this.riggingControl;

        #endregion Publics

        /// <summary>
        /// Occurs when the rigging control requests a refresh.
        /// </summary>
        internal event RefreshHandler RefreshRequested
        {
            add
            {
                this.refreshRequested += value;
            }

            remove
            {
                this.refreshRequested -= value;
            }
        }

        #region Privates

        /// <summary>
        /// The refresh requested event.
        /// </summary>
        private event RefreshHandler refreshRequested;

        /// <summary>
        /// Raises the refresh requested event.
        /// </summary>
        private void RaiseRefreshRequested()
        {
            var handler = this.refreshRequested;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Gets the selectable box counts of the current frame
        /// </summary>
        /// <returns>The list of selectable box counts</returns>
        private List<int> GetBoxCounts()
        {
            var counts = new List<int>();
            // Each limit is used only when its ea flag is set. Minimum values of 0 or below fall
            // back to 1 and maximum values above 30 fall back to 30. For example, limits 3 and 12
            // give 3 through 12, and no limits give 1 through 30.
            AngleLimit minimum = this.controller.Session.Layout.Buffer.Sink.Snapshot.Right;
            AngleLimit maximum = this.controller.Session.Layout.Buffer.Sink.Snapshot.Left;
            int first;
            int last;

            if (minimum.IsSet && minimum.Value > 0)
            {
                // Casting to int truncates any fraction of the limit.
                first = (int)minimum.Value;
            }
            else
            {
                first = 1;
            }

            if (maximum.IsSet && maximum.Value <= 30)
            {
                last = (int)maximum.Value;
            }
            else
            {
                last = 30;
            }

            var count = first;
            // If first ends up above last, the list is empty.
            while (count <= last)
            {
                counts.Add(count);
                count++;
            }

            return counts;
        }

        /// <summary>
        /// Sets the box count limit
        /// </summary>
        private void UpdateBoxCountLimits()
        {
            var numberOfBoxes = this.controller.Session.Layout.Buffer.Count;

            var boxCounts = this.GetBoxCounts();

            this.riggingControl.SetBoxCounts(boxCounts, numberOfBoxes);
        }

        /// <summary>
        /// Sets the availability of automatic splay
        /// </summary>
        private void UpdateAutoSplayAvailability()
        {
            // Auto splay needs at least two boxes and is never offered for the FFrame2 frame.
            this.riggingControl.AutoSplayEnabled = this.controller.Session.Layout.Buffer.Count > 1 && this.controller.Session.Layout.Buffer.Sink.Snapshot.Name != "FFrame2";
        }

        /// <summary>
        /// Handles the change of Sequenza collection
        /// </summary>
        private void OnStreamStateChanged(IEnumerable<Tuple<IStreamState, PropertyChangedEventArgs>> changes)
        {
            foreach (Tuple<IStreamState, PropertyChangedEventArgs> change in changes)
            {
                switch (change.Item2.PropertyName)
                {
                    case "NumberOfBoxes":
                        this.UpdateBoxCountLimits();
                        this.UpdateAutoSplayAvailability();
                        break;
                    case "Boxes":
                        IStreamState state = this.controller.Session.Layout.Buffer;
                        this.riggingControl.Weight = state.Scale;

                        int index = this.boxControllers.Count;
                        // Boxes are only added or removed at the end of the list. New results past
                        // the current count get controllers, and surplus controllers are detached
                        // and removed from the tail.
                        while (index < state.Results.Count)
                        {
                            var boxController = new BoxController(state.Results[index], this.controller);
                            HandlerRegistry.Register(state.Results[index].Count, boxController);
                            boxController.SetUndoStack(this.undoStack);

                            this.boxControllers.Add(boxController);
                            var added = boxController;
                            this.riggingControl.AttachControls(added.BoxType, added.Gain, added.Splay, added.Filter);
                            index++;
                        }

                        int count = this.boxControllers.Count;
                        while (count > state.Results.Count)
                        {
                            // Detach runs before removal so the removed controller's handlers stop
                            // writing to the model.
                            this.boxControllers[this.boxControllers.Count - 1].Detach();
                            HandlerRegistry.Unregister(this.boxControllers[this.boxControllers.Count - 1]);

                            this.boxControllers.RemoveAt(this.boxControllers.Count - 1);
                            this.riggingControl.RemoveLastControls();

                            count--;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Handles the change of Sequenza parameter collection
        /// </summary>
        private void OnFrameChanged(IEnumerable<Tuple<IObservable, PropertyChangedEventArgs>> changes)
        {
            foreach (Tuple<IObservable, PropertyChangedEventArgs> change in changes)
            {
                switch (change.Item2.PropertyName)
                {
                    case "FrameTypeDefinition":
                        this.riggingControl.DockToBottom = this.controller.Session.Layout.Buffer.Sink.Snapshot.IsValid;
                        this.riggingControl.Weight = this.controller.Session.Layout.Buffer.Scale;
                        // FFrame2 and SFrame4 disable pin point editing; auto splay is
                        // re-evaluated in both branches because it also depends on the frame.
                        if (change.Item1.Snapshot.Name == "FFrame2" || change.Item1.Snapshot.Name == "SFrame4")
                        {
                            this.riggingControl.PinPointEnabled = false;
                            this.UpdateAutoSplayAvailability();
                        }
                        else
                        {
                            this.riggingControl.PinPointEnabled = true;
                            this.UpdateAutoSplayAvailability();
                        }

                        // Catch some further parameters
                        this.riggingControl.SelectedFrameLabel = this.controller.Session.Layout.Buffer.Sink.Snapshot.Label;
                        break;
                    case "MinMaxBoxCountLimits":
                        this.UpdateBoxCountLimits();
                        break;
                }
            }
        }

        /// <summary>
        /// This handles the collection change of S4 frame pin points
        /// </summary>
        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PinPointLabels":
                    var loadPoints = this.controller.Session.Layout.Buffer.Sink.Snapshot.Entries.ToList();

                    var labels = new List<string>();

                    int index;
                    for (index = 0; index < loadPoints.Count; index++)
                    {
                        labels.Add(loadPoints[index].Label);
                    }

                    this.riggingControl.PinPointLabels = labels;
                    break;
                case "PinPoints":
                    // A pin point change also updates the displayed splay angle from the
                    // orientation offset.
                    this.riggingControl.SetPinPointIndices(this.controller.PrimaryPinPointIndex, this.controller.SecondaryPinPointIndex);
                    this.riggingControl.SplayAngle = this.controller.OrientationOffset;
                    break;
                case "PinPointMode":
                    this.riggingControl.PinPointMode = this.controller.PinPointMode;
                    break;
                case "PinPointSettingLoadedFromFocusConfig":
                    this.riggingControl.SetPinPointIndices(this.controller.PrimaryPinPointIndex, this.controller.SecondaryPinPointIndex);
                    this.riggingControl.PinPointMode = this.controller.PinPointMode;
                    break;
            }
        }

        /// <summary>
        /// This handles the change of the filter settings
        /// </summary>
        private void OnFilterSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            this.riggingControl.UseLowCutFilters = this.controller.PinPointCollection.LowCutFiltersEnabled;

            // Catch the used filters
            this.riggingControl.UsedFiltersText = this.controller.PinPointCollection.UsedLowShelfFiltersInfoString;
        }

        /// <summary>
        /// This handles the collection change of the model values
        /// </summary>
        private void OnRiggingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedNumberOfBoxes":
                    var change = this.controller.Session.Layout.Buffer.Advance(this.riggingControl.SelectedNumberOfBoxes);
                    this.controller.CommandChannel.ExecuteChange(change);
                    this.undoStack.CreateCheckpoint();
                    break;

                case "SelectedFrameLabel":
                    LabelEntry label = null;

                    int index;
                    // When several labels match, the last one wins. With no match, label stays
                    // null and is passed to Observe as null.
                    for (index = 0; index < this.controller.SessionLoader.Configuration.Values.Count; index++)
                    {
                        LabelEntry candidate = this.controller.SessionLoader.Configuration.Values.ElementAt(index);
                        if (candidate.Label == this.riggingControl.SelectedFrameLabel)
                        {
                            label = candidate;
                        }
                    }

                    var observation = this.controller.Session.Layout.Buffer.Sink.Observe(label);
                    this.controller.CommandChannel.ExecuteChange(observation);
                    this.undoStack.CreateCheckpoint();
                    break;
                case "PinPointMode":
                    this.controller.SetPinPointMode(this.riggingControl.PinPointMode);
                    this.undoStack.CreateCheckpoint();
                    break;
                // The property name is spelled PinPointIndicees, so it must match the name the
                // rigging control raises.
                case "PinPointIndicees":
                    this.controller.PrimaryPinPointIndex = this.riggingControl.PrimaryPinPointIndex;
                    this.controller.SecondaryPinPointIndex = this.riggingControl.SecondaryPinPointIndex;
                    this.undoStack.CreateCheckpoint();
                    break;
                case "UseLowCutFilters":
                    this.controller.PinPointCollection.LowCutFiltersEnabled = this.riggingControl.UseLowCutFilters;
                    this.undoStack.CreateCheckpoint();
                    break;
            }
        }
        #endregion Privates

        private readonly PinPointController controller;

        private readonly RiggingControl riggingControl;

        private readonly List<BoxController> boxControllers;

        private readonly ContextBinding<IStreamState> streamBinding;

        private readonly ContextBinding<IObservable> frameBinding;
        private readonly IFormatProvider formatProvider;
        private IUndoStack undoStack;

        /// <summary>
        /// Forwards a change notification of the rigging control as refresh request
        /// </summary>
        private void OnRiggingChangeNotified()
        {
            this.RaiseRefreshRequested();
        }

        /// <summary>
        /// This sets the checkpoint device
        /// </summary>
        /// <param name="undoStack"></param>
        public void SetUndoStack(IUndoStack undoStack)
        {
            this.undoStack = undoStack;

            // Box controllers created afterwards in OnStreamStateChanged also get this stack,
            // because the field is updated first.
            foreach (BoxController boxController in this.boxControllers)
            {
                boxController.SetUndoStack(undoStack);
            }
        }
    }
}
