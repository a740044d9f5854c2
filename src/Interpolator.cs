using System;

namespace BrivaTia
{
    /// <summary>
    /// Cubic spline through count points (x ascending) with given end slopes; Scale(x) evaluates
    /// it, with x held inside the first and last point and the result clamped to
    /// minimum..maximum.
    /// </summary>
    public class Interpolator : IScalar
    {
        private readonly int count;
        private readonly double[] x;
        private readonly double[] y;
        private readonly double[] secondDerivatives;
        private readonly double minimum;
        private readonly double maximum;

        /// <summary>
        /// x and y are kept by reference, not copied. Changing them later alters Scale without
        /// recomputing the second derivatives. x must strictly ascend, since equal neighbours
        /// divide by zero. Entries past count are ignored.
        /// </summary>
        public Interpolator(int count, ref double[] x, ref double[] y, double startSlope, double endSlope, double minimum, double maximum)
        {
            if (count < 2 || x.Length < count || y.Length < count)
            {
                throw new ArgumentException("A spline needs at least two points.");
            }
            this.count = count;
            this.x = x;
            this.y = y;
            this.minimum = minimum;
            this.maximum = maximum;
            this.secondDerivatives = new double[count];
            double[] u = new double[count];
            // The -0.5 here and qn = 0.5 below fold startSlope and endSlope into the end rows of
            // the tridiagonal system.
            this.secondDerivatives[0] = -0.5;
            u[0] = (3.0 / (x[1] - x[0])) * ((y[1] - y[0]) / (x[1] - x[0]) - startSlope);
            for (int i = 1; i < count - 1; i++)
            {
                double sig = (x[i] - x[i - 1]) / (x[i + 1] - x[i - 1]);
                double p = sig * this.secondDerivatives[i - 1] + 2.0;
                this.secondDerivatives[i] = (sig - 1.0) / p;
                u[i] = (y[i + 1] - y[i]) / (x[i + 1] - x[i]) - (y[i] - y[i - 1]) / (x[i] - x[i - 1]);
                u[i] = (6.0 * u[i] / (x[i + 1] - x[i - 1]) - sig * u[i - 1]) / p;
            }
            double qn = 0.5;
            double un = (3.0 / (x[count - 1] - x[count - 2])) * (endSlope - (y[count - 1] - y[count - 2]) / (x[count - 1] - x[count - 2]));
            this.secondDerivatives[count - 1] = (un - qn * u[count - 2]) / (qn * this.secondDerivatives[count - 2] + 1.0);
            // Back-substitution turns the stored factors into second derivatives; it must run
            // after the forward sweep and the last row are set.
            for (int k = count - 2; k >= 0; k--)
            {
                this.secondDerivatives[k] = this.secondDerivatives[k] * this.secondDerivatives[k + 1] + u[k];
            }
        }

        public double Scale(double value)
        {
            // Inputs outside the points are held at the ends, so they yield y[0] or y[count - 1]
            // before the min/max clamp.
            double position = Math.Max(this.x[0], Math.Min(this.x[this.count - 1], value));
            int low = 0;
            int high = this.count - 1;
            // Bisection leaves high = low + 1 with x[low] <= position <= x[high]. With x = {0, 1,
            // 2, 3} and position 1.5, low is 1 and high is 2.
            while (high - low > 1)
            {
                int middle = (high + low) / 2;
                if (this.x[middle] > position)
                {
                    high = middle;
                }
                else
                {
                    low = middle;
                }
            }
            double h = this.x[high] - this.x[low];
            double a = (this.x[high] - position) / h;
            double b = (position - this.x[low]) / h;
            double result = a * this.y[low] + b * this.y[high]
                + ((a * a * a - a) * this.secondDerivatives[low] + (b * b * b - b) * this.secondDerivatives[high]) * (h * h) / 6.0;
            return Math.Max(this.minimum, Math.Min(this.maximum, result));
        }
    }
}
