using System;

namespace BrivaTia
{
    /// <summary>
    /// Linearly spaced measurement data as loaded from a file: either a time signal or a one-sided
    /// spectrum whose n points run from 0 Hz to d / 2 (d is the sample rate). Paired data holds
    /// real and imaginary parts, RealOnly data real values alone. RealOnly data are always time
    /// samples (AudioFileIo hands a file's real data on as RealOnly and its complex spectrum as
    /// Paired, with timeDomain false for both).
    /// </summary>
    public class SpectrumReader : ISampleProcessor, ISampleWriter, IHasArea
    {
        public enum SampleLayout
        {
            RealOnly = 0,
            Paired = 1
        }

        private SampleLayout layout;
        private bool timeDomain;
        private double[] first;
        private double[] second;
        private bool evenLength;

        /// <summary>
        /// Sample rate in Hz.
        /// </summary>
        public double SampleRate;

        public SpectrumReader()
        {
            this.layout = SampleLayout.RealOnly;
            this.first = new double[0];
            this.second = null;
            this.evenLength = true;
            this.SampleRate = 48000;
        }

        /// <summary>
        /// evenLength tells whether the time signal behind a one-sided spectrum has an even number
        /// of samples; timeDomain marks Paired data as complex time samples. The arrays are taken
        /// by reference.
        /// </summary>
        public SpectrumReader(SampleLayout layout, bool timeDomain, double[] first, double[] second, bool evenLength)
        {
            this.layout = layout;
            this.timeDomain = timeDomain || layout == SampleLayout.RealOnly;
            this.first = first ?? new double[0];
            this.second = layout == SampleLayout.Paired ? (second ?? new double[this.first.Length]) : null;
            this.evenLength = evenLength;
            this.SampleRate = 48000;
        }

        public int Count
        {
            get { return this.first.Length; }
        }

        /// <summary>
        /// Left: linear-spaced data. The band responses (Waveform and the level curves) report
        /// Mono, which is how AudioFileIo.LoadSpectrumWithMode tells the two apart.
        /// </summary>
        public Channel2 Area
        {
            get { return Channel2.Left; }
        }

        public SpectrumReader Clone()
        {
            SpectrumReader copy = new SpectrumReader(this.layout, this.timeDomain, (double[])this.first.Clone(),
                this.second == null ? null : (double[])this.second.Clone(), this.evenLength);
            copy.SampleRate = this.SampleRate;
            return copy;
        }

        /// <summary>
        /// The stored rows: real part (or time samples) and imaginary part (zeros for RealOnly).
        /// </summary>
        public void GetRows(out double[] real, out double[] imaginary)
        {
            real = (double[])this.first.Clone();
            imaginary = this.second == null ? new double[this.first.Length] : (double[])this.second.Clone();
        }

        /// <summary>
        /// Power (squared magnitude) and phase of the one-sided spectrum; time data is transformed
        /// first.
        /// </summary>
        public void GetPowersAndPhases(out double[] powers, out double[] phases)
        {
            double[] real;
            double[] imaginary;
            this.GetSpectrum(out real, out imaginary);
            powers = new double[real.Length];
            phases = new double[real.Length];
            for (int i = 0; i < real.Length; i++)
            {
                powers[i] = real[i] * real[i] + imaginary[i] * imaginary[i];
                phases[i] = Math.Atan2(imaginary[i], real[i]);
            }
        }

        /// <summary>
        /// The one-sided spectrum as real and imaginary parts; time data is transformed.
        /// </summary>
        public void GetSpectrum(out double[] real, out double[] imaginary)
        {
            if (!this.timeDomain)
            {
                this.GetRows(out real, out imaginary);
                return;
            }
            int n = this.first.Length;
            double[] re = (double[])this.first.Clone();
            double[] im = this.second == null ? new double[n] : (double[])this.second.Clone();
            Transform(re, im, false);
            int bins = n / 2 + 1;
            real = new double[bins];
            imaginary = new double[bins];
            Array.Copy(re, real, Math.Min(bins, n));
            Array.Copy(im, imaginary, Math.Min(bins, n));
        }

        /// <summary>
        /// The spectrum of time data (itself when it holds a spectrum already).
        /// </summary>
        public SpectrumReader ToSpectrum()
        {
            if (!this.timeDomain)
            {
                return this;
            }
            double[] real;
            double[] imaginary;
            this.GetSpectrum(out real, out imaginary);
            SpectrumReader result = new SpectrumReader(SampleLayout.Paired, false, real, imaginary, this.first.Length % 2 == 0);
            result.SampleRate = this.SampleRate;
            return result;
        }

        /// <summary>
        /// In-place discrete Fourier transform (inverse without the 1/n factor); radix 2 when the
        /// length is a power of two.
        /// </summary>
        internal static void Transform(double[] re, double[] im, bool inverse)
        {
            int n = re.Length;
            if (n <= 1)
            {
                return;
            }
            double sign = inverse ? 1.0 : -1.0;
            if ((n & (n - 1)) != 0)
            {
                double[] outRe = new double[n];
                double[] outIm = new double[n];
                for (int k = 0; k < n; k++)
                {
                    double sumRe = 0;
                    double sumIm = 0;
                    for (int t = 0; t < n; t++)
                    {
                        double angle = sign * 2.0 * Math.PI * ((long)k * t % n) / n;
                        sumRe = sumRe + re[t] * Math.Cos(angle) - im[t] * Math.Sin(angle);
                        sumIm = sumIm + re[t] * Math.Sin(angle) + im[t] * Math.Cos(angle);
                    }
                    outRe[k] = sumRe;
                    outIm[k] = sumIm;
                }
                Array.Copy(outRe, re, n);
                Array.Copy(outIm, im, n);
                return;
            }
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }
                j ^= bit;
                if (i < j)
                {
                    double tr = re[i];
                    re[i] = re[j];
                    re[j] = tr;
                    double ti = im[i];
                    im[i] = im[j];
                    im[j] = ti;
                }
            }
            for (int length = 2; length <= n; length <<= 1)
            {
                double angle = sign * 2.0 * Math.PI / length;
                double wRe = Math.Cos(angle);
                double wIm = Math.Sin(angle);
                for (int start = 0; start < n; start += length)
                {
                    double curRe = 1.0;
                    double curIm = 0.0;
                    for (int k = 0; k < length / 2; k++)
                    {
                        int a = start + k;
                        int b = a + length / 2;
                        double tRe = re[b] * curRe - im[b] * curIm;
                        double tIm = re[b] * curIm + im[b] * curRe;
                        re[b] = re[a] - tRe;
                        im[b] = im[a] - tIm;
                        re[a] = re[a] + tRe;
                        im[a] = im[a] + tIm;
                        double nextRe = curRe * wRe - curIm * wIm;
                        curIm = curRe * wIm + curIm * wRe;
                        curRe = nextRe;
                    }
                }
            }
        }

        /// <summary>
        /// Block layout: version 0 and revision 0 as Int16, layout, time flag and even flag as
        /// Int32, sample rate (Double), count (Int32), the first row and, for Paired data, the
        /// second row as Doubles.
        /// </summary>
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            writer.WriteInt16((short)0);
            writer.WriteInt16((short)0);
            writer.WriteInt32((int)this.layout);
            writer.WriteInt32(this.timeDomain ? 1 : 0);
            writer.WriteInt32(this.evenLength ? 1 : 0);
            writer.WriteDouble(this.SampleRate);
            writer.WriteInt32(this.first.Length);
            for (int i = 0; i < this.first.Length; i++)
            {
                writer.WriteDouble(this.first[i]);
            }
            if (this.layout == SampleLayout.Paired)
            {
                for (int i = 0; i < this.first.Length; i++)
                {
                    writer.WriteDouble(this.second[i]);
                }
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
                int layoutCode = reader.ReadInt32();
                bool time = reader.ReadInt32() != 0;
                bool even = reader.ReadInt32() != 0;
                double rate = reader.ReadDouble();
                int count = reader.ReadInt32();
                int rows = layoutCode == (int)SampleLayout.Paired ? 2 : 1;
                if ((layoutCode != 0 && layoutCode != 1) || count < 0 || 8L * count * rows > length)
                {
                    reader.SeekInt64(start + length);
                    return -1;
                }
                double[] firstRow = new double[count];
                for (int i = 0; i < count; i++)
                {
                    firstRow[i] = reader.ReadDouble();
                }
                double[] secondRow = null;
                if (rows == 2)
                {
                    secondRow = new double[count];
                    for (int i = 0; i < count; i++)
                    {
                        secondRow[i] = reader.ReadDouble();
                    }
                }
                this.layout = (SampleLayout)layoutCode;
                this.timeDomain = time;
                this.evenLength = even;
                this.SampleRate = rate;
                this.first = firstRow;
                this.second = secondRow;
            }
            reader.SeekInt64(start + length);
            return 0;
        }
    }
}
