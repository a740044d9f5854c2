/*
 * Supplies a four-point rule on [0, 1] through ISpectrumInfo; the positions pair up symmetrically
 * about 0.5, for example 0.06943184 with 0.93056816, and the eight-place weights add to 1. Count
 * is taken from the position array, so both arrays must keep the same length.
 */
namespace BrivaTia
{
    public class GaussLegendre4 : ISpectrumInfo
    {
        public int Count
        {
            get
            {
                return GaussLegendre4.nodes.Length;
            }
        }


        public double[] Frequencies
        {
            get
            {
                return GaussLegendre4.nodes;
            }
        }


        public double[] Magnitudes
        {
            get
            {
                return GaussLegendre4.weights;
            }
        }

        private static readonly double[] nodes = new double[] { 0.06943184, 0.33000948, 0.66999052, 0.93056816 };
        private static readonly double[] weights = new double[] { 0.17392742, 0.32607258, 0.32607258, 0.17392742 };
    }
}
