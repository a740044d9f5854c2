using System;

namespace BrivaTia
{
    /// <summary>
    /// Spectral weighting of a source's input level: an optional level curve (Source, in dB; none
    /// means flat 0 dB) and an optional band range in Hz, used only when 0 &lt; minimum &lt;
    /// maximum. ComputeForMode gives the weighting on a band layout plus a level, with bands whose
    /// centre lies outside the range at -200 dB.
    /// </summary>
    public class SpeakerArray : ISampleProcessor, ISampleWriter
    {
        private MainSection source;
        private double minimum;
        private double maximum;

        public SpeakerArray()
        {
        }

        public SpeakerArray(double minimum, double maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public MainSection Source
        {
            get { return this.source; }
            set { this.source = value; }
        }

        public SpeakerArray Clone()
        {
            SpeakerArray copy = new SpeakerArray(this.minimum, this.maximum);
            if (this.source != null)
            {
                copy.source = this.source.Clone4();
            }
            return copy;
        }

        private bool HasRange
        {
            get { return this.minimum > 0 && this.maximum > this.minimum; }
        }

        /// <summary>
        /// The weighting on spectrum, raised by level dB.
        /// </summary>
        public MainSection ComputeForMode(double level, Spectrum spectrum)
        {
            MainSection result;
            if (this.source != null)
            {
                result = this.source.WithSpectrum(spectrum.Clone());
            }
            else
            {
                result = new MainSection(spectrum.Clone());
            }
            Spectrum bands;
            double[] values;
            result.Export(out bands, out values);
            for (int i = 0; i < values.Length; i++)
            {
                if (this.HasRange && (bands.BandFrequency(i) < this.minimum || bands.BandFrequency(i) > this.maximum))
                {
                    values[i] = -200.0;
                }
                else
                {
                    values[i] = values[i] + level;
                }
            }
            result.Import(bands, values);
            return result;
        }

        /// <summary>
        /// Block layout: version 0 and revision 0 as Int16, minimum and maximum (Double), a flag
        /// (Int32, 1 when a level curve follows) and the curve.
        /// </summary>
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            writer.WriteInt16((short)0);
            writer.WriteInt16((short)0);
            writer.WriteDouble(this.minimum);
            writer.WriteDouble(this.maximum);
            writer.WriteInt32(this.source == null ? 0 : 1);
            if (this.source != null)
            {
                this.source.Write(writer);
            }
            scope.End();
        }

        public int Process(IIntegerReader reader)
        {
            long start = reader.ReadInt64();
            int length = reader.ReadInt32();
            if (length <= 0)
            {
                return -1;
            }
            short version = reader.ReadInt16();
            if (version != 0)
            {
                reader.SeekInt64(start + length);
                return -1;
            }
            short revision = reader.ReadInt16();
            if (revision >= 0)
            {
                this.minimum = reader.ReadDouble();
                this.maximum = reader.ReadDouble();
                int flags = reader.ReadInt32();
                this.source = null;
                if ((flags & 1) != 0)
                {
                    MainSection curve = new MainSection(Catalog.Get(Catalog.CatalogKind.Hann));
                    if (curve.Process(reader) != 0)
                    {
                        reader.SeekInt64(start + length);
                        return -1;
                    }
                    this.source = curve;
                }
            }
            reader.SeekInt64(start + length);
            return 0;
        }
    }
}
