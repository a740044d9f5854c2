/*
 * Precomputes cosine at evenly spaced angles over roughly [-π, π] and answers each query with the
 * sample nearest the argument, first removing whole turns from arguments outside that range. The
 * constructor fills every field once through BuildCosineTable, and EvaluateCosine only reads them
 * afterwards.
 */
namespace BrivaTia
{
    using System;

    public class CosineTable
    {
        private const double TwoPi = 6.283185307179586;
        private const double InverseTwoPi = 0.15915494309189535;
        private int center;
        private int tableRate;
        private double cutoff;
        private float[] table;

        /// <summary>
        /// With step s the table has 2 * Center entries, entry i holding cos((i - Center) * s); for
        /// s = 5E-05, Center = 62833, tablerate = 20000, and the entries span about -3.14165 to
        /// 3.1416.
        /// </summary>
        public static void BuildCosineTable(double solution, out float[] table, out int Center, out int tablerate, out double cutofflimit)
        {
            cutofflimit = 3.141592653589793;
            Center = (int)Math.Ceiling(3.141592653589793 / solution) + 1;
            tablerate = (int)Math.Round(1.0 / solution);
            int size = 2 * Center;
            table = new float[size];
            for (int i = 0; i < size; i++)
            {
                table[i] = (float)Math.Cos((i - Center) * solution);
            }
        }

        private CosineTable()
        {
        }

        public CosineTable(double solution)
        {
            CosineTable.BuildCosineTable(solution, out this.table, out this.center, out this.tableRate, out this.cutoff);
        }


        public float EvaluateCosine(double tocalculate)
        {
            int index;
            if ((tocalculate < -this.cutoff) || (tocalculate > this.cutoff))
            {
                // Whole turns are removed first: x = 10 loses 2 * 2π and becomes about -2.566, so
                // with the step above the index is 62833 - 51327 = 11506.
                index = this.center + (int)Math.Round(this.tableRate * (tocalculate - TwoPi * Math.Round(tocalculate * InverseTwoPi)));
            }
            else
            {
                // The index uses tableRate, the rounded reciprocal of the step; with the step
                // above, π maps to 62833 + 62832 = 125665, the last entry.
                index = this.center + (int)Math.Round(tocalculate * this.tableRate);
            }
            return this.table[index];
        }

        /// <summary>
        /// Samples ten million arguments in [-10, 10) and keeps the largest absolute difference
        /// from Math.Cos.
        /// </summary>
        private static void MeasureMaxError()
        {
            CosineTable val = new CosineTable(5E-05);
            double maxError = 0.0;
            Random rnd = new Random();
            for (int i = 0; i < 10000000; i++)
            {
                double tocalculate = (rnd.NextDouble() * 20.0) - 10.0;
                maxError = Math.Max(Math.Abs(Math.Cos(tocalculate) - val.EvaluateCosine(tocalculate)), maxError);
            }
        }
    }
}
