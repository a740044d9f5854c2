/*
 * Approximates an integral of an IScalar over [a, b] by a weighted sum of samples taken where an
 * ISpectrumInfo rule places them on [0, 1], stretched onto [a, b]. Both public methods share Sum
 * and differ only in the final scaling.
 */
namespace BrivaTia
{
    using System;

    public class QuadratureIntegrator
    {
        private readonly IScalar function;
        private readonly ISpectrumInfo scheme;

        public QuadratureIntegrator(IScalar functionparams, ISpectrumInfo quadraturescheme)
        {
            // Either argument null throws ArgumentNullException, which does not name the
            // parameter.
            if ((functionparams == null) || (quadraturescheme == null))
            {
                throw new ArgumentNullException();
            }
            this.function = functionparams;
            this.scheme = quadraturescheme;
        }


        /// <summary>
        /// With the three-point rule, x squared on [0, 2] gives a sum of about 1.33333, times 2 =
        /// 2.66667; a == b yields 0.
        /// </summary>
        public double Integrate(double a, double b)
        {
            if (a > b)
            {
                throw new ArgumentException();
            }
            return (this.Sum(a, b) * (b - a));
        }


        /// <summary>
        /// Leaves out the (b - a) factor; with weights that add to 1 this is the mean of the
        /// function over [a, b].
        /// </summary>
        public double IntegrateUnitInterval(double a, double b)
        {
            if (a > b)
            {
                throw new ArgumentException();
            }
            return this.Sum(a, b);
        }

        private double Sum(double a, double b)
        {
            double num = b - a;
            double num2 = 0.0;
            for (int i = 0; i < this.scheme.Count; i++)
            {
                // The sample position is a + (b - a) * node, so node 0.5 on [2, 6] evaluates the
                // function at 4.
                num2 += this.scheme.Magnitudes[i] * this.function.Scale(a + (num * this.scheme.Frequencies[i]));
            }
            return num2;
        }
    }
}
