using System;

namespace BrivaTia
{
    /// <summary>
    /// Straight-line least squares y = a + b*x with optional standard deviations per point.
    /// </summary>
    public static class Solver
    {
        /// <summary>
        /// Fits y = intercept + slope * x to the first count points. With weighted != 0 each point
        /// is weighted by 1 / sigma^2, otherwise sigmas are ignored and the errors are estimated
        /// from the scatter. goodness is the chi-square probability (1 when unweighted).
        /// </summary>
        public static void Fit(double[] x, double[] y, int count, double[] sigmas, int weighted,
            out double intercept, out double slope, out double interceptError, out double slopeError,
            out double chiSquare, out double goodness)
        {
            // count must not exceed the array lengths. With weighted set, every sigma must be
            // non-zero.
            double ss = 0;
            double sx = 0;
            double sy = 0;
            for (int i = 0; i < count; i++)
            {
                double w = weighted != 0 ? 1.0 / (sigmas[i] * sigmas[i]) : 1.0;
                ss = ss + w;
                sx = sx + x[i] * w;
                sy = sy + y[i] * w;
            }
            // Centring x on its weighted mean keeps the slope from being the difference of two
            // large sums. For x = {0, 1, 2} and y = {1, 3, 5} unweighted, the mean is 1, t = {-1,
            // 0, 1}, st2 = 2, slope = 2 and intercept = 1.
            double sxoss = sx / ss;
            double st2 = 0;
            slope = 0;
            for (int i = 0; i < count; i++)
            {
                double sigma = weighted != 0 ? sigmas[i] : 1.0;
                double t = (x[i] - sxoss) / sigma;
                st2 = st2 + t * t;
                slope = slope + t * y[i] / sigma;
            }
            // When all x are equal, st2 is 0: the slope is set to 0, but slopeError below becomes
            // infinite.
            slope = st2 > 0 ? slope / st2 : 0;
            intercept = (sy - sx * slope) / ss;
            interceptError = Math.Sqrt((1.0 + sx * sx / (ss * st2)) / ss);
            slopeError = Math.Sqrt(1.0 / st2);
            chiSquare = 0;
            for (int i = 0; i < count; i++)
            {
                double sigma = weighted != 0 ? sigmas[i] : 1.0;
                double r = (y[i] - intercept - slope * x[i]) / sigma;
                chiSquare = chiSquare + r * r;
            }
            goodness = 1.0;
            if (weighted == 0)
            {
                // Unweighted errors are scaled by the scatter sqrt(chiSquare / (count - 2)). With
                // two points or fewer the scatter is 0, so both errors come out 0.
                double scatter = count > 2 ? Math.Sqrt(chiSquare / (count - 2)) : 0;
                interceptError = interceptError * scatter;
                slopeError = slopeError * scatter;
            }
            else if (count > 2)
            {
                // Probability of a chi-square at least this large with count - 2 degrees of
                // freedom. Small values mean the line does not fit within the given sigmas.
                goodness = GammaQ(0.5 * (count - 2), 0.5 * chiSquare);
            }
        }

        // Upper regularised incomplete gamma function Q(a, x).
        private static double GammaQ(double a, double x)
        {
            // Arguments outside the domain give NaN instead of throwing.
            if (x < 0 || a <= 0)
            {
                return double.NaN;
            }
            if (x == 0)
            {
                return 1.0;
            }
            double gln = LogGamma(a);
            // Below a + 1 the series converges quickly and gives P, so Q = 1 - P. Above it, the
            // continued fraction gives Q directly.
            if (x < a + 1.0)
            {
                double ap = a;
                double sum = 1.0 / a;
                double del = sum;
                // Both loops stop after 500 terms and return the partial result with no signal of
                // non-convergence.
                for (int n = 0; n < 500; n++)
                {
                    ap = ap + 1.0;
                    del = del * x / ap;
                    sum = sum + del;
                    if (Math.Abs(del) < Math.Abs(sum) * 3E-16)
                    {
                        break;
                    }
                }
                return 1.0 - sum * Math.Exp(-x + a * Math.Log(x) - gln);
            }
            // tiny stands in for any near-zero denominator so the continued fraction never divides
            // by zero.
            const double tiny = 1E-300;
            double b = x + 1.0 - a;
            double c = 1.0 / tiny;
            double d = 1.0 / b;
            double h = d;
            for (int i = 1; i < 500; i++)
            {
                double an = -i * (i - a);
                b = b + 2.0;
                d = an * d + b;
                if (Math.Abs(d) < tiny)
                {
                    d = tiny;
                }
                c = b + an / c;
                if (Math.Abs(c) < tiny)
                {
                    c = tiny;
                }
                d = 1.0 / d;
                double del = d * c;
                h = h * del;
                if (Math.Abs(del - 1.0) < 3E-16)
                {
                    break;
                }
            }
            return Math.Exp(-x + a * Math.Log(x) - gln) * h;
        }

        // Lanczos approximation of ln(Gamma(x)) for x > 0.
        private static double LogGamma(double x)
        {
            // x must be positive; GammaQ only calls this with a > 0.
            double[] coefficients = { 76.18009172947146, -86.50532032941677, 24.01409824083091, -1.231739572450155, 0.1208650973866179E-2, -0.5395239384953E-5 };
            double y = x;
            double tmp = x + 5.5;
            tmp = tmp - (x + 0.5) * Math.Log(tmp);
            double series = 1.000000000190015;
            for (int j = 0; j < coefficients.Length; j++)
            {
                y = y + 1;
                series = series + coefficients[j] / y;
            }
            return -tmp + Math.Log(2.5066282746310005 * series / x);
        }
    }
}
