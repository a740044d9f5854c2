using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace BrivaTia
{
    /// <summary>
    /// The line array of a Document. Its configuration (frame, boxes, splay angles, gains and
    /// input presets) is the library's TrackSequence held by a SpeakerArray3, and Raw is that
    /// configuration as bytes ("XglcConfig"). Curve and Response place the whole array: the
    /// origin of the frame and its orientation (horizontal, vertical tilt, rotation, radians).
    /// The boxes hang from (flown frame) or stand on (stacked frame) the frame's attachment
    /// point, each turned by its splay angle against the box before it.
    /// Changes are reported as "Position", "Orientation" and "XglcConfig".
    /// </summary>
    internal class ArraySource : LockableResource, IDescribable, IStreamSource
    {
        private SessionLoader loader;
        private SpeakerArray3 array;
        private BoxChain boxes;
        private PositionVector origin = new PositionVector(0.0, 0.0, 0.0);
        private AngleVector orientation = new AngleVector(0.0, 0.0, 0.0);
        private bool updating;

        private ChildrenHandler recordsAdded;
        private ChildrenHandler recordsRemoved;
        private ChangeHandler setChanged;

        /// <summary>
        /// Starts with the library's first preset when it is valid, else with the library's
        /// default line array.
        /// </summary>
        internal ArraySource(SessionLoader loader)
        {
            this.loader = loader;
            this.array = new SpeakerArray3();
            this.array.UpdateFromRequest(loader.Gll);
            this.boxes = new BoxChain(this, this.CurrentFrame());
            this.Rebuild();
        }

        private ArraySource()
        {
        }

        #region IStreamSource

        public PositionVector Curve
        {
            get
            {
                return this.origin.Clone();
            }
        }

        public AngleVector Response
        {
            get
            {
                return this.orientation.Clone();
            }
        }

        public byte[] Raw
        {
            get
            {
                ByteBuffer buffer = new ByteBuffer(true);
                this.array.Configuration.Write(buffer);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// The centre of mass of frame and boxes in the coordinates of the room.
        /// </summary>
        public PositionVector Samples
        {
            get
            {
                return BoxCalculator.Einziel(this.boxes.Peak, this.origin, this.orientation);
            }
        }

        public IStreamState Buffer
        {
            get
            {
                return this.boxes;
            }
        }

        /// <summary>
        /// The tilt at which the array hangs still from the given pin point alone: the one that
        /// brings the centre of mass straight below the pin point. Without such a pin point the
        /// current tilt is returned.
        /// </summary>
        public double GetSample(int index)
        {
            List<LoadPoint> pins = this.boxes.Frame.Snapshot.Entries.ToList();
            if (index < 0 || index >= pins.Count)
            {
                return this.orientation[1];
            }
            PositionVector centre = this.boxes.Peak;
            double dy = centre[1] - pins[index].Position[1];
            double dz = centre[2] - pins[index].Position[2];
            if (dy == 0.0 && dz == 0.0)
            {
                return this.orientation[1];
            }
            return Math.Atan2(dy, -dz);
        }

        /// <summary>
        /// The pin point whose hanging tilt lies nearest to the given tilt; -1 for a frame
        /// without pin points. Ties keep the lower index.
        /// </summary>
        public int FindIndex(double value)
        {
            int count = this.boxes.Frame.Snapshot.Entries.Count();
            int nearest = -1;
            double nearestDistance = double.MaxValue;
            for (int index = 0; index < count; index++)
            {
                double distance = Math.Abs(this.GetSample(index) - value);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = index;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Where the given pin point is in the coordinates of the room.
        /// </summary>
        public PositionVector GetBlock(int index)
        {
            List<LoadPoint> pins = this.boxes.Frame.Snapshot.Entries.ToList();
            return BoxCalculator.Einziel(pins[index].Position, this.origin, this.orientation);
        }

        public IMergeable AddPeak(PositionVector peak)
        {
            PositionVector target = new PositionVector(peak[0], peak[1], peak[2]);
            return new Change(() => this.SetOrigin(target));
        }

        public IMergeable AddLevel(AngleVector level)
        {
            AngleVector target = new AngleVector(level[0], level[1], level[2]);
            return new Change(() => this.SetOrientation(target));
        }

        /// <summary>
        /// Applying it takes the configuration over when it reads and fits the library; empty or
        /// unusable data leaves the array as it is.
        /// </summary>
        public IMergeable AddRaw(byte[] data)
        {
            byte[] copy = data == null ? new byte[0] : (byte[])data.Clone();
            return new Change(() => this.ApplyRaw(copy));
        }

        #endregion

        #region Changes

        private void SetOrigin(PositionVector target)
        {
            if (target[0] == this.origin[0] && target[1] == this.origin[1] && target[2] == this.origin[2])
            {
                return;
            }
            this.origin = target;
            this.Place();
            this.RaisePropertyChanged("Position");
        }

        private void SetOrientation(AngleVector target)
        {
            if (target[0] == this.orientation[0] && target[1] == this.orientation[1] && target[2] == this.orientation[2])
            {
                return;
            }
            this.orientation = target;
            this.Place();
            this.RaisePropertyChanged("Orientation");
            this.boxes.RaisePropertyChanged("Orientation");
        }

        private void ApplyRaw(byte[] data)
        {
            if (data.Length == 0)
            {
                return;
            }
            TrackSequence candidate = new TrackSequence();
            ByteBuffer buffer = new ByteBuffer(true);
            buffer.Load(data);
            if (candidate.Process(buffer) != 0)
            {
                Logger.Instance.Write("GLL configuration not readable, the layout is kept.", Step.First);
                return;
            }
            string message;
            if (!this.array.ValidateConfiguration(this.loader.Gll, candidate, out message))
            {
                Logger.Instance.Write("GLL configuration not applied: " + message, Step.First);
                return;
            }
            this.Rebuild();
        }

        /// <summary>
        /// Grows or shrinks the array at its end; new boxes repeat the last box that can follow
        /// itself. The library's limit for the frame caps the count.
        /// </summary>
        internal void SetBoxCount(int count)
        {
            if (count < 1)
            {
                throw new ArgumentOutOfRangeException("count", "A line array needs at least one box.");
            }
            if (count == this.array.Configuration.Frames.Count)
            {
                return;
            }
            Specification specification = this.loader.Gll.Set;
            this.array.Configuration.TrimFrames(specification, count);
            this.array.Configuration.ApplyConnections(specification, specification.FilterGroups.IndexOf(this.array.Configuration.GetBoxName()));
            this.Rebuild();
        }

        /// <summary>
        /// Moves the array to another frame of the library. Boxes that cannot hang from or stand
        /// on the new frame are replaced, and splay angles snap onto the new connections. A null
        /// frame changes nothing.
        /// </summary>
        internal void SetFrame(ISnapshot frame)
        {
            if (frame == null || frame.Name == this.array.Configuration.GetBoxName())
            {
                return;
            }
            Specification specification = this.loader.Gll.Set;
            int frameIndex = specification.FilterGroups.IndexOf(frame.Name);
            if (frameIndex < 0)
            {
                throw new ArgumentException("The frame " + frame.Name + " is not part of the library.");
            }
            this.array.Configuration.ApplyConnections(specification, frameIndex);
            this.Rebuild();
        }

        /// <summary>
        /// Brings the boxes in line with the configuration: one SoundSource per configured box,
        /// each with the box types and splay angles allowed after the box or frame above it.
        /// </summary>
        private void Rebuild()
        {
            bool wasUpdating = this.updating;
            this.updating = true;
            try
            {
                TrackSequence configuration = this.array.Configuration;
                LabelEntry frame = this.CurrentFrame();
                bool mirrored = frame.IsValid;
                IList<SoundSource> current = this.boxes.Sources;
                List<SoundSource> sources = new List<SoundSource>();
                for (int index = 0; index < configuration.Frames.Count; index++)
                {
                    JobConfig job = configuration.Frames[index];
                    IDictionary<string, IBand> boxTypes = this.AllowedBoxTypes(configuration, index);
                    List<Tuple<string, double>> splayAngles = this.AllowedSplayAngles(configuration, index);
                    SnapToSplayAngle(job, splayAngles);
                    SoundSource source;
                    if (index < current.Count)
                    {
                        source = current[index];
                        source.ApplyConfiguration(job, index, boxTypes, splayAngles, mirrored);
                    }
                    else
                    {
                        source = new SoundSource(this.loader.Gll, job, index, boxTypes, splayAngles, mirrored);
                        source.SetChanged += new ChangeHandler(this.OnBoxChanged);
                    }
                    sources.Add(source);
                }
                for (int index = sources.Count; index < current.Count; index++)
                {
                    current[index].SetChanged -= new ChangeHandler(this.OnBoxChanged);
                }
                bool frameChanged = this.boxes.Frame.SetSnapshot(frame);
                this.boxes.SetSources(sources);
                if (frameChanged)
                {
                    this.boxes.RaisePropertyChanged("Frame");
                }
                this.Place();
                this.boxes.RaisePropertyChanged("Orientation");
                this.RaisePropertyChanged("XglcConfig");
            }
            finally
            {
                this.updating = wasUpdating;
            }
        }

        /// <summary>
        /// A box changed by a command of its own: a new splay angle or box type moves the boxes
        /// below it, a new box type also changes what may follow it, and every such change is a
        /// change of the configuration.
        /// </summary>
        private void OnBoxChanged(Type type, IDescribable item, PropertyChangedEventArgs args)
        {
            if (this.updating)
            {
                return;
            }
            switch (args.PropertyName)
            {
                case "BoxTypeDefinition":
                case "SplayAngleRad":
                case "Gain":
                case "InputConfig":
                    break;
                default:
                    return;
            }
            this.updating = true;
            try
            {
                if (args.PropertyName == "BoxTypeDefinition")
                {
                    this.RefreshConstraints();
                    this.boxes.RaisePropertyChanged("Boxes");
                }
                if (args.PropertyName == "BoxTypeDefinition" || args.PropertyName == "SplayAngleRad")
                {
                    this.Place();
                    this.boxes.RaisePropertyChanged("Orientation");
                }
                this.RaisePropertyChanged("XglcConfig");
            }
            finally
            {
                this.updating = false;
            }
        }

        /// <summary>
        /// Walks down the array and gives each box the types and splay angles allowed after the
        /// box above it. A box whose type is no longer allowed takes the first allowed one, a
        /// splay angle that is no longer allowed snaps onto the nearest allowed one.
        /// </summary>
        private void RefreshConstraints()
        {
            TrackSequence configuration = this.array.Configuration;
            IList<SoundSource> sources = this.boxes.Sources;
            for (int index = 0; index < sources.Count; index++)
            {
                sources[index].BandMap = new Dictionary<string, IBand>(this.AllowedBoxTypes(configuration, index));
                sources[index].Series = this.AllowedSplayAngles(configuration, index);
            }
        }

        /// <summary>
        /// Chains the boxes from the frame's attachment point down (flown) or up (stacked): each
        /// box is turned by the sum of the splay angles so far and shifted by its box type's Start
        /// vector, the same chaining the library's SpeakerArray3 uses. The poses are then turned
        /// and moved into the room with the array's orientation and origin. Weight and centre of
        /// mass include the frame, whose weight is taken at the middle of its pin points.
        /// </summary>
        private void Place()
        {
            LabelEntry frame = this.boxes.Frame.Snapshot;
            bool mirrored = frame.IsValid;
            double angle = this.array.Configuration.Speed;
            PositionVector position = frame.Key;

            double totalWeight = frame.Weight;
            PositionVector moment = FrameCentre(frame) * frame.Weight;

            IList<SoundSource> sources = this.boxes.Sources;
            for (int index = 0; index < sources.Count; index++)
            {
                SoundSource source = sources[index];
                IBand boxType = source.Bands;
                angle += mirrored ? -source.Summary.Item2 : source.Summary.Item2;
                AngleVector tilt = new AngleVector(0.0, angle, 0.0);
                if (!mirrored)
                {
                    position = BoxCalculator.Einziel(-boxType.Start, position, tilt);
                }
                PositionVector placement = position;
                if (mirrored)
                {
                    position = BoxCalculator.Einziel(boxType.Start, position, tilt);
                }

                PositionVector centre = BoxCalculator.Einziel(boxType.Center, placement, tilt);
                totalWeight += boxType.Width;
                moment = moment + centre * boxType.Width;

                source.UpdatePose(BoxCalculator.Einziel(placement, this.origin, this.orientation), new AngleVector(this.orientation[0], this.orientation[1] + angle, this.orientation[2]));
            }

            PositionVector centreOfMass = totalWeight > 0.0 ? moment * (1.0 / totalWeight) : frame.Key;
            this.boxes.SetMass(totalWeight, centreOfMass, this.CheckLimits(frame, sources));
        }

        private static PositionVector FrameCentre(LabelEntry frame)
        {
            List<LoadPoint> pins = frame.Entries.ToList();
            if (pins.Count == 0)
            {
                return frame.Key;
            }
            PositionVector sum = new PositionVector(0.0, 0.0, 0.0);
            foreach (LoadPoint pin in pins)
            {
                sum = sum + pin.Position;
            }
            return sum * (1.0 / pins.Count);
        }

        /// <summary>
        /// The library's limits for the current frame, each with the value the layout has now:
        /// the largest and smallest number of boxes, and the largest number of boxes of one type.
        /// </summary>
        private List<Tuple<double, ISample>> CheckLimits(LabelEntry frame, IList<SoundSource> sources)
        {
            List<Tuple<double, ISample>> limits = new List<Tuple<double, ISample>>();
            double count = sources.Count;
            limits.Add(new Tuple<double, ISample>(count, new LimitSample("Number of boxes under " + frame.Label, true, frame.Left.Value, frame.Left.IsSet, count)));
            limits.Add(new Tuple<double, ISample>(count, new LimitSample("Number of boxes under " + frame.Label, false, frame.Right.Value, frame.Right.IsSet, count)));
            foreach (KeyValuePair<string, AngleLimit> limit in frame.Lookup)
            {
                double ofType = sources.Count(source => source.Bands.Name == limit.Key);
                limits.Add(new Tuple<double, ISample>(ofType, new LimitSample("Number of boxes " + limit.Key + " under " + frame.Label, true, limit.Value.Value, limit.Value.IsSet, ofType)));
            }
            return limits;
        }

        private LabelEntry CurrentFrame()
        {
            return this.loader.Configuration[this.array.Configuration.GetBoxName()];
        }

        /// <summary>
        /// Box types that the library connects below (or above) the box or frame before the given
        /// box.
        /// </summary>
        private IDictionary<string, IBand> AllowedBoxTypes(TrackSequence configuration, int index)
        {
            string previous;
            configuration.GetNeighbourNames(index, out previous, out _);
            string frameName = configuration.GetBoxName();
            Specification specification = this.loader.Gll.Set;
            Dictionary<string, IBand> allowed = new Dictionary<string, IBand>();
            foreach (KeyValuePair<string, IBand> boxType in this.loader.SoundSources)
            {
                if (specification.ChooseOrder(previous, boxType.Key, frameName) >= 0)
                {
                    allowed.Add(boxType.Key, boxType.Value);
                }
            }
            return allowed;
        }

        /// <summary>
        /// The splay angles of the connection between the box or frame before the given box and
        /// the box, named in degrees with a decimal comma ("0°", "-3,3°"). Without such a
        /// connection the box keeps its current angle as the only one.
        /// </summary>
        private List<Tuple<string, double>> AllowedSplayAngles(TrackSequence configuration, int index)
        {
            string previous;
            string current;
            configuration.GetNeighbourNames(index, out previous, out current);
            Specification specification = this.loader.Gll.Set;
            int connector = specification.ChooseOrder(previous, current, configuration.GetBoxName());
            List<Tuple<string, double>> angles = new List<Tuple<string, double>>();
            if (connector >= 0)
            {
                LookupTable table = specification.Connectors[connector];
                for (int entry = 0; entry < table.Table.Count; entry++)
                {
                    angles.Add(new Tuple<string, double>(SplayLabel(table.Table[entry].Angle), table.Table[entry].Angle));
                }
            }
            if (angles.Count == 0)
            {
                double angle = configuration.Frames[index].Frequency;
                angles.Add(new Tuple<string, double>(SplayLabel(angle), angle));
            }
            return angles;
        }

        private static string SplayLabel(double radians)
        {
            double degrees = Math.Round(radians * 180.0 / Math.PI, 1);
            if (degrees == 0.0)
            {
                degrees = 0.0;
            }
            return degrees.ToString("0.#", CultureInfo.GetCultureInfo("de-DE")) + "°";
        }

        private static void SnapToSplayAngle(JobConfig job, List<Tuple<string, double>> splayAngles)
        {
            if (splayAngles.Any(angle => angle.Item2 == job.Frequency))
            {
                return;
            }
            job.Frequency = splayAngles.OrderBy(angle => Math.Abs(angle.Item2 - job.Frequency)).First().Item2;
        }

        #endregion

        #region IDescribable

        public IEnumerable<Type> GetTypes()
        {
            return new List<Type>() { typeof(IStreamSource) };
        }

        public IEnumerable<IDescribable> GetChildren()
        {
            return new List<IDescribable>() { this.boxes };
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

        private void RaisePropertyChanged(string propertyName)
        {
            EventBroadcaster.OnChange(this.setChanged, typeof(IStreamSource), this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region LockableResource

        protected override void OnAcquired()
        {
            this.boxes.Open();
        }

        protected override void OnReleased()
        {
            this.boxes.Close();
        }

        protected override object CreateValue()
        {
            return new ArraySource();
        }

        protected override void InitializeValue(object value, IDictionary<CloneContext, object> context)
        {
            ArraySource clone = (ArraySource)value;
            clone.loader = this.loader;
            clone.array = this.array.Clone();
            clone.origin = this.origin.Clone();
            clone.orientation = this.orientation.Clone();
            clone.boxes = (BoxChain)this.boxes.Serialize(context);
            clone.boxes.Owner = clone;
            foreach (SoundSource source in clone.boxes.Sources)
            {
                source.SetChanged += new ChangeHandler(clone.OnBoxChanged);
            }
        }

        #endregion

        /// <summary>
        /// A command of the array model: applying it runs the change it was made for.
        /// </summary>
        internal class Change : IMergeable
        {
            private readonly Action action;

            internal Change(Action action)
            {
                this.action = action;
            }

            public void Apply()
            {
                this.action();
            }

            public IMergeable Merge(IMergeable other)
            {
                throw new NotSupportedException();
            }
        }
    }
}
