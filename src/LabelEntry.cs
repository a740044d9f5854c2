using System.Collections.Generic;

namespace BrivaTia
{
    /// <summary>
    /// One frame of the line-array library as the plug-in sees it. Name is the frame's key (for
    /// example "FFrame"), Label the text shown to the user, IsValid tells a flown frame with pin
    /// points, from which the boxes hang, from a stacked one. Left and Right are the largest and
    /// smallest number of boxes the library allows under this frame. The entry is a snapshot:
    /// it never changes after construction.
    /// </summary>
    public class LabelEntry : ISnapshot
    {
        private readonly SettingsEntry frame;
        private readonly List<LoadPoint> entries = new List<LoadPoint>();
        private readonly AngleLimit maximum;
        private readonly AngleLimit minimum;
        private readonly AngleLimit unset = new AngleLimit(false, 0.0);
        private readonly Dictionary<string, AngleLimit> lookup = new Dictionary<string, AngleLimit>();

        internal LabelEntry(SettingsEntry frame, SpeakerItem gll)
        {
            this.frame = frame;
            for (int index = 0; index < frame.Children.Count; index++)
            {
                Bone pin = frame.Children[index];
                this.entries.Add(new LoadPoint(index, pin.Name, pin.Transform.Clone()));
            }

            int maximumIndex = gll.Set.Limits.IndexOfEntry(frame.Name, FrameLimits.EntryKind.MaximumCabinets);
            this.maximum = maximumIndex >= 0 ? new AngleLimit(true, gll.Set.Limits[maximumIndex].Value) : new AngleLimit(false, FrameLimits.DefaultMaximum(FrameLimits.EntryKind.MaximumCabinets));
            int minimumIndex = gll.Set.Limits.IndexOfEntry(frame.Name, FrameLimits.EntryKind.MinimumCabinets);
            this.minimum = minimumIndex >= 0 ? new AngleLimit(true, gll.Set.Limits[minimumIndex].Value) : new AngleLimit(false, FrameLimits.DefaultMinimum(FrameLimits.EntryKind.MinimumCabinets));

            // Limits on the number of boxes of one type under this frame, keyed by box type.
            for (int index = 0; index < gll.Set.Limits.Count; index++)
            {
                FrameLimits limit = gll.Set.Limits[index];
                if (limit.Kind == FrameLimits.EntryKind.b && limit.b == frame.Name && limit.d != "" && !this.lookup.ContainsKey(limit.d))
                {
                    this.lookup.Add(limit.d, new AngleLimit(true, limit.Value));
                }
            }
        }

        public Skeleton Data
        {
            get
            {
                return this.frame.Sources;
            }
        }

        /// <summary>
        /// The point in frame coordinates where the first box is attached.
        /// </summary>
        public PositionVector Key
        {
            get
            {
                return this.frame.PrimaryInputs.Clone();
            }
        }

        public string Name
        {
            get
            {
                return this.frame.Name;
            }
        }

        public string Label
        {
            get
            {
                return this.frame.Name2;
            }
        }

        public bool IsValid
        {
            get
            {
                return this.frame.Enabled;
            }
        }

        public IEnumerable<LoadPoint> Entries
        {
            get
            {
                return new List<LoadPoint>(this.entries);
            }
        }

        public PositionVector Value
        {
            get
            {
                return this.frame.SecondaryInputs.Clone();
            }
        }

        /// <summary>
        /// Weight of the frame itself in kg.
        /// </summary>
        public double Weight
        {
            get
            {
                return this.frame.Weight;
            }
        }

        public AngleLimit Left
        {
            get
            {
                return this.maximum;
            }
        }

        public AngleLimit Right
        {
            get
            {
                return this.minimum;
            }
        }

        public AngleLimit Top
        {
            get
            {
                return this.unset;
            }
        }

        public AngleLimit Bottom
        {
            get
            {
                return this.unset;
            }
        }

        public AngleLimit Center
        {
            get
            {
                return this.unset;
            }
        }

        public IDictionary<string, AngleLimit> Lookup
        {
            get
            {
                return new Dictionary<string, AngleLimit>(this.lookup);
            }
        }

        public override string ToString()
        {
            return this.Label;
        }

        /// <summary>
        /// A snapshot never changes, so it keeps its first version.
        /// </summary>
        public int Version
        {
            get
            {
                return 0;
            }
        }
    }
}
