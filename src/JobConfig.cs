/*
 * Holds a named set of per-entry parameter records and caches a waveform and stage per entry for
 * the last evaluated conditions. The per-entry data lives in parallel arrays allocated by Init and
 * indexed from 0 to count - 1. Evaluate fills the cache on demand, keyed on one shared Spectrum,
 * and Predict and EvaluateWithOutput read from it. Process reads a binary record in the layout
 * Write produces, ending at the record boundary on every path past its size check.
 */
using System;

namespace BrivaTia
{
    public class JobConfig : ISampleProcessor, ISampleWriter, IBoxed, IEditable
    {
        private double frequency;
        private double offset;
        /// <summary>
        /// Number of valid entries; the arrays may be longer, since ClearAllLoudspeaker resets only
        /// this count.
        /// </summary>
        private int count;
        private string[] names;
        private ParameterSet[] primaryParams;
        private ParameterSet[] secondaryParams;
        private string[] tags;
        private bool[] flags;
        private ParameterSet[] tertiaryParams;
        /// <summary>
        /// Copy of the conditions the cached waveforms were built for; null means nothing is
        /// cached.
        /// </summary>
        private Spectrum lastConditions;
        /// <summary>
        /// waveforms and stages form a cache filled by Evaluate and cleared by ClearEnvironment;
        /// neither Write nor Clone carries them.
        /// </summary>
        private Waveform[] waveforms;
        private ReverseStage[] stages;
        private string name = "";
        private string label = "";

        public JobConfig()
        {
        }

        /// <summary>
        /// Creates int1 entries with empty tags and fresh parameter sets; names stay null and flags
        /// false until set.
        /// </summary>
        public JobConfig(string str2, int int1, double d4)
        {
            this.name = "";
            this.label = "";
            this.frequency = d4;
            Init(str2, "", int1);
        }

        /// <summary>
        /// Each parameter set is copied through its own Clone, so the copy can be edited
        /// independently. Strings are shared, which is harmless as they are immutable. The cache is
        /// reset rather than copied, so the clone evaluates afresh.
        /// </summary>
        public JobConfig Clone()
        {
            JobConfig odun = new JobConfig(name, count, frequency);
            odun.Offset = offset;
            odun.Label = label;
            for (int i = 0; i < this.count; i++)
            {
                odun.SetNameAt(i, this.names[i]);
                odun.SetPrimary(i, this.primaryParams[i].Clone());
                odun.SetSecondary(i, this.secondaryParams[i].Clone());
                odun.SetFlag(i, this.flags[i]);
                odun.SetTertiary(i, this.tertiaryParams[i].Clone());
                odun.SetTag(i, this.tags[i]);
            }
            odun.ClearEnvironment();
            return odun;
        }

        private void ClearAllLoudspeaker() { count = 0; }

        /// <summary>
        /// Arrays are reallocated only for a positive count; otherwise the previous arrays remain
        /// and count alone says how many entries are valid.
        /// </summary>
        private void Init(String newName, string newLabel, int numLoudspk)
        {
            name = newName;
            count = numLoudspk;
            if (count > 0)
            {
                names = new String[numLoudspk];
                primaryParams = new ParameterSet[numLoudspk];
                secondaryParams = new ParameterSet[numLoudspk];
                flags = new bool[numLoudspk];
                tertiaryParams = new ParameterSet[numLoudspk];
                tags = new String[numLoudspk];
                waveforms = new Waveform[numLoudspk];
                stages = new ReverseStage[numLoudspk];
                for (int i = 0; i < count; i++)
                {
                    primaryParams[i] = new ParameterSet();
                    secondaryParams[i] = new ParameterSet();
                    tertiaryParams[i] = new ParameterSet();
                    tags[i] = "";
                }
            }
            label = newLabel;
        }

        public void Reinitialize(string newName, int numLoudspk)
        {
            ClearAllLoudspeaker();
            Init(newName, "", numLoudspk);
        }

        // gesamter Name
        public string GetName()
        {
            return name;
        }

        // Anzahl der Elemente im Array
        public int GetCount()
        {
            return count;
        }

        /// <summary>
        /// These index accessors rely on the array bounds check; an index outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string GetNameAt(int index)
        {
            return names[index];
        }

        public void SetNameAt(int index, string strNew)
        {
            names[index] = strNew;
        }

        public ParameterSet GetPrimary(int index)
        {
            return primaryParams[index];
        }

        public void SetPrimary(int index, ParameterSet value)
        {
            primaryParams[index] = value;
        }

        public ParameterSet GetSecondary(int index)
        {
            return secondaryParams[index];
        }

        public void SetSecondary(int index, ParameterSet value)
        {
            secondaryParams[index] = value;
        }

        public bool GetFlag(int index)
        {
            return flags[index];
        }

        public void SetFlag(int index, bool value)
        {
            flags[index] = value;
        }

        public ParameterSet GetTertiary(int index)
        {
            return tertiaryParams[index];
        }

        public void SetTertiary(int index, ParameterSet value)
        {
            tertiaryParams[index] = value;
        }

        /// <summary>
        /// The entry's name, primary and secondary sets and any cached waveform are kept.
        /// </summary>
        public void ClearEntry(int index)
        {
            flags[index] = false;
            tags[index] = "";
            tertiaryParams[index] = new ParameterSet();
        }

        public string GetTag(int index)
        {
            return tags[index];
        }

        public void SetTag(int index, string value)
        {
            tags[index] = value;
        }

        public double Frequency
        {
            get
            {
                return frequency;
            }
            set
            {
                frequency = value;
            }
        }

        public double Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        // Suffix zum Namen
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        /// <summary>
        /// Call after changing parameter sets or the offset, since Evaluate recomputes only when
        /// conditions change or an entry has no waveform.
        /// </summary>
        public void ClearEnvironment()
        {
            lastConditions = null;
            for (int i = 0; i < count; i++)
            {
                waveforms[i] = null;
            }
        }

        /// <summary>
        /// Recomputes the waveform for one index only when nothing is cached or the conditions
        /// differ from the last ones. The conditions are shared by all indices, so a change clears
        /// the waveforms of every index.
        /// </summary>
        public void Evaluate(int index, Spectrum conditions)
        {
            bool recompute = false;
            if (lastConditions == null || waveforms[index] == null)
            {
                recompute = true;
            }
            else if (!lastConditions.IsSameAs(conditions))
            {
                ClearEnvironment();
                recompute = true;
            }
            if (!recompute)
            {
                return;
            }
            // The secondary set's waveform is attached to the primary one and the offset applied
            // before the waveform drives a new stage.
            Waveform wave = primaryParams[index].CreateWaveform(conditions);
            wave.AttachSecond(secondaryParams[index].CreateWaveform(conditions));
            wave.SetValue(offset);
            // Conditions are cloned for the stage and for lastConditions, so later changes by the
            // caller to the passed Spectrum do not alter what the cache is compared against.
            ReverseStage stage = new ReverseStage(conditions.Clone());
            wave.ApplyTo(stage);
            stages[index] = stage;
            waveforms[index] = wave;
            lastConditions = conditions.Clone();
        }

        /// <summary>
        /// Returns the cached instance itself, shared with later calls for the same index and
        /// conditions.
        /// </summary>
        public Waveform Predict(int index, Spectrum conditions)
        {
            Evaluate(index, conditions);
            return waveforms[index];
        }

        public void EvaluateWithOutput(int index, Spectrum conditions, out Stage output)
        {
            Evaluate(index, conditions);
            output = stages[index];
        }

        /// <summary>
        /// Record layout: Int64 start, Int32 size, then Int16 kind and Int16 version. It returns 0
        /// on success or skipped content and -1 on rejection. A size of zero or less returns at
        /// once without seeking.
        /// </summary>
        public int Process(IIntegerReader binInputstreamReader)
        {
            long start = binInputstreamReader.ReadInt64();
            int size = binInputstreamReader.ReadInt32();
            if (size <= 0)
            {
                return -1;
            }
            short kind = binInputstreamReader.ReadInt16();
            // Records of another kind are skipped, not parsed.
            if (kind != 0)
            {
                binInputstreamReader.SeekInt64(start + size);
                return -1;
            }
            short version = binInputstreamReader.ReadInt16();
            // A negative version skips the body and still returns 0.
            if (version >= 0)
            {
                // count is cleared before reading, so a rejected speaker count leaves zero valid
                // entries.
                ClearAllLoudspeaker();
                string newName = binInputstreamReader.ReadString();
                frequency = binInputstreamReader.ReadDouble();
                offset = binInputstreamReader.ReadDouble();
                label = binInputstreamReader.ReadString();
                int szSpk = binInputstreamReader.ReadInt32();   // reads number of speakers
                // Each entry needs more than one byte, so a count above the record size cannot be
                // valid.
                if (szSpk > size)
                {
                    binInputstreamReader.SeekInt64(start + size);
                    return -1;
                }
                Init(newName, label, szSpk);
                // A failing parameter set returns -1 with count already set and the earlier
                // entries filled.
                for (int i = 0; i < count; i++)
                {
                    names[i] = binInputstreamReader.ReadString();
                    if (primaryParams[i].Process(binInputstreamReader) != 0)
                    {
                        binInputstreamReader.SeekInt64(start + size);
                        return -1;
                    }
                    if (secondaryParams[i].Process(binInputstreamReader) != 0)
                    {
                        binInputstreamReader.SeekInt64(start + size);
                        return -1;
                    }
                }
                // Version 0 records end after the primary and secondary sets; from version 1 a
                // second block holds flag, tag and tertiary set per entry. Only bit 0 of the flag
                // word counts.
                if (version >= 1)
                {
                    for (int i = 0; i < count; i++)
                    {
                        flags[i] = (binInputstreamReader.ReadInt16() & 1) != 0;
                        tags[i] = binInputstreamReader.ReadString();
                        if (tertiaryParams[i].Process(binInputstreamReader) != 0)
                        {
                            binInputstreamReader.SeekInt64(start + size);
                            return -1;
                        }
                    }
                }
            }
            binInputstreamReader.SeekInt64(start + size);
            return 0;
        }

        /// <summary>
        /// Writes kind 0 and version 2, so Process reads both blocks back; null names are written
        /// as empty strings.
        /// </summary>
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            writer.WriteInt16((short)0);
            writer.WriteInt16((short)2);
            writer.WriteString(name);
            writer.WriteDouble(frequency);
            writer.WriteDouble(offset);
            writer.WriteString(label);
            writer.WriteInt32(count);
            for (int i = 0; i < count; i++)
            {
                if (names[i] != null)
                {
                    writer.WriteString(names[i]);
                }
                else
                {
                    writer.WriteString("");
                }
                ParameterSet empty = new ParameterSet();
                empty.Write(writer);
                secondaryParams[i].Write(writer);
            }
            for (int i = 0; i < count; i++)
            {
                writer.WriteInt16(flags[i] ? (short)1 : (short)0);
                writer.WriteString(tags[i]);
                tertiaryParams[i].Write(writer);
            }
            scope.End();
        }

        /// <summary>
        /// Returns a copy, so the boxed value does not share this instance's arrays.
        /// </summary>
        object IBoxed.GetValue()
        {
            return Clone();
        }

        /// <summary>
        /// Builds a one-entry config with offset -5, clears the cache and predicts at a Spectrum;
        /// Project evaluates the waveform at log10(100) = 2.
        /// </summary>
        internal static void SelfTest()
        {
            JobConfig config = new JobConfig("Test", 1, 0.0);
            config.Offset = -5.0;
            config.ClearEnvironment();
            Spectrum conditions = new Spectrum(100.0, 3, 21);
            Waveform wave = config.Predict(0, conditions);
            double first, second;
            wave.Project(Math.Log10(100.0), out first, out second);
        }
    }
}
