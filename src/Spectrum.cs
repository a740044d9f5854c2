using System;
using System.Globalization;

namespace BrivaTia
{
    /// <summary>
    /// A band layout on the logarithmic frequency axis: Count bands starting at StartFrequency,
    /// Resolution bands per octave. Band centres lie at StartFrequency * 2^(i / Resolution), band
    /// edges half a step either side. Positions are octaves re 1 kHz (see Scaling), frequencies and
    /// edges are in Hz.
    /// </summary>
    public class Spectrum : Scaling, ISampleProcessor, ISampleWriter
    {
        private int count;

        public Spectrum()
        {
        }

        public Spectrum(double startFrequency, double resolution, int count)
            : base(startFrequency, resolution)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            this.count = count;
        }

        public int Count
        {
            get { return this.count; }
        }

        public Spectrum Clone()
        {
            Spectrum copy = new Spectrum();
            this.CopyTo(copy);
            return copy;
        }

        public void CopyTo(Spectrum target)
        {
            target.startFrequency = this.startFrequency;
            target.resolution = this.resolution;
            target.count = this.count;
        }

        /// <summary>
        /// Same start, resolution and band count.
        /// </summary>
        public bool IsSameAs(Spectrum other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return this.count == other.count
                && Math.Abs(this.resolution - other.resolution) < 1E-9
                && Math.Abs(this.startFrequency - other.startFrequency) <= 1E-9 * this.startFrequency;
        }

        /// <summary>
        /// Position (octaves re 1 kHz) of band index's centre.
        /// </summary>
        public double CenterFrequency(int index)
        {
            return Scaling.ToPosition(this.startFrequency) + index / this.resolution;
        }

        /// <summary>
        /// Centre of band index in Hz.
        /// </summary>
        public double BandFrequency(int index)
        {
            return this.FrequencyAt((double)index);
        }

        /// <summary>
        /// Continuous band index for a position; band i sits at i.
        /// </summary>
        public double FractionalIndex(double position)
        {
            return (position - Scaling.ToPosition(this.startFrequency)) * this.resolution;
        }

        /// <summary>
        /// Frequency in Hz at a continuous band index; index i - 0.5 is the lower edge of band i.
        /// </summary>
        public double FrequencyAt(double index)
        {
            return this.startFrequency * Math.Pow(2.0, index / this.resolution);
        }

        /// <summary>
        /// Nearest band for a position, clamped to the layout.
        /// </summary>
        public int IndexOf(double position)
        {
            return this.Clamp((int)Math.Round(this.FractionalIndex(position)));
        }

        /// <summary>
        /// Nearest band for a frequency in Hz, clamped to the layout.
        /// </summary>
        public int IndexOfFrequency(double frequency)
        {
            return this.IndexOf(Scaling.ToPosition(frequency));
        }

        public double LowerEdge(int index)
        {
            return this.FrequencyAt(index - 0.5);
        }

        public double UpperEdge(int index)
        {
            return this.FrequencyAt(index + 0.5);
        }

        /// <summary>
        /// Centre frequencies in Hz of all bands.
        /// </summary>
        public double[] GetFrequencies()
        {
            double[] frequencies = new double[this.count];
            for (int i = 0; i < this.count; i++)
            {
                frequencies[i] = this.BandFrequency(i);
            }
            return frequencies;
        }

        /// <summary>
        /// Band edges in Hz, Count + 1 values from the lower edge of the first band to the upper
        /// edge of the last.
        /// </summary>
        public double[] GetEdges()
        {
            double[] edges = new double[this.count + 1];
            for (int i = 0; i <= this.count; i++)
            {
                edges[i] = this.FrequencyAt(i - 0.5);
            }
            return edges;
        }

        /// <summary>
        /// Continuous index in other of this layout's band index.
        /// </summary>
        public double FractionalIndexIn(int index, Spectrum other)
        {
            return other.FractionalIndex(this.CenterFrequency(index));
        }

        /// <summary>
        /// Caption of band index, e.g. "125 Hz" or "1.25 kHz" (without the unit "125" or "1.25k").
        /// </summary>
        public string GetCaption(int index, bool withUnit)
        {
            double frequency = this.BandFrequency(index);
            if (frequency >= 1000.0)
            {
                string text = Nominal(frequency / 1000.0).ToString("0.##", CultureInfo.InvariantCulture);
                return withUnit ? text + " kHz" : text + "k";
            }
            string low = Nominal(frequency).ToString("0.#", CultureInfo.InvariantCulture);
            return withUnit ? low + " Hz" : low;
        }

        // Rounds to three significant digits, which is how band frequencies are named.
        private static double Nominal(double value)
        {
            if (value <= 0)
            {
                return value;
            }
            double magnitude = Math.Pow(10.0, Math.Floor(Math.Log10(value)) - 2.0);
            return Math.Round(value / magnitude) * magnitude;
        }

        private int Clamp(int index)
        {
            if (index < 0)
            {
                return 0;
            }
            if (index > this.count - 1)
            {
                return Math.Max(0, this.count - 1);
            }
            return index;
        }

        /// <summary>
        /// Block layout: version 0 and revision 0 as Int16, start frequency (Double), resolution
        /// (Double), band count (Int32).
        /// </summary>
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            writer.WriteInt16((short)0);
            writer.WriteInt16((short)0);
            writer.WriteDouble(this.startFrequency);
            writer.WriteDouble(this.resolution);
            writer.WriteInt32(this.count);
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
                double startFrequency = reader.ReadDouble();
                double resolution = reader.ReadDouble();
                int count = reader.ReadInt32();
                if (!(startFrequency > 0) || !(resolution > 0) || count < 0)
                {
                    reader.SeekInt64(start + length);
                    return -1;
                }
                this.startFrequency = startFrequency;
                this.resolution = resolution;
                this.count = count;
            }
            reader.SeekInt64(start + length);
            return 0;
        }
    }
}
