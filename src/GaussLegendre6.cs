/*
 * Supplies a six-point rule on [0, 1] through ISpectrumInfo. The positions come in pairs that add
 * to 1, such as 0.38069041 and 0.61930959, and the eight-place weights add to 1 within rounding in
 * the last digit, about 2E-08.
 */
namespace BrivaTia
{
    public class GaussLegendre6 : ISpectrumInfo
    {
        public int Count
        {
            get
            {
                return GaussLegendre6.nodes.Length;
            }
        }


        public double[] Frequencies
        {
            get
            {
                return GaussLegendre6.nodes;
            }
        }


        public double[] Magnitudes
        {
            get
            {
                return GaussLegendre6.weights;
            }
        }

        private static readonly double[] nodes = new double[] { 0.03376524, 0.16939531, 0.38069041, 0.6193095900000001, 0.83060469, 0.96623476 };
        private static readonly double[] weights = new double[] { 0.08566225, 0.18038079, 0.23395697, 0.23395697, 0.18038079, 0.08566225 };
    }
}
