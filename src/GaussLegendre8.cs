/*
 * Supplies an eight-point rule on [0, 1] through ISpectrumInfo, with positions and weights given
 * to about sixteen digits. The positions pair up about 0.5, each pair shares a weight, and the
 * weights add to 1 within about 1E-15. Both getters return the shared static arrays.
 */
namespace BrivaTia
{
    public class GaussLegendre8 : ISpectrumInfo
    {
        public int Count
        {
            get
            {
                return GaussLegendre8.nodes.Length;
            }
        }


        public double[] Frequencies
        {
            get
            {
                return GaussLegendre8.nodes;
            }
        }


        public double[] Magnitudes
        {
            get
            {
                return GaussLegendre8.weights;
            }
        }

        private static readonly double[] nodes = new double[] { 0.019855071751232023, 0.10166676129318652, 0.2372337950418355, 0.408282678752175, 0.5917173212478251, 0.7627662049581645, 0.8983332387068135, 0.980144928248768 };
        private static readonly double[] weights = new double[] { 0.050614268145188, 0.111190517226687, 0.1568533229389435, 0.181341891689181, 0.181341891689181, 0.1568533229389435, 0.111190517226687, 0.050614268145188 };
    }
}
