/*
 * Supplies a five-point rule on [0, 1] through ISpectrumInfo. The middle sample at 0.5 carries the
 * largest weight, 0.28444444, and the weights add to 1, so QuadratureIntegrator's unscaled sum of
 * a constant function returns that constant.
 */
namespace BrivaTia
{
    public class GaussLegendre5 : ISpectrumInfo
    {
        public int Count
        {
            get
            {
                return GaussLegendre5.nodes.Length;
            }
        }


        public double[] Frequencies
        {
            get
            {
                return GaussLegendre5.nodes;
            }
        }


        public double[] Magnitudes
        {
            get
            {
                return GaussLegendre5.weights;
            }
        }

        private static readonly double[] nodes = new double[] { 0.04691008, 0.23076534, 0.5, 0.76923466, 0.95308992 };
        private static readonly double[] weights = new double[] { 0.11846344, 0.23931434, 0.28444444, 0.23931434, 0.11846344 };
    }
}
