using System;

namespace BrivaTia
{
    /// <summary>
    /// In-place element-wise operations on double arrays. Two-array operations take the source
    /// first and change the second (destination) array.
    /// </summary>
    public static class ArrayOps
    {
        /// <summary>
        /// values[i] *= factor.
        /// </summary>
        public static void Scale(double factor, double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = factor * values[i];
            }
        }

        /// <summary>
        /// destination[i] += source[i].
        /// </summary>
        public static void Add(double[] source, double[] destination)
        {
            int count = Math.Min(source.Length, destination.Length);
            for (int i = 0; i < count; i++)
            {
                destination[i] = destination[i] + source[i];
            }
        }

        /// <summary>
        /// destination[i] -= source[i].
        /// </summary>
        public static void Subtract(double[] source, double[] destination)
        {
            int count = Math.Min(source.Length, destination.Length);
            for (int i = 0; i < count; i++)
            {
                destination[i] = destination[i] - source[i];
            }
        }

        /// <summary>
        /// Vector sum of two polar arrays: (magnitudes, phases) becomes the sum of itself and
        /// (otherMagnitudes, otherPhases), still in polar form with phases in -pi..pi.
        /// </summary>
        public static void AddPolar(double[] otherMagnitudes, double[] otherPhases, double[] magnitudes, double[] phases)
        {
            int count = Math.Min(magnitudes.Length, otherMagnitudes.Length);
            for (int i = 0; i < count; i++)
            {
                double real = magnitudes[i] * Math.Cos(phases[i]) + otherMagnitudes[i] * Math.Cos(otherPhases[i]);
                double imaginary = magnitudes[i] * Math.Sin(phases[i]) + otherMagnitudes[i] * Math.Sin(otherPhases[i]);
                magnitudes[i] = Math.Sqrt(real * real + imaginary * imaginary);
                phases[i] = Math.Atan2(imaginary, real);
            }
        }

        /// <summary>
        /// values[i] = e^values[i].
        /// </summary>
        public static void Exp(double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = Math.Exp(values[i]);
            }
        }

        /// <summary>
        /// values[i] = ln(values[i]).
        /// </summary>
        public static void Log(double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = Math.Log(values[i]);
            }
        }

        /// <summary>
        /// values[i] = sqrt(values[i]).
        /// </summary>
        public static void Sqrt(double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = Math.Sqrt(values[i]);
            }
        }

        /// <summary>
        /// values[i] = values[i]^2.
        /// </summary>
        public static void Square(double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = values[i] * values[i];
            }
        }

        /// <summary>
        /// New arrays real = m * cos(phase), imaginary = m * sin(phase).
        /// </summary>
        public static void PolarToRect(double[] magnitudes, double[] phases, out double[] real, out double[] imaginary)
        {
            real = new double[magnitudes.Length];
            imaginary = new double[magnitudes.Length];
            for (int i = 0; i < magnitudes.Length; i++)
            {
                real[i] = magnitudes[i] * Math.Cos(phases[i]);
                imaginary[i] = magnitudes[i] * Math.Sin(phases[i]);
            }
        }

        /// <summary>
        /// Fills magnitudes and phases (-pi..pi) from real and imaginary.
        /// </summary>
        public static void RectToPolar(double[] real, double[] imaginary, double[] magnitudes, double[] phases)
        {
            for (int i = 0; i < real.Length; i++)
            {
                magnitudes[i] = Math.Sqrt(real[i] * real[i] + imaginary[i] * imaginary[i]);
                phases[i] = Math.Atan2(imaginary[i], real[i]);
            }
        }

        /// <summary>
        /// Converts the first count Int16 values to doubles, scaled by 2^-scaleExponent; bits is
        /// the source word width and must be 16. A count beyond either array throws.
        /// </summary>
        public static void FromInt16(short[] source, double[] destination, int count, int bits, int scaleExponent)
        {
            if (bits != 16)
            {
                throw new ArgumentOutOfRangeException("bits");
            }
            double factor = Math.Pow(2.0, -scaleExponent);
            for (int k = 0; k < count; k++)
            {
                destination[k] = factor * source[k];
            }
        }
    }
}
