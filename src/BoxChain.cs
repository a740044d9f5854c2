using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BrivaTia
{
    /// <summary>
    /// The boxes of a line array, counted from the frame, together with the frame (Sink), the
    /// total weight in kg of frame and boxes (Scale), their centre of mass in frame coordinates
    /// (Peak) and the library's limits for the layout: Tail holds every limit with the value the
    /// layout has, Pairs only the limits the layout breaks.
    /// Changes are reported as "NumberOfBoxes", "Boxes", "Frame" and "Orientation".
    /// </summary>
    internal class BoxChain : LockableResource, IDescribable, IStreamState
    {
        private ArraySource owner;
        private FrameChoice frame;
        private List<SoundSource> sources = new List<SoundSource>();
        /// <summary>
        /// Each limit is paired with the layout's value for it; Check on that value tells whether
        /// the layout keeps the limit.
        /// </summary>
        private List<Tuple<double, ISample>> limits = new List<Tuple<double, ISample>>();
        private double scale;
        private PositionVector peak = new PositionVector(0.0, 0.0, 0.0);

        private ChildrenHandler recordsAdded;
        private ChildrenHandler recordsRemoved;
        private ChangeHandler setChanged;

        internal BoxChain(ArraySource owner, LabelEntry frame)
        {
            this.owner = owner;
            this.frame = new FrameChoice(owner, frame);
        }

        /// <summary>
        /// Used only by CreateValue; InitializeValue then fills every field of such an instance.
        /// </summary>
        private BoxChain()
        {
        }

        internal ArraySource Owner
        {
            set
            {
                this.owner = value;
                // Forwarded so the frame always has the same owner as the chain.
                this.frame.Owner = value;
            }
        }

        internal FrameChoice Frame
        {
            get
            {
                return this.frame;
            }
        }

        internal IList<SoundSource> Sources
        {
            get
            {
                // Sources, Results, Tail and Peak return copies, so callers can't change the
                // chain's state through them.
                return new List<SoundSource>(this.sources);
            }
        }

        public int Count
        {
            get
            {
                return this.sources.Count;
            }
        }

        public IObservable Sink
        {
            get
            {
                return this.frame;
            }
        }

        public IList<IAnalysisResult> Results
        {
            get
            {
                return new List<IAnalysisResult>(this.sources);
            }
        }

        public IList<Tuple<double, ISample>> Pairs
        {
            get
            {
                // For example, a limit (12.5, s) is listed here only when s.Check(12.5) is false.
                return this.limits.Where(limit => !limit.Item2.Check(limit.Item1)).ToList();
            }
        }

        public IList<Tuple<double, ISample>> Tail
        {
            get
            {
                return new List<Tuple<double, ISample>>(this.limits);
            }
        }

        public double Scale
        {
            get
            {
                return this.scale;
            }
        }

        public PositionVector Peak
        {
            get
            {
                return this.peak.Clone();
            }
        }

        /// <summary>
        /// Applying it sets the number of boxes (see ArraySource.SetBoxCount).
        /// </summary>
        public IMergeable Advance(int count)
        {
            // Nothing changes until the returned change is applied; count is captured now.
            return new ArraySource.Change(() => this.owner.SetBoxCount(count));
        }

        /// <summary>
        /// Takes over the boxes built for the current configuration; boxes that are new or gone
        /// are reported to the tracker as children added or removed.
        /// </summary>
        internal void SetSources(List<SoundSource> newSources)
        {
            // Both lists are worked out against the old boxes before they are replaced. A box in
            // both lists is reported as neither added nor removed.
            List<IDescribable> removed = this.sources.Where(source => !newSources.Contains(source)).Cast<IDescribable>().ToList();
            List<IDescribable> added = newSources.Where(source => !this.sources.Contains(source)).Cast<IDescribable>().ToList();
            bool countChanged = newSources.Count != this.sources.Count;
            // Copied, so later changes to the caller's list do not reach the chain.
            this.sources = new List<SoundSource>(newSources);
            // The reports go in this order: removed, added, NumberOfBoxes only when the count
            // differs, and Boxes always.
            if (removed.Count > 0)
            {
                EventBroadcaster.OnChange(this.recordsRemoved, this, removed);
            }
            if (added.Count > 0)
            {
                EventBroadcaster.OnChange(this.recordsAdded, this, added);
            }
            if (countChanged)
            {
                this.RaisePropertyChanged("NumberOfBoxes");
            }
            this.RaisePropertyChanged("Boxes");
        }

        internal void SetMass(double totalWeight, PositionVector centreOfMass, List<Tuple<double, ISample>> checkedLimits)
        {
            this.scale = totalWeight;
            // checkedLimits is kept as given, not copied, so the caller must not change it
            // afterwards.
            this.peak = centreOfMass.Clone();
            this.limits = checkedLimits;
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            // typeof(IStreamState) is the type that GetTypes names.
            EventBroadcaster.OnChange(this.setChanged, typeof(IStreamState), this, new PropertyChangedEventArgs(propertyName));
        }

        public IEnumerable<Type> GetTypes()
        {
            return new List<Type>() { typeof(IStreamState) };
        }

        public IEnumerable<IDescribable> GetChildren()
        {
            // The frame always comes first, then the boxes in chain order.
            List<IDescribable> children = new List<IDescribable>() { this.frame };
            children.AddRange(this.sources);
            return children;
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
            // The frame opens before the boxes, and OnReleased closes it after them.
            this.frame.Open();
            foreach (SoundSource source in this.sources)
            {
                source.Open();
            }
        }

        protected override void OnReleased()
        {
            foreach (SoundSource source in this.sources)
            {
                source.Close();
            }
            this.frame.Close();
        }

        protected override object CreateValue()
        {
            return new BoxChain();
        }

        protected override void InitializeValue(object value, IDictionary<CloneContext, object> context)
        {
            BoxChain clone = (BoxChain)value;
            // The frame and boxes go through the same context. The limits list is new, but its
            // entries are shared with this chain.
            clone.frame = (FrameChoice)this.frame.Serialize(context);
            clone.sources = this.sources.Select(source => (SoundSource)source.Serialize(context)).ToList();
            clone.limits = new List<Tuple<double, ISample>>(this.limits);
            clone.scale = this.scale;
            clone.peak = this.peak.Clone();
        }
    }
}
