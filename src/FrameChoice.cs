using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BrivaTia
{
    /// <summary>
    /// The frame a line array hangs from or stands on. Snapshot is the library's LabelEntry of
    /// the frame; Observe makes a command that moves the array to another frame. A change of
    /// frame is reported as "FrameTypeDefinition" and, since the box count limits come with the
    /// frame, "MinMaxBoxCountLimits", through SetChanged and Notified alike.
    /// </summary>
    internal class FrameChoice : LockableResource, IDescribable, IObservable
    {
        private ArraySource owner;
        private LabelEntry snapshot;

        private ChildrenHandler recordsAdded;
        private ChildrenHandler recordsRemoved;
        private ChangeHandler setChanged;
        private ChangeHandler notified;

        internal FrameChoice(ArraySource owner, LabelEntry snapshot)
        {
            this.owner = owner;
            this.snapshot = snapshot;
        }

        private FrameChoice()
        {
        }

        internal ArraySource Owner
        {
            set
            {
                this.owner = value;
            }
        }

        public LabelEntry Snapshot
        {
            get
            {
                return this.snapshot;
            }
        }

        ISnapshot IObservable.Snapshot
        {
            get
            {
                return this.snapshot;
            }
        }

        public event ChangeHandler Notified
        {
            add { this.notified += value; }
            remove { this.notified -= value; }
        }

        /// <summary>
        /// A null frame gives a command that changes nothing.
        /// </summary>
        public IMergeable Observe(ISnapshot snapshot)
        {
            return new ArraySource.Change(() => this.owner.SetFrame(snapshot));
        }

        /// <summary>
        /// Returns whether the frame changed.
        /// </summary>
        internal bool SetSnapshot(LabelEntry newSnapshot)
        {
            if (object.ReferenceEquals(newSnapshot, this.snapshot))
            {
                return false;
            }
            this.snapshot = newSnapshot;
            this.RaisePropertyChanged("FrameTypeDefinition");
            this.RaisePropertyChanged("MinMaxBoxCountLimits");
            return true;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            EventBroadcaster.OnChange(this.setChanged, typeof(IObservable), this, args);
            EventBroadcaster.OnChange(this.notified, typeof(IObservable), this, args);
        }

        public IEnumerable<Type> GetTypes()
        {
            return new List<Type>() { typeof(IObservable) };
        }

        public IEnumerable<IDescribable> GetChildren()
        {
            return new List<IDescribable>();
        }

        public event ChildrenHandler RecordsAdded
        {
            add { this.recordsAdded += value; }
            remove { this.recordsAdded -= value; }
        }

        public event ChildrenHandler RecordsRemoved
        {
            add { this.recordsRemoved += value; }
            remove { this.recordsRemoved -= value; }
        }

        public event ChangeHandler SetChanged
        {
            add { this.setChanged += value; }
            remove { this.setChanged -= value; }
        }

        protected override void OnAcquired()
        {
        }

        protected override void OnReleased()
        {
        }

        protected override object CreateValue()
        {
            return new FrameChoice();
        }

        protected override void InitializeValue(object value, IDictionary<CloneContext, object> context)
        {
            FrameChoice clone = (FrameChoice)value;
            clone.snapshot = this.snapshot;
        }
    }
}
