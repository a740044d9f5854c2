/*
 * Converts between decibel, amplitude, power and complex forms, both one value at a time and over
 * whole arrays. The array versions work in place through ArrayOps and VectorOps. They rewrite
 * 10^(x/k) as exp(x·ln10/k), and 20·log10 as 20/ln10 times a natural log. Phase maps a rectangular
 * pair to an angle in (-π, π]. The spectrum helpers fit an interpolator through a source
 * spectrum's levels and average it over each target bin, returning dB. ResampleIndices instead
 * picks the nearest source value.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia
{
    public class DecibelMath
    {
        /// <summary>
        /// 10^(level/20): 20 dB gives 10, and -6 dB gives about 0.501.
        /// </summary>
        public static double AmplitudeFromDb(double level)
        {
            return Math.Pow(10, level / 20);
        }

        public static void AmplitudeFromDbInPlace(double[] levels)
        {
            // Scaling by ln10/20 and then exponentiating equals 10^(L/20); for example 20 dB
            // becomes e^(20·0.1151) = 10. The caller's array is overwritten.
            ArrayOps.Scale(Math.Log(10) / 20, levels);
            ArrayOps.Exp(levels);
        }

        /// <summary>
        /// 10^(level/10): 10 dB gives 10, and 3 dB gives about 1.995.
        /// </summary>
        public static double PowerFromDb(double level)
        {
            return Math.Pow(10, level / 10);
        }

        public static void PowerFromDbInPlace(double[] levels)
        {
            ArrayOps.Scale(Math.Log(10) / 10, levels);
            ArrayOps.Exp(levels);
        }

        /// <summary>
        /// An amplitude of 0.1 gives -20 dB; zero yields negative infinity from Math.Log10.
        /// </summary>
        public static double DbFromAmplitude(double amplitude)
        {
            return 20 * Math.Log10(amplitude);
        }

        public static void DbFromAmplitudeInPlace(double[] amplitudes)
        {
            // Multiplying ln(x) by 20/ln10 gives 20·log10(x), matching DbFromAmplitude value for
            // value.
            ArrayOps.Log(amplitudes);
            ArrayOps.Scale(20 / Math.Log(10), amplitudes);
        }

        public static double DbFromPower(double power)
        {
            return 10 * Math.Log10(power);
        }

        public static void DbFromPowerInPlace(double[] powers)
        {
            // Same pattern with factor 10/ln10, so a power of 100 becomes 20 dB.
            ArrayOps.Log(powers);
            ArrayOps.Scale(10 / Math.Log(10), powers);
        }

        public static double SquareRoot(double value)
        {
            return Math.Sqrt(value);
        }

        public static void SquareRootInPlace(double[] values)
        {
            ArrayOps.Sqrt(values);
        }

        public static double Square(double value)
        {
            return value * value;
        }

        public static void SquareInPlace(double[] values)
        {
            ArrayOps.Square(values);
        }

        /// <summary>
        /// A level of 0 dB with phase π/2 gives real ≈ 0 and imaginary 1.
        /// </summary>
        public static void DbPolarToRect(double level, double phase, out double real, out double imaginary)
        {
            var amplitude = AmplitudeFromDb(level);
            real = amplitude * Math.Cos(phase);
            imaginary = amplitude * Math.Sin(phase);
        }

        public static void DbPolarToRectArrays(double[] levels, double[] phases, out double[] real, out double[] imaginary)
        {
            // The in-place dB conversion runs on the result of VectorOps.Copy rather than on
            // levels itself.
            var amplitudes = VectorOps.Copy(levels);
            AmplitudeFromDbInPlace(amplitudes);
            ArrayOps.PolarToRect(amplitudes, phases, out real, out imaginary);
        }

        /// <summary>
        /// The levels array is itself overwritten with linear amplitudes before
        /// VectorOps.PolarToComplex applies them to values.
        /// </summary>
        public static void MultiplyInPlace(double[] levels, double[] values)
        {
            AmplitudeFromDbInPlace(levels);
            VectorOps.PolarToComplex(levels, values);
        }

        public static void SqrtPolarToRect(double power, double phase, out double real, out double imaginary)
        {
            var amplitude = SquareRoot(power);
            real = amplitude * Math.Cos(phase);
            imaginary = amplitude * Math.Sin(phase);
        }

        public static void SqrtPolarToRectArrays(double[] powers, double[] phases, out double[] real, out double[] imaginary)
        {
            var amplitudes = VectorOps.Copy(powers);
            SquareRootInPlace(amplitudes);
            ArrayOps.PolarToRect(amplitudes, phases, out real, out imaginary);
        }

        /// <summary>
        /// As with MultiplyInPlace, powers is replaced by its square roots before being applied.
        /// </summary>
        public static void SqrtMultiplyInPlace(double[] powers, double[] values)
        {
            SquareRootInPlace(powers);
            VectorOps.PolarToComplex(powers, values);
        }

        public static void PolarToRect(double amplitude, double phase, out double real, out double imaginary)
        {
            real = amplitude * Math.Cos(phase);
            imaginary = amplitude * Math.Sin(phase);
        }

        public static void PolarToRectArrays(double[] amplitudes, double[] phases, out double[] real, out double[] imaginary)
        {
            ArrayOps.PolarToRect(amplitudes, phases, out real, out imaginary);
        }

        public static void ApplyGain(double[] gains, double[] values)
        {
            VectorOps.PolarToComplex(gains, values);
        }

        /// <summary>
        /// Skips the square root and uses the 10·log10 power form. Real 3 and imaginary 4 give
        /// power 25, or about 13.98 dB.
        /// </summary>
        public static double MagnitudeDb(double real, double imaginary)
        {
            return DbFromPower((real * real) + (imaginary * imaginary));
        }

        public static double PowerSum(double real, double imaginary)
        {
            return (real * real) + (imaginary * imaginary);
        }

        public static double Magnitude(double real, double imaginary)
        {
            return Math.Sqrt((real * real) + (imaginary * imaginary));
        }

        /// <summary>
        /// Handles each axis and quadrant explicitly instead of calling Atan2. Real 0 with a
        /// non-negative imaginary part, including the pair (0, 0), returns π/2.
        /// </summary>
        public static double Phase(double real, double imaginary)
        {
            if (real == 0.0)
            {
                if (!(imaginary < 0.0))
                {
                    return Math.PI / 2.000000;
                }
                else
                {
                    return -Math.PI / 2.000000;
                }
            }
            else
            {
                // Points on the real axis give π for negative real parts and 0 otherwise.
                if (imaginary == 0.0)
                {
                    if (real < 0)
                    {
                        return Math.PI;
                    }
                    else
                    {
                        return 0.000000;
                    }
                }
                else
                {
                    if (real > 0)
                    {
                        return Math.Atan(imaginary / real);
                    }
                    else
                    {
                        // A negative real part moves the Atan result by ±π. (-1, 1) gives π +
                        // atan(-1) = 3π/4, and (-1, -1) gives -π + atan(1) = -3π/4, keeping
                        // results within (-π, π].
                        if (imaginary > 0)
                        {
                            return Math.PI + Math.Atan(imaginary / real);
                        }
                        else
                        {
                            return -Math.PI + Math.Atan(imaginary / real);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The magnitudes from RectToPolar are converted in place to dB amplitude, so a magnitude
        /// of 10 becomes 20 dB.
        /// </summary>
        public static void ConvertToDbPolar(double[] real, double[] imaginary, double[] magnitudes, double[] phases)
        {
            ArrayOps.RectToPolar(real, imaginary, magnitudes, phases);
            DbFromAmplitudeInPlace(magnitudes);
        }

        public static void ConvertToLinearPolar(double[] real, double[] imaginary, double[] magnitudes, double[] phases)
        {
            ArrayOps.RectToPolar(real, imaginary, magnitudes, phases);
            // Squaring turns each magnitude into power, so a magnitude of 2 becomes 4.
            SquareInPlace(magnitudes);
        }

        public static void ConvertPolarArrays(double[] real, double[] imaginary, double[] magnitudes, double[] phases)
        {
            ArrayOps.RectToPolar(real, imaginary, magnitudes, phases);
        }

        /// <summary>
        /// Needs at least two source bins, because the end slopes read levels[0], levels[1] and the
        /// last two entries.
        /// </summary>
        public static void InterpolateSpectrum(Spectrum source, double[] levels, Spectrum target, double bandwidth, out double[] result)
        {
            var positions = new double[source.Count];
            // End slopes are level differences scaled by the source resolution and passed to the
            // interpolator as boundary derivatives.
            var startSlope = (levels[1] - levels[0]) * ((Scaling)source).Resolution;
            var endSlope = (levels[source.Count - 1] - levels[source.Count - 2]) * ((Scaling)source).Resolution;
            for (var i = 0; i < source.Count; i++)
            {
                positions[i] = source.CenterFrequency(i);
            }
            var interpolator = new Interpolator(source.Count, ref positions, ref levels, startSlope, endSlope, -200, 200);
            var quadrature = new Optimizer(interpolator, 10, 0.1, 0.001, 2);
            target.GetFrequencies();
            var sourceEdges = source.GetFrequencies();
            result = new double[target.Count];
            for (var i = 0; i < target.Count; i++)
            {
                // Each target bin averages over its centre ± half the bandwidth, converted with
                // Scaling.ToHertz. With bandwidth 0.2 the window spans centre - 0.1 to centre +
                // 0.1 before conversion.
                var lower = Scaling.ToHertz(target.CenterFrequency(i) - 0.5 * bandwidth);
                var upper = Scaling.ToHertz(target.CenterFrequency(i) + 0.5 * bandwidth);
                result[i] = Fitter.MeanPower(quadrature, sourceEdges, lower, upper);
            }
            // The averages are treated as power and turned into dB with 10·log10.
            DbFromPowerInPlace(result);
        }

        /// <summary>
        /// Same fit as InterpolateSpectrum, but each bin's averaging range comes from the target's
        /// own edges, passed to Fitter.MeanPowers in one call.
        /// </summary>
        public static void InterpolateSpectrumFiltered(Spectrum source, double[] levels, Spectrum target, out double[] result)
        {
            var positions = new double[source.Count];
            var startSlope = (levels[1] - levels[0]) * ((Scaling)source).Resolution;
            var endSlope = (levels[source.Count - 1] - levels[source.Count - 2]) * ((Scaling)source).Resolution;
            for (var i = 0; i < source.Count; i++)
            {
                positions[i] = source.CenterFrequency(i);
            }
            var interpolator = new Interpolator(source.Count, ref positions, ref levels, startSlope, endSlope, -200, 200);
            var quadrature = new Optimizer(interpolator, 10, 0.1, 0.001, 2);
            var targetEdges = target.GetEdges();
            var sourceEdges = source.GetFrequencies();
            result = new double[target.Count];
            Fitter.MeanPowers(quadrature, sourceEdges, targetEdges, result);
            DbFromPowerInPlace(result);
        }

        /// <summary>
        /// Nearest-neighbour resampling without interpolation.
        /// </summary>
        public static void ResampleIndices(Spectrum source, double[] values, Spectrum target, out double[] result)
        {
            result = new double[target.Count];
            for (var i = 0; i < target.Count; i++)
            {
                // Math.Round uses banker's rounding by default, so 2.5 picks index 2. -0.7 rounds
                // to -1 and is clamped to 0, and indices past the end are clamped to the last
                // value.
                var index = (int)Math.Round(target.FractionalIndexIn(i, source));
                if (index < 0)
                {
                    index = 0;
                }
                else
                {
                    if (index > values.Length - 1)
                    {
                        index = values.Length - 1;
                    }
                }
                result[i] = values[index];
            }
        }

        public static void RunSelfTest()
        {
            var values = new double[] { 1, -2, 3, 6, 12 };
            var squares = new double[] { 1, 4, 9, 36, 144 };
            var squared = new double[values.Length];
            values.CopyTo(squared, 0);
            SquareInPlace(squared);
            var roots = new double[squares.Length];
            squares.CopyTo(roots, 0);
            SquareRootInPlace(roots);
        }
    }
}
