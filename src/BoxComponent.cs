using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BrivaTia
{
    /// <summary>
    /// The input side of one box: which input configuration (preset) of its box type the box
    /// uses. The preset is named by the box's configuration (JobConfig.Label) and looked up among
    /// the presets of the box type (IBand.Tags). Changes are reported as "Header" through
    /// SetChanged.
    /// </summary>
    internal class BoxComponent : LockableResource, IDescribable, IProfile
    {
        private readonly SpeakerItem speakerItem;
        private JobConfig config;
        private IBand band;

        private ChildrenHandler recordsAdded;
        private ChildrenHandler recordsRemoved;
        private ChangeHandler setChanged;

        internal BoxComponent(JobConfig config, IBand band, SpeakerItem speakerItem)
        {
            this.config = config;
            this.band = band;
            this.speakerItem = speakerItem;
        }

        private BoxComponent(SpeakerItem speakerItem)
        {
            this.speakerItem = speakerItem;
        }

        /// <summary>
        /// Hands the component another configuration object of the same box.
        /// </summary>
        internal JobConfig be_
        {
            set
            {
                ILabelSet previous = this.Header;
                this.config = value;
                this.RaiseIfHeaderChanged(previous);
            }
        }

        /// <summary>
        /// Rebuilds the component for a new configuration and box type.
        /// </summary>
        internal void Rebuild(JobConfig newConfig, IBand newBand)
        {
            ILabelSet previous = this.Header;
            this.config = newConfig;
            this.band = newBand;
            this.RaiseIfHeaderChanged(previous);
        }

        /// <summary>
        /// The current preset, or null when the box type has no preset of the configured name.
        /// </summary>
        public ILabelSet Header
        {
            get
            {
                ILabelSet preset;
                if (this.band != null && this.config != null && this.band.Tags.TryGetValue(this.config.Label, out preset))
                {
                    return preset;
                }
                return null;
            }
        }

        /// <summary>
        /// One group per input of the current preset; an empty list means the box has no input.
        /// </summary>
        public IList<IGroup> Groups
        {
            get
            {
                List<IGroup> groups = new List<IGroup>();
                ILabelSet preset = this.Header;
                if (preset != null)
                {
                    foreach (ISection token in preset.Tokens)
                    {
                        groups.Add(new InputGroup(token));
                    }
                }
                return groups;
            }
        }

        public IMergeable AddLabel(ILabelSet label)
        {
            return new PresetChange(this, label);
        }

        public IEnumerable<Type> GetTypes()
        {
            return new List<Type>() { typeof(IProfile) };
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

        /// <summary>
        /// Writes the preset into the box's configuration: its name and the section assignments
        /// of that input configuration of the box type.
        /// </summary>
        private void ApplyPreset(ILabelSet label)
        {
            if (!this.band.Tags.ContainsKey(label.Short))
            {
                throw new ArgumentException("The input configuration " + label.Short + " is not available for box type " + this.band.Name + ".");
            }
            ILabelSet previous = this.Header;
            int layerIndex = this.speakerItem.Set.BoxTypes.Find(this.config.GetName()).Layers.IndexOf(label.Short);
            this.speakerItem.Set.ApplyConnector(this.config, layerIndex);
            this.RaiseIfHeaderChanged(previous);
        }

        private void RaiseIfHeaderChanged(ILabelSet previous)
        {
            if (!object.ReferenceEquals(previous, this.Header))
            {
                EventBroadcaster.OnChange(this.setChanged, typeof(IProfile), this, new PropertyChangedEventArgs("Header"));
            }
        }

        protected override void OnAcquired()
        {
        }

        protected override void OnReleased()
        {
        }

        protected override object CreateValue()
        {
            return new BoxComponent(this.speakerItem);
        }

        protected override void InitializeValue(object value, IDictionary<CloneContext, object> context)
        {
            BoxComponent clone = (BoxComponent)value;
            clone.config = this.config == null ? null : this.config.Clone();
            clone.band = this.band;
        }

        private class PresetChange : IMergeable
        {
            private readonly BoxComponent component;
            private readonly ILabelSet label;

            internal PresetChange(BoxComponent component, ILabelSet label)
            {
                this.component = component;
                this.label = label;
            }

            public void Apply()
            {
                this.component.ApplyPreset(this.label);
            }

            public IMergeable Merge(IMergeable other)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// One input of the preset. Inputs are not routed through modules in this plug-in, so
        /// Footer and Source are not set.
        /// </summary>
        private class InputGroup : IGroup
        {
            private readonly ISection token;

            internal InputGroup(ISection token)
            {
                this.token = token;
            }

            public ISection Header
            {
                get { return this.token; }
            }

            public IModule Footer
            {
                get { return null; }
            }

            public IPublisher Source
            {
                get { return null; }
            }

            public string Title
            {
                get { return this.token.Title; }
            }
        }
    }
}
