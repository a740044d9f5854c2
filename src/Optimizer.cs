using System;

namespace BrivaTia
{
    /// <summary>
    /// Integrates the power 10^(L(x)/10) of a level curve L (in dB over position x) by adaptive
    /// Simpson quadrature: intervals are first cut into pieces of at most maxStep, then halved
    /// at least minDepth and at most maxDepth times until the relative tolerance is met.
    /// </summary>
    public class Optimizer
    {
        private readonly IScalar levels;
        private readonly int maxDepth;
        private readonly double maxStep;
        private readonly double tolerance;
        private readonly int minDepth;

        public Optimizer(IScalar levels, int maxDepth, double maxStep, double tolerance, int minDepth)
        {
            this.levels = levels;
            this.maxDepth = maxDepth;
            this.maxStep = maxStep;
            this.tolerance = tolerance;
            this.minDepth = minDepth;
        }

        public double Power(double position)
        {
            return Math.Pow(10.0, this.levels.Scale(position) / 10.0);
        }

        /// <summary>
        /// Integral of the power over from..to (positions).
        /// </summary>
        public double Integrate(double from, double to)
        {
            if (to == from)
            {
                return 0;
            }
            int pieces = Math.Max(1, (int)Math.Ceiling(Math.Abs(to - from) / this.maxStep));
            double width = (to - from) / pieces;
            double sum = 0;
            for (int i = 0; i < pieces; i++)
            {
                double a = from + i * width;
                double b = (i == pieces - 1) ? to : a + width;
                double fa = this.Power(a);
                double fb = this.Power(b);
                double fm = this.Power(0.5 * (a + b));
                double whole = (b - a) / 6.0 * (fa + 4.0 * fm + fb);
                sum = sum + this.Refine(a, b, fa, fm, fb, whole, 0);
            }
            return sum;
        }

        private double Refine(double a, double b, double fa, double fm, double fb, double whole, int depth)
        {
            double m = 0.5 * (a + b);
            double flm = this.Power(0.5 * (a + m));
            double frm = this.Power(0.5 * (m + b));
            double left = (m - a) / 6.0 * (fa + 4.0 * flm + fm);
            double right = (b - m) / 6.0 * (fm + 4.0 * frm + fb);
            double refined = left + right;
            if (depth >= this.maxDepth)
            {
                return refined;
            }
            if (depth >= this.minDepth && Math.Abs(refined - whole) <= this.tolerance * Math.Abs(refined))
            {
                return refined + (refined - whole) / 15.0;
            }
            return this.Refine(a, m, fa, flm, fm, left, depth + 1) + this.Refine(m, b, fm, frm, fb, right, depth + 1);
        }
    }
}
