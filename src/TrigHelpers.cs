using System;

namespace BrivaTia
{
    /// <summary>
    /// Small angle and range helpers.
    /// </summary>
    public static class TrigHelpers
    {
        /// <summary>
        /// Limits value to minimum..maximum.
        /// </summary>
        public static double Clamp(double value, double minimum, double maximum)
        {
            if (value < minimum)
            {
                return minimum;
            }
            if (value > maximum)
            {
                return maximum;
            }
            return value;
        }

        /// <summary>
        /// Wraps value into -limit..limit with period 2 * limit; with limit pi this wraps an angle
        /// into -pi..pi.
        /// </summary>
        public static double WrapAngle(double value, double limit)
        {
            if (limit <= 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            double period = 2.0 * limit;
            return value - period * Math.Round(value / period);
        }

        /// <summary>
        /// Arc cosine with the argument clamped to -1..1, so rounding noise on a normalised
        /// component gives 0 or pi instead of NaN.
        /// </summary>
        public static double SafeAcos(double value)
        {
            return Math.Acos(Clamp(value, -1.0, 1.0));
        }
    }
}
