/*
 * Links a PinPointController to a SoundSourceViewport that it creates, keeping the viewport's
 * label, position, orientation and message display in step with the model and sending viewport
 * edits back. Model changes arrive through the controller's PropertyChanged, two command-channel
 * subscriptions, the external message source and the pinpoint collection. Each handler reads fresh
 * values from the controller and its session layout and pushes them into the viewport. Viewport
 * edits arrive through OnViewportPropertyChanged, which builds a change from the layout, executes
 * it through the command channel and records an undo checkpoint. Box collection refreshes and
 * viewport view changes are relayed as StateChanged and RedrawRequested.
 */
namespace BrivaTia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using S4.SoundSources;
    using S4.SoundSources.DllInterfaceTypes;

    public class PinPointPresenter
    {
        #region Fields

        private readonly PinPointController controller;

        private readonly SoundSourceViewport viewport;

        /// <summary>
        /// The unit factor and name start as 1.0 and "m" and are kept here so SetUnits can replace
        /// both together and push them into the viewport.
        /// </summary>
        private double unitFactor = 1.0;

        private string unitName = "m";

        private IFormatProvider formatProvider = System.Globalization.CultureInfo.CurrentCulture;

        private readonly BoxCollectionController boxCollectionController;

        private readonly ContextBinding<IStreamSource> streamSourceBinding;

        private readonly ContextBinding<IObservable> observableBinding;

        /// <summary>
        /// Checkpoints go to this NoOpUndoStack until SetUndoStack replaces it. SetUndoStack also
        /// hands the new stack to the box collection controller.
        /// </summary>
        private IUndoStack undoStack = new NoOpUndoStack();

        private event StateChangedHandler stateChanged;

        private event RedrawRequestedHandler redrawRequested;

        #endregion Fields

        #region Events

        internal event StateChangedHandler StateChanged
        {
            add
            {
                this.stateChanged += value;
            }
            remove
            {
                this.stateChanged -= value;
            }
        }

        internal event RedrawRequestedHandler RedrawRequested
        {
            add
            {
                this.redrawRequested += value;
            }
            remove
            {
                this.redrawRequested -= value;
            }
        }

        #endregion Events

        #region Constructors and Destructors

        public PinPointPresenter(
            PinPointController controller)
        {
            this.controller = controller;
            this.controller.PropertyChanged += this.OnSceneModelPropertyChanged;

            // Each subscription has its handler attached before Initialize, so any notification
            // raised during initialisation reaches it.
            this.streamSourceBinding = this.controller.CommandChannel.CreateSubscription<IStreamSource>();
            this.streamSourceBinding.PropertyChanged += this.OnStreamSourcesChanged;
            this.streamSourceBinding.Initialize();

            this.observableBinding = this.controller.CommandChannel.CreateSubscription<IObservable>();
            this.observableBinding.PropertyChanged += this.OnObservablesChanged;
            this.observableBinding.Initialize();

            this.controller.ExternalMessageSource.Finished += this.OnExternalMessagesChanged;
            this.controller.PinPointCollection.PropertyChanged += this.OnDebugMessagesChanged;

            this.viewport = new SoundSourceViewport();
            this.viewport.SourceLabel = this.controller.Label;
            // Position is read from the first three entries of Layout.Curve and orientation from
            // the first three of Layout.Response. OnStreamSourcesChanged repeats the same reads.
            this.viewport.SourcePosition =
                new PositionVector(this.controller.Session.Layout.Curve[0], this.controller.Session.Layout.Curve[1], this.controller.Session.Layout.Curve[2]);
            this.viewport.SourceOrientation = new AngleVector(
                this.controller.Session.Layout.Response[0], this.controller.Session.Layout.Response[1], this.controller.Session.Layout.Response[2]);
            this.viewport.SetFormatProvider(this.formatProvider);
            this.viewport.SetUnits(this.unitFactor, this.unitName);
            this.viewport.PropertyChanged += this.OnViewportPropertyChanged;
            this.viewport.ViewChanged += this.OnViewChanged;
            this.viewport.ShowModelAndMessages(this.controller);

            // The box collection controller is created last and its rigging is handed to the
            // viewport. OnStreamSourcesChanged later writes the splay angle into that same
            // rigging.
            this.boxCollectionController = new BoxCollectionController(this.controller, false);
            this.boxCollectionController.RefreshRequested += this.OnBoxCollectionRefreshed;
            this.viewport.SetRigging(this.boxCollectionController.Rigging);
        }

        #endregion Constructors and Destructors

        #region Public Properties

        public SoundSourceViewport Viewport
        {
            get
            {
                return this.viewport;
            }
        }

        #endregion Public Properties

        #region Methods

        private void RaiseStateChanged()
        {
            // The handler is copied to a local before the null check so the field is read only
            // once.
            var handler = this.stateChanged;
            if (handler != null)
            {
                handler();
            }
        }

        public void SetUndoStack(IUndoStack undoStack)
        {
            this.undoStack = undoStack;
            this.boxCollectionController.SetUndoStack(undoStack);
        }

        public void RaiseRedrawRequested()
        {
            var handler = this.redrawRequested;
            if (handler != null)
            {
                handler();
            }
        }

        internal void SetUnits(double factor, string unit)
        {
            this.unitFactor = factor;
            this.unitName = unit;

            this.viewport.SetUnits(this.unitFactor, this.unitName);
        }

        internal void SetFormatProvider(IFormatProvider formatProvider)
        {
            this.formatProvider = formatProvider;
            this.viewport.SetFormatProvider(this.formatProvider);
        }

        internal void SetDisplayMode(int mode)
        {
            this.viewport.SetDisplayMode(mode);
        }

        internal IntPtr GetViewHandle()
        {
            return this.viewport.Handle;
        }

        /// <summary>
        /// Only Label and ExternalMessages are handled, and other property names are ignored.
        /// ExternalMessages redraws the model and messages from the whole controller.
        /// </summary>
        internal void OnSceneModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Label":
                    this.viewport.SourceLabel = this.controller.Label;
                    break;
                case "ExternalMessages":
                    this.viewport.ShowModelAndMessages(this.controller);
                    break;
            }
        }

        internal void OnDebugMessagesChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DebugMessages":
                    this.viewport.ShowModelAndMessages(this.controller);
                    break;
            }
        }

        private void OnStreamSourcesChanged(IEnumerable<Tuple<IStreamSource, PropertyChangedEventArgs>> changes)
        {
            foreach (
                var change in changes)
            {
                // The changed item itself is not inspected; each matching change re-reads the
                // layout, so several Position changes in one batch set the same current value
                // again. continue moves on to the next change in the batch.
                switch (change.Item2.PropertyName)
                {
                    case "Position":
                        this.viewport.SourcePosition =
                            new PositionVector(
                            this.controller.Session.Layout.Curve[0], this.controller.Session.Layout.Curve[1], this.controller.Session.Layout.Curve[2]);
                        continue;
                    case "Orientation":
                        this.viewport.SourceOrientation = new AngleVector(
                            this.controller.Session.Layout.Response[0], this.controller.Session.Layout.Response[1], this.controller.Session.Layout.Response[2]);
                        // An orientation change also copies the controller's OrientationOffset
                        // into the rigging's splay angle.
                        this.boxCollectionController.Rigging.SplayAngle = this.controller.OrientationOffset;
                        continue;
                }
            }
        }

        private void OnObservablesChanged(IEnumerable<Tuple<IObservable, PropertyChangedEventArgs>> changes)
        {
            foreach (
                var change in changes)
            {
                switch (change.Item2.PropertyName)
                {
                    case "FrameTypeDefinition":
                        // ae_ is false when the changed item's snapshot has this name. Otherwise
                        // it is true only when the layout buffer sink's snapshot is valid.
                        // Example: any other name with an invalid sink gives false.
                        if (change.Item1.Snapshot.Name == "FFrame2")
                        {
                            this.viewport.ae_ = false;
                        }
                        else if (this.controller.Session.Layout.Buffer.Sink.Snapshot.IsValid)
                        {
                            this.viewport.ae_ = true;
                        }
                        else
                        {
                            this.viewport.ae_ = false;
                        }

                        break;
                }
            }
        }

        private void OnExternalMessagesChanged()
        {
            this.viewport.ShowModelAndMessages(this.controller);
        }

        internal void OnViewportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Label":
                    this.controller.Label = this.viewport.SourceLabel;
                    // Each accepted edit records an undo checkpoint only after the model change
                    // has been applied.
                    this.undoStack.CreateCheckpoint();
                    break;
                case "Position":
                    var positionChange =
                        this.controller.Session.Layout.AddPeak(
                            new PositionVector(this.viewport.SourcePosition[0], this.viewport.SourcePosition[1], this.viewport.SourcePosition[2]));
                    this.controller.CommandChannel.ExecuteChange(positionChange);
                    this.undoStack.CreateCheckpoint();
                    break;
                case "OrientationHor":
                case "OrientationVer":
                    // A vertical change made while in Secondary mode switches the controller to
                    // Primary.
                    if (this.controller.PinPointMode == PinPointMode.Secondary
                        && e.PropertyName == "OrientationVer")
                    {
                        // The mode switch happens before the orientation change is built and
                        // executed.
                        this.controller.SetPinPointMode(PinPointMode.Primary);
                    }

                    // The horizontal and vertical angles come from the viewport, but the third
                    // component is kept from the current layout, so a viewport edit never alters
                    // it. Example: layout (10, 5, 30) and viewport angles (20, 5) produce
                    // AngleVector(20, 5, 30).
                    var rotation = this.controller.Session.Layout.Response[2];
                    var orientationChange =
                        this.controller.Session.Layout.AddLevel(
                            new AngleVector(this.viewport.SourceOrientation[0], this.viewport.SourceOrientation[1], rotation));
                    this.controller.CommandChannel.ExecuteChange(orientationChange);
                    this.undoStack.CreateCheckpoint();
                    break;
            }
        }

        private void OnBoxCollectionRefreshed()
        {
            // Box collection refreshes reach listeners as a parameterless StateChanged.
            this.RaiseStateChanged();
        }

        private void OnViewChanged()
        {
            this.RaiseRedrawRequested();
        }

        #endregion Methods

        /// <summary>
        /// Both delegates carry no data, so listeners have to read any new state from the presenter
        /// or controller themselves.
        /// </summary>
        internal delegate void StateChangedHandler();

        internal delegate void RedrawRequestedHandler();
    }
}
