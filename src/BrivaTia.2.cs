/*
 * Defines two classes. Notifier is a small event source: each Trigger call raises Received with a
 * fixed message. TrackSequence holds an ordered list of JobConfig frames plus a box name, a parent
 * preset name, an optional Curve and a kind. Its frames can be built from a preset (SetBox), from
 * a curve (SetChild), from a SpeakerItem's connector tables (Initialize) or from one box type
 * (ResetFrame). ApplyConnections later re-checks each adjacent pair of frames against the
 * Specification's connectors. Process and Write read and write the sequence as a versioned record
 * whose every exit seeks to the record's end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BrivaTia
{
    /// <summary>
    /// Event source whose Trigger goes through the overridable RaiseReceived, so subclasses can
    /// change how Received is raised.
    /// </summary>
    internal class Notifier
    {
        public void Trigger()
        {
            this.RaiseReceived();
        }

        /// <summary>
        /// Invokes Received directly with a new MessageEventArgs carrying "Hello".
        /// </summary>
        protected virtual void RaiseReceived()
        {
            this.Received(this, new Notifier.MessageEventArgs("Hello"));
        }

        /// <summary>
        /// Builds a notifier and a ProgressLogger bound to it, then triggers three times so three
        /// Received events fire.
        /// </summary>
        public static void RunDemo()
        {
            Notifier notifier = new Notifier();
            ProgressLogger logger = new ProgressLogger("R1", notifier);
            notifier.Trigger();
            notifier.Trigger();
            notifier.Trigger();
        }

        /// <summary>
        /// Raised once per Trigger call, with the Notifier as sender.
        /// </summary>
        public event Notifier.MessageHandler Received;

        /// <summary>
        /// Event payload whose Message can be replaced by handlers after construction.
        /// </summary>
        public class MessageEventArgs : EventArgs
        {
            private string message;

            public MessageEventArgs(string message)
            {
                this.message = message;
            }

            public string Message
            {
                get
                {
                    return this.message;
                }
                set
                {
                    this.message = value;
                }
            }
        }

        /// <summary>
        /// Handler signature for Received, taking the sender and the message payload.
        /// </summary>
        public delegate void MessageHandler(object sender, Notifier.MessageEventArgs e);
    }

    /// <summary>
    /// Ordered frames for one speaker item, with the box or preset they belong to; kind starts as
    /// Loudspeaker until a Set, Initialize or Reset method picks another.
    /// </summary>
    public class TrackSequence : ISampleProcessor, ISampleWriter, IBoxed, IEditable
    {
        public TrackSequence()
        {
        }

        /// <summary>
        /// Copies all state into target. frames goes through LoDescriptor.Copy and child through
        /// Curve.Clone, so target does not share those objects; child is copied only when this one
        /// has a child.
        /// </summary>
        public void CopyTo(TrackSequence target)
        {
            target.frames = frames.Copy();
            target.kind = kind;
            target.boxName = boxName;
            target.parentName = parentName;
            if (this.child != null)
            {
                target.child = this.child.Clone();
            }
            target.Speed = this.speed;
        }

        /// <summary>
        /// A new sequence filled by CopyTo; IBoxed.GetValue hands out this copy instead of the
        /// instance itself.
        /// </summary>
        public TrackSequence Duplicate()
        {
            TrackSequence copy = new TrackSequence();
            this.CopyTo(copy);
            return copy;
        }

        public LoDescriptor Frames
        {
            get
            {
                return this.frames;
            }
        }

        public double Speed
        {
            get
            {
                return this.speed;
            }
            set
            {
                this.speed = value;
            }
        }

        public string GetBoxName()
        {
            return this.boxName;
        }

        /// <summary>
        /// True only for a sequence built from its own curve: no parent preset name and a child
        /// present.
        /// </summary>
        public bool HasChild
        {
            get
            {
                return this.parentName == "" && this.child != null;
            }
        }

        public string GetParentName()
        {
            return this.parentName;
        }

        public Curve GetChild()
        {
            return this.child;
        }

        /// <summary>
        /// Uses the own curve when HasChild holds; otherwise looks up the preset whose name matches
        /// parentName and returns its Details.
        /// </summary>
        public Curve ResolveChild(Specification specification)
        {
            return this.HasChild ? this.child : specification.Presets[specification.Presets.IndexOf(this.parentName)].Details;
        }

        /// <summary>
        /// For index 0 there is no earlier frame, so the box name stands in as the previous name;
        /// ChooseOrder then checks box-to-first-frame as it checks frame-to-frame.
        /// </summary>
        public void GetNeighbourNames(int index, out string previousName, out string currentName)
        {
            if (index != 0)
            {
                previousName = this.Frames[index - 1].GetName();
            }
            else
            {
                previousName = this.GetBoxName();
            }
            currentName = this.Frames[index].GetName();
        }

        /// <summary>
        /// Resizes the frame list to count. Shrinking drops frames from the end, and an equal count
        /// changes nothing. Growing clones a frame that ChooseOrder lets connect to itself. The
        /// tail after that frame is moved to the end so the repeated frames sit together. If no
        /// frame can repeat, the list is left as it is.
        /// </summary>
        public void TrimFrames(Specification specification, int count)
        {
            int av = this.Frames.Count;
            if (count > av)
            {
                string tableName = this.Frames[av - 1].GetName();
                // The last frame can follow itself, so clones of it are appended: av = 3, count =
                // 5 adds two copies of frame 2.
                if (specification.ChooseOrder(tableName, tableName, this.GetBoxName()) >= 0)
                {
                    for (int i = 0; i < count - av; i++)
                    {
                        JobConfig lr2 = this.Frames[av - 1].Clone();
                        this.Frames.Add(lr2);
                    }
                    return;
                }

                // Searches backwards from the second-to-last frame for the nearest frame that can
                // follow itself.
                int foundPasteIndex = -1;

                for (int i = av - 2; i >= 0; i--)
                {
                    string s = this.Frames[i].GetName();
                    if (specification.ChooseOrder(s, s, this.GetBoxName()) >= 0)
                    {
                        foundPasteIndex = i;
                        break;
                    }
                }

                // Example: frames A,B,C with only A able to repeat, count 5. B and C are cut out,
                // two A clones are added, and B,C go back on: A,A,A,B,C.
                if (foundPasteIndex >= 0)
                {
                    LoDescriptor qx = new LoDescriptor();
                    // Collects the tail from the end backwards, so qx holds it in reverse order
                    // (C,B).
                    for (int i = av - 1; i > foundPasteIndex; i--)
                    {
                        qx.Add(this.Frames[i].Clone());
                        this.Frames.RemoveAt(i);
                    }

                    for (int j = 0; j < count - av; j++)
                    {
                        JobConfig lr2 = this.Frames[foundPasteIndex].Clone();
                        this.Frames.Add(lr2);
                    }

                    // Reads qx from its last element first, which restores the tail's original
                    // order.
                    for (int j = 0; j < qx.Count; j++)
                    {
                        JobConfig item2 = qx[qx.Count - 1 - j].Clone();
                        this.Frames.Add(item2);
                    }
                    qx.Clear();
                }
                return;
            }

            // Removing from the end backwards keeps each lower index valid while RemoveAt shifts
            // nothing still to be visited.
            if (count < av)
            {
                for (int k = av - 1; k >= count; k--)
                {
                    this.Frames.RemoveAt(k);
                }
            }
        }

        /// <summary>
        /// Moves the sequence onto a filter group and repairs its frames. First the sequence is
        /// trimmed to the group's maximum cabinet count, 100 if there is none. Then each frame is
        /// checked in turn against its predecessor. A frame that connects gets its Frequency
        /// snapped to the nearest connector table angle. One that does not is swapped for the first
        /// box type that does. If none fits, the list is cut before that frame.
        /// </summary>
        public void ApplyConnections(Specification specification, int filterGroupIndex)
        {
            string d = specification.FilterGroups[filterGroupIndex].Name;
            this.boxName = d;
            int key = specification.Limits.IndexOfEntry(this.GetBoxName(), FrameLimits.EntryKind.MaximumCabinets);
            const int limit = 100;
            // The limit entry's Value is truncated to int, so 12.7 allows 12 frames.
            int num = (key >= 0) ? ((int)specification.Limits[key].Value) : limit;
            if (this.Frames.Count > num)
            {
                this.TrimFrames(specification, num);
            }
            // Runs over the current Count, which TrimFrames above may already have reduced.
            for (int j = 0; j < this.Frames.Count; j++)
            {
                string text;
                string text2;
                this.GetNeighbourNames(j, out text, out text2);
                int num2 = specification.ChooseOrder(text, text2, this.GetBoxName());
                double a;
                if (num2 >= 0)
                {
                    // Snaps the frame's value to the closest entry of this connector's table, so
                    // only angles the table lists survive.
                    int key2 = specification.Connectors[num2].FindClosestIndex(this.Frames[j].Frequency);
                    a = specification.Connectors[num2].Table[key2].Angle;
                    this.Frames[j].Frequency = a;
                }
                else
                {
                    // No direct connector: tries box types in list order and takes the first that
                    // ChooseOrder accepts after the previous frame.
                    num2 = -1;
                    int k;
                    for (k = 0; k < specification.BoxTypes.Count; k++)
                    {
                        num2 = specification.ChooseOrder(text, specification.BoxTypes[k].Name, this.GetBoxName());
                        if (num2 >= 0)
                        {
                            break;
                        }
                    }
                    if (num2 >= 0)
                    {
                        // Reinitialize rebuilds the frame for the new box type with its section
                        // count, and LoadConnector refreshes its connector data before the angle
                        // is snapped.
                        this.Frames[j].Reinitialize(specification.BoxTypes[k].Name, specification.BoxTypes[k].Sections.Count);
                        specification.LoadConnector(this.Frames[j]);
                        int key3 = specification.Connectors[num2].FindClosestIndex(this.Frames[j].Frequency);
                        a = specification.Connectors[num2].Table[key3].Angle;
                        this.Frames[j].Frequency = a;
                    }
                    else
                    {
                        // At the first frame nothing is kept and the loop just stops; at a later
                        // frame j, the list is trimmed to the j frames that did connect.
                        if (j <= 0)
                        {
                            break;
                        }
                        this.TrimFrames(specification, j);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds frames with one JobConfig per curve item, each with its box type's section
        /// count and a starting value of 0.0. A name that BoxTypes.Find does not match is not
        /// handled here.
        /// </summary>
        private void BuildFrames(Curve curve, Specification specification)
        {
            this.frames.Clear();
            for (int k = 0; k < curve.Items.Count; k++)
            {
                string name = curve.Items[k].BoxName;
                Box box = specification.BoxTypes.Find(name);
                this.frames.Add(new JobConfig(name, box.Sections.Count, 0.0));
                // Indexing by k is valid because frames was cleared above and gets exactly one
                // entry per iteration.
                specification.LoadConnector(this.frames[k]);
            }
        }

        /// <summary>
        /// Makes the sequence a cluster that refers to preset presetIndex by name, dropping any own
        /// curve and box name.
        /// </summary>
        public void SetBox(int presetIndex, Specification specification)
        {
            SourceEntry entry = specification.Presets[presetIndex];
            this.parentName = entry.Name;
            this.child = null;
            this.boxName = "";
            this.kind = SpeakerItem.SpeakerKind.Cluster;
            this.BuildFrames(entry.Details, specification);
        }

        /// <summary>
        /// Makes the sequence a cluster that owns curve; an empty parentName is what makes HasChild
        /// true.
        /// </summary>
        public void SetChild(Curve curve, Specification specification)
        {
            this.parentName = "";
            this.child = curve;
            this.boxName = "";
            this.kind = SpeakerItem.SpeakerKind.Cluster;
            this.BuildFrames(curve, specification);
        }

        /// <summary>
        /// Builds a default line array from the SpeakerItem's set. It first finds the first filter
        /// group with any box type connected to it, then prefers a box type that can also follow
        /// itself. The first frame gets the angle closest to 0. Further frames are added only when
        /// a self-connector was found. Throws when no box type connects to any filter group.
        /// </summary>
        public void Initialize(SpeakerItem speakerItem)
        {
            int num = -1;
            int num6 = -1;
            int num7 = -1;

            this.parentName = "";
            this.child = null;
            this.kind = SpeakerItem.SpeakerKind.LineArray;
            this.speed = 0.0;
            this.boxName = "";
            bool flag2 = false;
            int num3 = -1;
            int num2;

            // The argument order for FindIndex depends on Enabled: enabled groups are looked up as
            // group-to-box, disabled ones as box-to-group.
            for (num2 = 0; num2 < speakerItem.Set.FilterGroups.Count; num2++)
            {
                flag2 = speakerItem.Set.FilterGroups[num2].Enabled;
                this.boxName = speakerItem.Set.FilterGroups[num2].Name;
                for (int num4 = 0; num4 < speakerItem.Set.BoxTypes.Count; num4++)
                {
                    Box box = speakerItem.Set.BoxTypes[num4];
                    if (flag2)
                    {
                        num = speakerItem.Set.Connectors.FindIndex(this.boxName, box.Name, this.boxName);
                    }
                    else
                    {
                        num = speakerItem.Set.Connectors.FindIndex(box.Name, this.boxName, this.boxName);
                    }
                    if (num >= 0)
                    {
                        num3 = num4;
                        break;
                    }
                }
                // Stops the outer loop too, so num2 still indexes the matching filter group
                // afterwards.
                if (num >= 0)
                {
                    break;
                }
            }
            if (num < 0)
            {
                throw new Exception("None of the available Frames connects to a Box!");
            }
            flag2 = speakerItem.Set.FilterGroups[num2].Enabled;
            this.boxName = speakerItem.Set.FilterGroups[num2].Name;
            Box item = speakerItem.Set.BoxTypes[0];
            // Needs both a box-to-itself connector (num6) and a group connector (num7) for the
            // same box type to stack several frames of it.
            for (int num5 = 0; num5 < speakerItem.Set.BoxTypes.Count; num5++)
            {
                Box box2 = speakerItem.Set.BoxTypes[num5];
                if (flag2)
                {
                    num6 = speakerItem.Set.Connectors.FindIndex(box2.Name, box2.Name, this.boxName);
                    num7 = speakerItem.Set.Connectors.FindIndex(this.boxName, box2.Name, this.boxName);
                }
                else
                {
                    num6 = speakerItem.Set.Connectors.FindIndex(box2.Name, box2.Name, this.boxName);
                    num7 = speakerItem.Set.Connectors.FindIndex(box2.Name, this.boxName, this.boxName);
                }
                if (num6 >= 0 && num7 >= 0)
                {
                    num3 = num5;
                    break;
                }
            }
            item = speakerItem.Set.BoxTypes[num3];
            this.frames.Clear();
            // Without a group connector, falls back to the one from the first search and disables
            // stacking, so only one frame is built.
            if (num7 < 0)
            {
                num7 = num;
                num6 = -1;
            }
            int key = speakerItem.Set.Connectors[num7].FindClosestIndex(0.0);
            double a = speakerItem.Set.Connectors[num7].Table[key].Angle;
            this.frames.Add(new JobConfig(item.Name, item.Sections.Count, a));
            if (num6 >= 0)
            {
                // Target frame count: 8 for an enabled group and 4 otherwise, capped by the
                // maximum-cabinet and box-specific limits, then raised to any minimum. Example:
                // enabled, maximum 6, minimum 2 gives 6.
                int num8 = 1;
                if (flag2)
                {
                    num8 = 8;
                }
                else
                {
                    num8 = 4;
                }
                int key2 = speakerItem.Set.Limits.IndexOfEntry(this.boxName, FrameLimits.EntryKind.MaximumCabinets);
                if (key2 >= 0)
                {
                    int num9 = (int)speakerItem.Set.Limits[key2].Value;
                    num8 = ((num9 < num8) ? num9 : num8);
                }
                int key3 = speakerItem.Set.Limits.IndexOfMatch(this.boxName, item.Name, FrameLimits.EntryKind.b);
                if (key3 >= 0)
                {
                    int num10 = (int)speakerItem.Set.Limits[key3].Value;
                    num8 = ((num10 < num8) ? num10 : num8);
                }
                int key4 = speakerItem.Set.Limits.IndexOfEntry(this.boxName, FrameLimits.EntryKind.MinimumCabinets);
                if (key4 >= 0)
                {
                    int num11 = (int)speakerItem.Set.Limits[key4].Value;
                    num8 = ((num11 > num8) ? num11 : num8);
                }
                // Adds num8 - 1 frames after the first. The constant is pi/180, so step num12 = 3
                // looks up the table entry closest to 6·pi/180 ≈ 0.1047.
                for (int num12 = 0; num12 < num8 - 1; num12++)
                {
                    int key5 = speakerItem.Set.Connectors[num6].FindClosestIndex((double)(2.0 * num12 * 0.017453292519943295));
                    double a2 = speakerItem.Set.Connectors[num6].Table[key5].Angle;
                    this.frames.Add(new JobConfig(item.Name, item.Sections.Count, a2));
                }
            }
            // Loads connector data into every frame only after all of them exist.
            for (int num13 = 0; num13 < this.frames.Count; num13++)
            {
                speakerItem.Set.LoadConnector(this.frames[num13]);
            }
        }

        /// <summary>
        /// Replaces the sequence with a single frame of box type index as a plain loudspeaker, at
        /// value 0.0.
        /// </summary>
        public void ResetFrame(int index, SpeakerItem speakerItem)
        {
            this.parentName = "";
            this.child = null;
            this.boxName = "";
            this.kind = SpeakerItem.SpeakerKind.Loudspeaker;
            Box box = speakerItem.Set.BoxTypes[index];
            this.frames.Clear();
            this.frames.Add(new JobConfig(box.Name, box.Sections.Count, 0.0));
            speakerItem.Set.LoadConnector(this.frames[0]);
        }

        /// <summary>
        /// Reads one record and returns 0, or -1 on failure. num plus num2 marks the record's end,
        /// and every exit after the length check seeks there. Trailing or unknown data is therefore
        /// skipped. A negative version yields success with none of the body read.
        /// </summary>
        public int Process(IIntegerReader reader)
        {
            long num = reader.ReadInt64();
            int num2 = (int)reader.ReadInt32();
            // A non-positive length is rejected before anything else is read, and no seek is done.
            if (num2 <= 0)
            {
                return -1;
            }
            short reserved = reader.ReadInt16();
            if (reserved != 0)
            {
                reader.SeekInt64(num + (long)num2);
                return -1;
            }
            short version = reader.ReadInt16();
            if (version >= 0)
            {
                speed = reader.ReadDouble();
                // This Int32 is read and ignored; Write puts a 0 in the same place.
                reader.ReadInt32();
                boxName = reader.ReadString();
                parentName = reader.ReadString();
                if (frames.Process(reader) != 0)
                {
                    reader.SeekInt64(num + (long)num2);
                    return -1;
                }
                // Version 0 records stop after the frames, so kind and child keep their previous
                // values.
                if (version >= 1)
                {
                    switch ((int)reader.ReadInt32())
                    {
                        case 0:
                            kind = SpeakerItem.SpeakerKind.LineArray;
                            break;
                        case 1:
                            kind = SpeakerItem.SpeakerKind.Cluster;
                            break;
                        case 2:
                            kind = SpeakerItem.SpeakerKind.Loudspeaker;
                            break;
                        default:
                            reader.SeekInt64(num + (long)num2);
                            return -1;
                    }
                    // Only a cluster without a parent preset carries an inline curve, the same
                    // case that makes HasChild true.
                    if (parentName == "" && kind == SpeakerItem.SpeakerKind.Cluster)
                    {
                        child = new Curve();
                        if (child.Process(reader) != 0)
                        {
                            reader.SeekInt64(num + (long)num2);
                            return -1;
                        }
                    }
                }
            }
            reader.SeekInt64(num + (long)num2);
            return 0;
        }

        /// <summary>
        /// scope.Begin and scope.End bracket the body. Between them the fields go in the order
        /// Process reads them after its leading Int64 and Int32, with reserved 0 and version 1. The
        /// kind maps to the same codes 0, 1 and 2 that Process accepts.
        /// </summary>
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            short num = 0;
            writer.WriteInt16(num);
            short version = 1;
            writer.WriteInt16(version);
            writer.WriteDouble(this.speed);
            int num2 = 0;
            writer.WriteInt32(num2);
            writer.WriteString(this.boxName);
            writer.WriteString(this.parentName);
            this.frames.Write(writer);
            int num3 = 0;
            switch (this.kind)
            {
                case SpeakerItem.SpeakerKind.LineArray:
                    num3 = 0;
                    break;
                case SpeakerItem.SpeakerKind.Cluster:
                    num3 = 1;
                    break;
                case SpeakerItem.SpeakerKind.Loudspeaker:
                    num3 = 2;
                    break;
            }
            writer.WriteInt32(num3);
            // The curve is written only when HasChild holds, matching the condition under which
            // Process reads one.
            if (this.kind == SpeakerItem.SpeakerKind.Cluster)
            {
                if (this.HasChild)
                {
                    this.child.Write(writer);
                }
            }
            scope.End();
        }

        /// <summary>
        /// Boxing hands out an independent copy, so edits to the result leave this sequence
        /// untouched.
        /// </summary>
        object IBoxed.GetValue()
        {
            return this.Duplicate();
        }

        private double speed;

        private LoDescriptor frames = new LoDescriptor();

        /// <summary>
        /// Default kind, kept until SetBox, SetChild, Initialize or ResetFrame assigns another.
        /// </summary>
        private SpeakerItem.SpeakerKind kind = SpeakerItem.SpeakerKind.Loudspeaker;

        private string boxName = "";

        /// <summary>
        /// Empty means no parent preset; HasChild and Process both test for the empty string.
        /// </summary>
        private string parentName = "";

        private Curve child;
    }
}
