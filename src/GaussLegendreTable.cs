/*
 * Exposes the fixed three-, four-, five-, six- and eight-point rules as static node and weight
 * arrays, for callers that want raw arrays rather than an ISpectrumInfo object. Each NodesN and
 * WeightsN pair reads from a single instance created when the type initializes. The rule classes
 * return their static arrays directly, so every read hands out the same array objects, and a write
 * into one changes that rule for every later caller, including any QuadratureIntegrator built on
 * it.
 */
namespace BrivaTia
{
    internal class GaussLegendreTable
    {
        public static double[] Nodes3
        {
            get
            {
                return GaussLegendreTable.gauss3.Frequencies;
            }
        }


        public static double[] Weights3
        {
            get
            {
                return GaussLegendreTable.gauss3.Magnitudes;
            }
        }


        public static double[] Nodes4
        {
            get
            {
                return GaussLegendreTable.gauss4.Frequencies;
            }
        }


        public static double[] Weights4
        {
            get
            {
                return GaussLegendreTable.gauss4.Magnitudes;
            }
        }


        public static double[] Nodes5
        {
            get
            {
                return GaussLegendreTable.gauss5.Frequencies;
            }
        }


        public static double[] Weights5
        {
            get
            {
                return GaussLegendreTable.gauss5.Magnitudes;
            }
        }


        public static double[] Nodes6
        {
            get
            {
                return GaussLegendreTable.gauss6.Frequencies;
            }
        }


        public static double[] Weights6
        {
            get
            {
                return GaussLegendreTable.gauss6.Magnitudes;
            }
        }


        public static double[] Nodes8
        {
            get
            {
                return GaussLegendreTable.gauss8.Frequencies;
            }
        }


        public static double[] Weights8
        {
            get
            {
                return GaussLegendreTable.gauss8.Magnitudes;
            }
        }

        /// <summary>
        /// The rule classes keep no instance state, since all their data sits in static fields, so
        /// one instance per rule is enough.
        /// </summary>
        private static readonly GaussLegendre3 gauss3 = new GaussLegendre3();
        private static readonly GaussLegendre4 gauss4 = new GaussLegendre4();
        private static readonly GaussLegendre5 gauss5 = new GaussLegendre5();
        private static readonly GaussLegendre6 gauss6 = new GaussLegendre6();
        private static readonly GaussLegendre8 gauss8 = new GaussLegendre8();
    }
}
