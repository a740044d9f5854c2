using System;

namespace BrivaTia
{
    /// <summary>
    /// Array helpers for spectra: copies, extremes, complex pairs (separate real and imaginary
    /// arrays, changed in place in the first pair) and averaging of uniformly spaced data.
    /// </summary>
    public static class VectorOps
    {
        public enum SolverMethod
        {
            /// <summary>Mean of the samples inside the band.</summary>
            Average,
            /// <summary>Integral of the linearly interpolated data over the band, divided by its width.</summary>
            Interpolated
        }

        public static double[] Copy(double[] values)
        {
            double[] copy = new double[values.Length];
            values.CopyTo(copy, 0);
            return copy;
        }

        public static double Max(double[] values)
        {
            double max = double.NegativeInfinity;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] > max)
                {
                    max = values[i];
                }
            }
            return max;
        }

        public static double Min(double[] values)
        {
            double min = double.PositiveInfinity;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] < min)
                {
                    min = values[i];
                }
            }
            return min;
        }

        public static void Fill(double[] values, double value)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = value;
            }
        }

        public static void AddScalar(double[] values, double value)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = values[i] + value;
            }
        }

        public static void MultiplyScalar(double[] values, double factor)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = values[i] * factor;
            }
        }

        /// <summary>
        /// Removes the 2*pi jumps between neighbouring phases.
        /// </summary>
        public static void Unwrap(double[] phases)
        {
            double offset = 0;
            for (int i = 1; i < phases.Length; i++)
            {
                double previous = phases[i - 1];
                double current = phases[i] + offset;
                double step = current - previous;
                if (step > Math.PI || step < -Math.PI)
                {
                    double turns = Math.Round(step / (2 * Math.PI));
                    offset = offset - turns * 2 * Math.PI;
                    current = current - turns * 2 * Math.PI;
                }
                phases[i] = current;
            }
        }

        /// <summary>
        /// Magnitudes from start on for count values: negative or NaN values become 0.
        /// </summary>
        public static void Limit(double[] values, int start, int count)
        {
            int end = Math.Min(values.Length, start + count);
            for (int i = Math.Max(0, start); i < end; i++)
            {
                if (!(values[i] >= 0))
                {
                    values[i] = 0;
                }
            }
        }

        /// <summary>
        /// Samples from start on for count values: NaN and infinite values become 0, so that band
        /// averages stay finite.
        /// </summary>
        public static void PrepareRange(double[] values, int start, int count)
        {
            int end = Math.Min(values.Length, start + count);
            for (int i = Math.Max(0, start); i < end; i++)
            {
                if (double.IsNaN(values[i]) || double.IsInfinity(values[i]))
                {
                    values[i] = 0;
                }
            }
        }

        /// <summary>
        /// Average of data, sampled every step Hz from 0 Hz, over lower..upper Hz. outOfRange is
        /// set when the band reaches past the last sample; the part inside the data is used, and a
        /// band wholly past the data gives the last sample.
        /// </summary>
        public static double BandAverage(double[] data, double step, double lower, double upper, SolverMethod method, out bool outOfRange)
        {
            int count = data.Length;
            double last = (count - 1) * step;
            outOfRange = upper > last;
            if (count == 0)
            {
                return 0;
            }
            if (count == 1 || step <= 0)
            {
                return data[0];
            }
            double from = Math.Max(0, Math.Min(lower, upper));
            double to = Math.Min(last, Math.Max(lower, upper));
            if (from >= last)
            {
                return data[count - 1];
            }
            if (to <= from)
            {
                return ValueAt(data, step, from);
            }
            if (method == SolverMethod.Average)
            {
                int first = (int)Math.Ceiling(from / step);
                int end = (int)Math.Floor(to / step);
                if (end < first)
                {
                    return ValueAt(data, step, 0.5 * (from + to));
                }
                double sum = 0;
                for (int k = first; k <= end; k++)
                {
                    sum = sum + data[k];
                }
                return sum / (end - first + 1);
            }
            // Trapezoids between the band ends and the samples inside the band.
            double area = 0;
            double x0 = from;
            double y0 = ValueAt(data, step, from);
            int next = (int)Math.Floor(from / step) + 1;
            while (next * step < to)
            {
                double x1 = next * step;
                double y1 = data[next];
                area = area + 0.5 * (y0 + y1) * (x1 - x0);
                x0 = x1;
                y0 = y1;
                next++;
            }
            area = area + 0.5 * (y0 + ValueAt(data, step, to)) * (to - x0);
            return area / (to - from);
        }

        // Linear interpolation of data at frequency x, clamped to the first and last sample.
        private static double ValueAt(double[] data, double step, double x)
        {
            double position = x / step;
            if (position <= 0)
            {
                return data[0];
            }
            if (position >= data.Length - 1)
            {
                return data[data.Length - 1];
            }
            int index = (int)Math.Floor(position);
            double fraction = position - index;
            return data[index] + fraction * (data[index + 1] - data[index]);
        }

        /// <summary>
        /// Polar to complex in place: magnitudes become real parts, phases imaginary parts.
        /// </summary>
        public static void PolarToComplex(double[] magnitudes, double[] phases)
        {
            for (int i = 0; i < magnitudes.Length; i++)
            {
                double magnitude = magnitudes[i];
                double phase = phases[i];
                magnitudes[i] = magnitude * Math.Cos(phase);
                phases[i] = magnitude * Math.Sin(phase);
            }
        }

        /// <summary>
        /// (real, imaginary) *= (otherReal, otherImaginary).
        /// </summary>
        public static void ComplexMultiply(double[] real, double[] imaginary, double[] otherReal, double[] otherImaginary)
        {
            for (int i = 0; i < real.Length; i++)
            {
                double re = real[i] * otherReal[i] - imaginary[i] * otherImaginary[i];
                double im = real[i] * otherImaginary[i] + imaginary[i] * otherReal[i];
                real[i] = re;
                imaginary[i] = im;
            }
        }

        /// <summary>
        /// (real, imaginary) /= (otherReal, otherImaginary); division by zero gives 0.
        /// </summary>
        public static void ComplexDivide(double[] real, double[] imaginary, double[] otherReal, double[] otherImaginary)
        {
            for (int i = 0; i < real.Length; i++)
            {
                double norm = otherReal[i] * otherReal[i] + otherImaginary[i] * otherImaginary[i];
                if (norm == 0)
                {
                    real[i] = 0;
                    imaginary[i] = 0;
                    continue;
                }
                double re = (real[i] * otherReal[i] + imaginary[i] * otherImaginary[i]) / norm;
                double im = (imaginary[i] * otherReal[i] - real[i] * otherImaginary[i]) / norm;
                real[i] = re;
                imaginary[i] = im;
            }
        }

        /// <summary>
        /// values[i] += other[i].
        /// </summary>
        public static void AddInPlace(double[] values, double[] other)
        {
            int count = Math.Min(values.Length, other.Length);
            for (int i = 0; i < count; i++)
            {
                values[i] = values[i] + other[i];
            }
        }

        /// <summary>
        /// (real, imaginary) += (otherReal, otherImaginary).
        /// </summary>
        public static void AddComplex(double[] real, double[] imaginary, double[] otherReal, double[] otherImaginary)
        {
            AddInPlace(real, otherReal);
            AddInPlace(imaginary, otherImaginary);
        }

        /// <summary>
        /// Scales a complex pair by a real gain.
        /// </summary>
        public static void Scale(double[] real, double[] imaginary, double gain)
        {
            for (int i = 0; i < real.Length; i++)
            {
                real[i] = real[i] * gain;
                imaginary[i] = imaginary[i] * gain;
            }
        }

        /// <summary>
        /// Rotates each bin of a complex pair by the phase 2*pi*f*shift. Phases of this library
        /// fall by 2*pi*f*t for a delay t, so a lag t is applied with shift = -t.
        /// </summary>
        public static void ApplyDelay(double[] real, double[] imaginary, double[] frequencies, double shift)
        {
            for (int i = 0; i < real.Length; i++)
            {
                double angle = 2 * Math.PI * frequencies[i] * shift;
                double cos = Math.Cos(angle);
                double sin = Math.Sin(angle);
                double re = real[i] * cos - imaginary[i] * sin;
                double im = real[i] * sin + imaginary[i] * cos;
                real[i] = re;
                imaginary[i] = im;
            }
        }
    }
}
