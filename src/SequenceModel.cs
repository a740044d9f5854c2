/*
 * Wraps a Box in a read-only view: the constructor copies its scalar and vector values, indexes
 * its sections both by position and by name, and builds one Input per layer keyed by layer name.
 * Points turns the curve's signed segment list into 3D line tuples on every read, appending
 * mirrored copies after the plain ones. IsActive depends on Order, which is the section count
 * unless the box's only layer is named "noinput".
 */
namespace BrivaTia
{
    using System;
    using System.Collections.Generic;

    public class SequenceModel : IBand
    {
        private readonly Skeleton curve;
        private readonly PositionVector center;
        private readonly double high;
        private readonly Dictionary<string, ILabelSet> tags;
        private readonly string name;
        private readonly string label;
        private readonly int order;
        private readonly PositionVector start;
        private readonly PositionVector end;
        private readonly List<Entry> items = new List<Entry>();
        private readonly Dictionary<string, Entry> properties = new Dictionary<string, Entry>();
        private readonly double low;
        private readonly double width;

        private Box box;

        /// <summary>
        /// Order starts as the section count, so a box with no sections is never active.
        /// </summary>
        internal SequenceModel(SpeakerItem speaker, Box box)
        {
            this.box = box;
            this.name = box.Name;
            this.label = box.Name3;
            this.start = box.Start;
            this.end = box.End;
            this.width = box.Offset;
            this.center = box.Center;
            this.high = box.Tolerance;
            this.low = box.Scale;
            this.curve = box.Options;
            this.order = box.Sections.Count;
            // Each Entry records its zero-based section position, and Dictionary.Add throws
            // ArgumentException if two sections share a name.
            for (int index = 0; index < box.Sections.Count; index++)
            {
                Entry entry = new Entry(index, box.Sections[index]);
                this.properties.Add(box.Sections[index].Name, entry);
                this.items.Add(entry);
            }
            this.tags = new Dictionary<string, ILabelSet>();
            // Layer names must be unique too, since Add throws on a duplicate key.
            for (int layer = 0; layer < box.Layers.Count; layer++)
            {
                this.tags.Add(box.Layers[layer].Name, new Input(speaker, box.Layers[layer], box));
            }
            // A sole layer named noinput forces Order to 0, making IsActive false however many
            // sections exist.
            if (box.Layers.Count == 1 && box.Layers[0].Name == "noinput")
            {
                this.order = 0;
            }
        }

        public string Name => name;

        public Skeleton Curve => curve;

        /// <summary>
        /// A new list is built on each read; its length is segments.Count plus the number of
        /// segments whose NeedsMirror is set.
        /// </summary>
        public IEnumerable<Tuple<double, double, double, double, double, double>> Points
        {
            get
            {
                List<Tuple<double, double, double, double, double, double>> lines = new List<Tuple<double, double, double, double, double, double>>();
                BranchList segments = this.curve.Segments;
                for (int index = 0; index < segments.Count; index++)
                {
                    // Segment ends are signed one-based joint references: Abs minus one gives the
                    // Joints index, and the sign only decides the sign of y.
                    Node first = this.curve.Joints[System.Math.Abs(segments[index][0]) - 1];
                    Node second = this.curve.Joints[System.Math.Abs(segments[index][1]) - 1];
                    // Example: reference -3 to a joint at (2, 5, 7) reads Joints[2] and yields x =
                    // -5, y = -2, z = 7; reference +3 would give y = 2.
                    double x1 = -first.Position[1];
                    double y1 = (segments[System.Math.Abs(index)][0] > 0 ? 1 : -1) * first.Position[0];
                    double z1 = first.Position[2];
                    double x2 = -second.Position[1];
                    double y2 = (segments[System.Math.Abs(index)][1] > 0 ? 1 : -1) * second.Position[0];
                    double z2 = second.Position[2];
                    lines.Add(new Tuple<double, double, double, double, double, double>(x1, y1, z1, x2, y2, z2));
                }
                // A second pass appends a mirrored copy, after all plain segments, for each
                // segment whose e flag is set, so the first segments.Count lines always match
                // segments one to one.
                for (int mirrored = 0; mirrored < segments.Count; mirrored++)
                {
                    if (segments[mirrored].NeedsMirror)
                    {
                        Node first = this.curve.Joints[System.Math.Abs(segments[mirrored][0]) - 1];
                        Node second = this.curve.Joints[System.Math.Abs(segments[mirrored][1]) - 1];
                        double x1 = -first.Position[1];
                        // Only y changes in the mirrored copy, so the same -3 joint gives y = 2
                        // here, while x and z match its plain line.
                        double y1 = (segments[System.Math.Abs(mirrored)][0] > 0 ? -1 : 1) * first.Position[0];
                        double z1 = first.Position[2];
                        double x2 = -second.Position[1];
                        double y2 = (segments[System.Math.Abs(mirrored)][1] > 0 ? -1 : 1) * second.Position[0];
                        double z2 = second.Position[2];
                        lines.Add(new Tuple<double, double, double, double, double, double>(x1, y1, z1, x2, y2, z2));
                    }
                }
                return lines;
            }
        }
        public PositionVector Center => this.center;

        public double Low => this.low;

        public double High => this.high;

        public string Label => this.label;

        public PositionVector Start => this.start;

        public PositionVector End => this.end;

        /// <summary>
        /// Follows Order, so the noinput rule in the constructor also switches this off.
        /// </summary>
        public bool IsActive => this.order > 0;

        public double Width => this.width;

        public int Order => this.order;

        /// <summary>
        /// Properties and Items share the same Entry instances, one looked up by section name, the
        /// other in section order.
        /// </summary>
        public IDictionary<string, Entry> Properties => this.properties;

        public IEnumerable<Entry> Items => this.items;

        public IDictionary<string, ILabelSet> Tags => this.tags;
    }
}
