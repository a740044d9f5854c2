/*
 * Supplies a fixed three-point rule on [0, 1] to QuadratureIntegrator through ISpectrumInfo:
 * Frequencies holds the sample positions, symmetric about 0.5, and Magnitudes the weights 5/18,
 * 4/9 and 5/18, which add to 1. Both getters return the shared static arrays themselves.
 */
namespace BrivaTia
{
    public class GaussLegendre3 : ISpectrumInfo
    {
        public int Count
        {
            get
            {
                return GaussLegendre3.nodes.Length;
            }
        }


        public double[] Frequencies
        {
            get
            {
                return GaussLegendre3.nodes;
            }
        }


        public double[] Magnitudes
        {
            get
            {
                return GaussLegendre3.weights;
            }
        }

        private static readonly double[] nodes = new double[] { 0.11270166, 0.5, 0.88729834 };
        private static readonly double[] weights = new double[] { 0.2777777777777778, 0.4444444444444444, 0.2777777777777778 };
    }
}
