/*
 * Computes BesselJ1 from one of two closed-form approximations, chosen by the size of the
 * argument: a ratio of polynomials in x squared when |x| is below 8, and an amplitude times a
 * cosine and sine combination in 8/|x| beyond that. Nothing is cached, and each call computes its
 * result from scratch.
 */
namespace BrivaTia
{
    using System;

    public class BesselFunctions
    {
        public static double BesselJ1(double values)
        {
            // absolute is a float, so the branch test, z and the large-argument form all start
            // from a single-precision copy of |x|.
            float absolute = (float)Math.Abs(values);
            double result;
            double numerator;
            double denominator;
            double tail;
            // Below 8 the numerator carries a factor of x, so the result is odd in x and keeps the
            // sign of the input with no extra step; x = 0 gives exactly 0.
            if (absolute < 8f)
            {
                double square = values * values;
                tail = square * (-2972611.439 + (square * (15704.4826 + (square * -30.16036606))));
                numerator = values * (72362614232.0 + (square * (-7895059235.0 + (square * (242396853.1 + tail)))));
                tail = square * (99447.43394 + (square * (376.9991397 + (square * 1.0))));
                denominator = 144725228442.0 + (square * (2300535178.0 + (square * (18583304.74 + tail))));
                result = numerator / denominator;
            }
            else
            {
                // z lies in (0, 1]; at |x| = 8, z = 1 and the correction polynomials have the most
                // effect.
                float z = 8f / absolute;
                double square = z * z;
                double shifted = absolute - 2.356194491;
                tail = square * (2.457520174E-06 + (square * -2.40337019E-07));
                numerator = 1.0 + (square * (0.00183105 + (square * (-3.516396496E-05 + tail))));
                tail = square * (8.449199096E-06 + (square * (-8.8228987E-07 + (square * 1.05787412E-07))));
                denominator = 0.04687499995 + (square * (-0.0002002690873 + tail));
                result = Math.Sqrt(0.636619772 / absolute) * ((Math.Cos(shifted) * numerator) - (z * Math.Sin(shifted) * denominator));
                // This form was built from |x| alone, so the sign is restored here to keep the
                // result odd.
                if (values < 0.0)
                {
                    result = -result;
                }
            }
            return result;
        }
    }
}
