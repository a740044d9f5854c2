using System;

namespace BrivaTia
{
    /// <summary>
    /// Band means of the power of an interpolated level curve (see Optimizer).
    /// </summary>
    public static class Fitter
    {
        /// <summary>
        /// Mean power over lower..upper Hz; the range is taken on the position axis and split at
        /// the source band frequencies, where the curve has its nodes.
        /// </summary>
        public static double MeanPower(Optimizer quadrature, double[] sourceFrequencies, double lower, double upper)
        {
            double from = Scaling.ToPosition(lower);
            double to = Scaling.ToPosition(upper);
            if (to < from)
            {
                double swap = from;
                from = to;
                to = swap;
            }
            if (to - from <= 0)
            {
                return quadrature.Power(from);
            }
            double sum = 0;
            double start = from;
            for (int i = 0; i < sourceFrequencies.Length; i++)
            {
                double node = Scaling.ToPosition(sourceFrequencies[i]);
                if (node > start && node < to)
                {
                    sum = sum + quadrature.Integrate(start, node);
                    start = node;
                }
            }
            sum = sum + quadrature.Integrate(start, to);
            return sum / (to - from);
        }

        /// <summary>
        /// result[i] = mean power between edges[i] and edges[i + 1] Hz.
        /// </summary>
        public static void MeanPowers(Optimizer quadrature, double[] sourceFrequencies, double[] edges, double[] result)
        {
            for (int i = 0; i < result.Length && i + 1 < edges.Length; i++)
            {
                result[i] = MeanPower(quadrature, sourceFrequencies, edges[i], edges[i + 1]);
            }
        }
    }
}
