/*
 * Fits seven weighting coefficients by least squares over a hard-coded table of measurement
 * points, then uses them to fill result rows from a job configuration file. FitCoefficients turns
 * each table point into Q basis values through ComputeBasis. It builds normal equations weighted
 * by 1 / Cost, inverts them in place with InvertMatrix and writes the coefficients as bare
 * doubles. ReadJobConfig reads a binary job description and such a coefficient file, builds one
 * MeasurementPoint from them and evaluates the same basis to produce up to eight ResultRow
 * entries. The term order in ComputeBasis must match the coefficient order in the file.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia
{
    public class CoefficientFitter
    {
        /// <summary>
        /// Number of basis terms and coefficients; ComputeBasis fills this many, FitCoefficients
        /// writes this many doubles and ReadJobConfig reads this many back, so all three change
        /// together.
        /// </summary>
        private const int Q = 7;

        /// <summary>
        /// Parses job file fp1 into a single MeasurementPoint and reads Q coefficients from fp2. It
        /// returns the result rows plus the two strings that close the job file.
        /// </summary>
        public static void ReadJobConfig(string fp1, string fp2, out List<ResultRow> siElements1, out string strRem1, out string strRem2)
        {
            ByteBuffer chinBinStream = new ByteBuffer();
            byte[] heapObjects;

            FileStore2.TryReadAllBytes(fp1, out heapObjects);
            chinBinStream.Load(heapObjects);
            chinBinStream.ReadInt32();
            chinBinStream.ReadInt32();
            // big becomes the point's Rating and loudspeaker its Width in the constructor call
            // below.
            int big = chinBinStream.ReadInt32();
            int loudspeaker = chinBinStream.ReadInt32();
            // Each entry reads at least two integers, so a count above the file's byte length
            // cannot be valid; rejecting it keeps a corrupt value from sizing the arrays.
            if (loudspeaker < 0 || loudspeaker > heapObjects.Length)
            {
                throw new FormatException("Invalid loudspeaker count in job configuration.");
            }
            // Each entry is read as two integers then a string, so the stream reaches the trailer
            // fields that follow.
            int[] ids = new int[loudspeaker];
            int[] maxPower = new int[loudspeaker];
            string[] left = new string[loudspeaker];
            for (int i = 0; i < loudspeaker; i++)
            {
                ids[i] = chinBinStream.ReadInt32();
                maxPower[i] = chinBinStream.ReadInt32();
                left[i] = chinBinStream.ReadString();
            }
            int length = chinBinStream.ReadInt32();
            int depth = chinBinStream.ReadInt32();
            int throughput = chinBinStream.ReadInt32();
            double maxPower4 = chinBinStream.ReadDouble();
            double divisor = chinBinStream.ReadDouble();
            double speedOfSound = 340.0;
            // Example: maxPower4 = 4.879 and divisor = 1 give 4 * 4.879 / 340 * 1000 ≈ 57.4. A
            // divisor of zero gives infinity or NaN under double arithmetic, not an exception.
            double t_DeltaL = 4.0 * maxPower4 / (divisor) / (speedOfSound) * 1000;
            strRem1 = chinBinStream.ReadString();
            strRem2 = chinBinStream.ReadString();

            // The MeasurementPoint constructor divides its speed argument by 1000, so t_DeltaL is
            // scaled down by 1000 again inside the point. The depth is divided without truncation,
            // so 103500 gives 103.5.
            MeasurementPoint dan = new MeasurementPoint(0, big, loudspeaker, length, depth / 1000.0, throughput, t_DeltaL, 4, 0.0, 0.0, 0);
            // The same buffer is reloaded with the coefficient file, which holds the Q doubles
            // FitCoefficients writes, in basis order.
            FileStore2.TryReadAllBytes(fp2, out heapObjects);
            chinBinStream.Load(heapObjects);
            double[] coeffs = new double[Q];
            for (int i = 0; i < coeffs.Length; i++)
            {
                coeffs[i] = chinBinStream.ReadDouble();
            }

            // Fixed factors: double4 and floatSt scale the error term, double3 the value and
            // float1 the total.
            double double4 = 0.2;  //Zusatzverluste
            double float1 = 1.0;
            double double3 = 1.1;  //Luftdämpfung
            double floatSt = 1.3;

            siElements1 = new List<ResultRow>();
            // At most eight rows, fewer when the file lists fewer speakers; a count of zero gives
            // an empty list.
            int maxRows = 8;
            if (loudspeaker < maxRows) { maxRows = loudspeaker; }
            int iPnt;

            // Rows are numbered from 1, so the divisor iPnt below is never zero.
            for (iPnt = 1; iPnt <= maxRows; iPnt++)
            {
                ResultRow siel = new ResultRow();
                double[] basis;
                // dan does not change inside the loop, so every row gets the same basis and raw
                // prediction; rows differ only through iPnt.
                ComputeBasis(dan, out basis);
                siel.Index = iPnt;
                for (int i2 = 0; i2 < coeffs.Length; i2++)
                {
                    // ResultRow is a struct whose fields start at zero, so Value accumulates the
                    // dot product from 0.
                    siel.Value += coeffs[i2] * basis[i2];
                }
                // Raising predictions below 1.0 means the final Value is never below 4.4 / iPnt
                // after the 1.1 factor.
                if (siel.Value < 1.0) siel.Value = 1.0;
                // Example: a raw prediction of 10 in row 2 gives 4 * 10 / 2 = 20, then 22 after
                // double3.
                siel.Value = 4.0 * siel.Value / iPnt;
                // Example: Width 60, Length 362, Throughput 5000 give 108.6 * 0.2 = 21.72, then
                // 28.236 after floatSt.
                siel.Error = dan.Width * dan.Length * dan.Throughput / 1000000.0 * double4;
                siel.Value *= double3;
                siel.Error *= floatSt;
                // Index * (Index + 1) / 2 is integer division but exact, as the product of
                // consecutive integers is even; row 3 gives 6, so Total = 6 * (Value + Error).
                siel.Total = siel.Index * (siel.Index + 1) / 2 * float1 * (siel.Value + siel.Error);
                siElements1.Add(siel);
            }

        }

        /// <summary>
        /// The coefficient path is the one FitCoefficients writes, so that file must exist before
        /// this runs; the results are not kept.
        /// </summary>
        internal static void RunDefaultJob()
        {
            string fp = @"C:\JobConfig_Ls60_Ar362_26k_5s.dat";
            string fp1 = @"C:\RemoteCoeffs.dat";
            List<ResultRow> siElements1 = new List<ResultRow>();
            string strRem1, strRem2;
            ReadJobConfig(fp, fp1, out siElements1, out strRem1, out strRem2);
        }

        /// <summary>
        /// Inverts a square matrix in place by Gauss-Jordan exchange steps, pivoting on each
        /// diagonal element in turn without row swaps. It returns false as soon as a pivot is
        /// exactly zero, leaving amn partly transformed. Only GetLength(0) is read, so the caller
        /// must pass a square matrix.
        /// </summary>
        internal static bool InvertMatrix(ref double[,] amn)
        {
            int ii, col;
            int Ord = amn.GetLength(0), Lauf;

            for (Lauf = 0; Lauf < Ord; Lauf++)
            {
                double Max = amn[Lauf, Lauf];
                if (Max == 0)
                {
                    return false;
                }
                // Order matters: the pivot becomes its reciprocal, the pivot column is scaled by
                // its negative, the other entries are updated from that column, and the pivot row
                // is scaled last. That way each update still sees the old row values.
                amn[Lauf, Lauf] = 1 / amn[Lauf, Lauf];
                for (ii = 0; ii < Ord; ii++)
                {
                    if (ii != Lauf)
                    {
                        amn[ii, Lauf] *= -amn[Lauf, Lauf];
                        for (col = 0; col < Ord; col++)
                        {
                            if (col != Lauf)
                            {
                                amn[ii, col] = amn[ii, col] + amn[ii, Lauf] * amn[Lauf, col];

                            }
                        }
                    }
                }
                for (int o = 0; o < Ord; o++)
                {
                    if (o != Lauf)
                    {
                        amn[Lauf, o] = amn[Lauf, Lauf] * amn[Lauf, o];
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Tracing [[1,2],[3,4]] through InvertMatrix: the first step gives [[1,2],[-3,-2]], the
        /// second [[-2,1],[1.5,-0.5]], which is the exact inverse.
        /// </summary>
        internal static void TestInvert()
        {
            double[,] a = new double[, ] { { 1, 2 }, { 3, 4 } };
            InvertMatrix(ref a);

        }

        /// <summary>
        /// Arguments follow the MeasurementPoint constructor order. The ninth value, Cost, is both
        /// the target the fit reproduces and its weight divisor, so each entry needs a nonzero
        /// Cost. Depth is passed as given here, whereas ReadJobConfig divides its file value by
        /// 1000 first.
        /// </summary>
        internal static List<MeasurementPoint> BuildMeasurementTable()
        {
            List<MeasurementPoint> siElements1 = new List<MeasurementPoint>();

            siElements1.Add(new MeasurementPoint(191, 204, 60, 362, 103, 5000, 57.4, 4, 116.3, 22, 2));
            siElements1.Add(new MeasurementPoint(192, 204, 60, 362, 026, 5000, 57.4, 4, 039.0, 24, 2));
            siElements1.Add(new MeasurementPoint(193, 204, 60, 362, 412, 5000, 57.4, 4, 431.0, 22, 2));
            siElements1.Add(new MeasurementPoint(198, 204, 60, 362, 052, 5000, 57.4, 4, 065.0, 23, 2));
            siElements1.Add(new MeasurementPoint(199, 204, 60, 362, 206, 5000, 57.4, 4, 221.0, 22, 2));
            siElements1.Add(new MeasurementPoint(200, 204, 60, 362, 103, 4500, 57.4, 4, 104.0, 20, 2));
            siElements1.Add(new MeasurementPoint(201, 204, 60, 362, 103, 4000, 57.4, 4, 092.0, 18, 2));
            siElements1.Add(new MeasurementPoint(202, 204, 60, 362, 103, 3500, 57.4, 4, 080.0, 16, 2));
            siElements1.Add(new MeasurementPoint(203, 204, 60, 362, 103, 3000, 57.4, 4, 067.0, 14, 1));
            siElements1.Add(new MeasurementPoint(204, 204, 60, 362, 103, 2500, 57.4, 4, 055.0, 12, 1));
            siElements1.Add(new MeasurementPoint(205, 204, 60, 362, 103, 2000, 57.4, 4, 043.0, 9, 1));
            siElements1.Add(new MeasurementPoint(209, 204, 50, 362, 124, 2000, 57.4, 4, 043.0, 8, 1));
            siElements1.Add(new MeasurementPoint(210, 204, 40, 362, 155, 2000, 57.4, 4, 041.0, 6, 1));
            siElements1.Add(new MeasurementPoint(211, 204, 30, 362, 206, 2000, 57.4, 4, 042.0, 5, 1));
            siElements1.Add(new MeasurementPoint(212, 204, 20, 362, 309, 2000, 57.4, 4, 042.0, 3, 1));
            siElements1.Add(new MeasurementPoint(213, 204, 10, 362, 618, 2000, 57.4, 4, 047.0, 2, 1));
            siElements1.Add(new MeasurementPoint(214, 204, 60, 288, 103, 2000, 57.4, 4, 037.0, 7, 1));
            siElements1.Add(new MeasurementPoint(215, 204, 60, 160, 103, 2000, 57.4, 4, 022.0, 4, 1));
            siElements1.Add(new MeasurementPoint(216, 204, 60, 132, 103, 2000, 57.4, 4, 021.0, 3, 1));
            siElements1.Add(new MeasurementPoint(217, 204, 60, 080, 103, 2000, 57.4, 4, 016.0, 2, 1));
            siElements1.Add(new MeasurementPoint(218, 204, 60, 064, 103, 2000, 57.4, 4, 013.0, 2, 1));
            siElements1.Add(new MeasurementPoint(219, 204, 60, 016, 103, 2000, 57.4, 4, 009.0, 1, 1));
            siElements1.Add(new MeasurementPoint(220, 204, 60, 008, 103, 2000, 57.4, 4, 009.0, 1, 1));
            siElements1.Add(new MeasurementPoint(221, 204, 60, 004, 103, 2000, 57.4, 4, 008.0, 1, 1));
            siElements1.Add(new MeasurementPoint(222, 204, 60, 002, 103, 2000, 57.4, 4, 008.0, 1, 1));
            siElements1.Add(new MeasurementPoint(223, 204, 60, 001, 103, 2000, 57.4, 4, 008.0, 1, 1));

            siElements1.Add(new MeasurementPoint(233, 204, 60, 362, 103, 3000, 57.4, 4, 067.38, 14, 2));
            siElements1.Add(new MeasurementPoint(234, 204, 50, 362, 103, 3000, 57.4, 4, 057.95, 12, 2));
            siElements1.Add(new MeasurementPoint(235, 204, 40, 362, 103, 3000, 57.4, 4, 045.07, 9, 1));
            siElements1.Add(new MeasurementPoint(236, 204, 30, 362, 103, 3000, 57.4, 4, 035.37, 7, 1));
            siElements1.Add(new MeasurementPoint(237, 204, 20, 362, 103, 3000, 57.4, 4, 023.18, 5, 1));
            siElements1.Add(new MeasurementPoint(238, 204, 12, 362, 103, 3000, 57.4, 4, 014.02, 3, 1));

            siElements1.Add(new MeasurementPoint(174, 1746, 189, 711, 6, 1810, 20, 4, 64, 140, 2));
            siElements1.Add(new MeasurementPoint(175, 1746, 189, 711, 25, 1810, 20, 4, 189, 140, 2));
            siElements1.Add(new MeasurementPoint(176, 1746, 189, 711, 103, 1810, 20, 4, 665, 140, 2));
            siElements1.Add(new MeasurementPoint(181, 1746, 189, 303, 6, 1810, 20, 4, 32, 33, 1));
            siElements1.Add(new MeasurementPoint(182, 1746, 189, 100, 6, 1810, 20, 4, 11, 7, 0));
            siElements1.Add(new MeasurementPoint(258, 102, 32, 152, 107, 3430, 57.6, 4, 22.72, 3.98, 0.7));
            siElements1.Add(new MeasurementPoint(260, 102, 28, 152, 107, 3430, 57.6, 4, 18.23, 3.1, 0.7));
            siElements1.Add(new MeasurementPoint(262, 102, 24, 152, 107, 3430, 57.6, 4, 15.8, 2.566666666666667, 0.6833333333333333));
            siElements1.Add(new MeasurementPoint(263, 102, 32, 259, 107, 3430, 57.6, 4, 32.87, 5.816666666666666, 1.1666666666666667));
            siElements1.Add(new MeasurementPoint(264, 102, 32, 196, 107, 3430, 57.6, 4, 27.18, 4.383333333333334, 0.8833333333333333));
            siElements1.Add(new MeasurementPoint(265, 102, 32, 196, 430, 3430, 57.6, 4, 102.33, 4.516666666666667, 0.8833333333333333));
            siElements1.Add(new MeasurementPoint(266, 102, 32, 196, 027, 3430, 57.6, 4, 08.6, 4.516666666666667, 0.8833333333333333));
            siElements1.Add(new MeasurementPoint(267, 102, 32, 196, 107, 3000, 57.6, 4, 23.516666666666666, 3.7666666666666666, 0.8));
            siElements1.Add(new MeasurementPoint(268, 102, 32, 196, 107, 4000, 57.6, 4, 32.1, 5.45, 0.9833333333333333));

            siElements1.Add(new MeasurementPoint(271, 280, 123, 204, 05, 0880, 22.9, 4, 05.1, 4.6, 0.4));
            siElements1.Add(new MeasurementPoint(272, 280, 123, 204, 38, 0880, 22.9, 4, 22.966666666666665, 4.716666666666667, 0.4166666666666667));
            siElements1.Add(new MeasurementPoint(273, 280, 123, 485, 38, 0880, 22.9, 4, 48.4, 10.233333333333333, 1.0166666666666666));
            siElements1.Add(new MeasurementPoint(274, 280, 12, 256, 98, 0880, 22.9, 4, 6.6, 0.5666666666666667, 0.5333333333333333));
            siElements1.Add(new MeasurementPoint(275, 280, 24, 256, 98, 0880, 22.9, 4, 13.033333333333333, 1.1333333333333333, 0.5166666666666667));
            siElements1.Add(new MeasurementPoint(276, 280, 40, 256, 29, 0800, 22.9, 4, 6.433333333333334, 1.6, 0.5166666666666667));
            siElements1.Add(new MeasurementPoint(277, 280, 60, 288, 20, 0750, 22.9, 4, 7.233333333333333, 2.65, 0.55));
            siElements1.Add(new MeasurementPoint(278, 280, 60, 588, 79, 1500, 22.9, 4, 96.28333333333333, 11.033333333333333, 1.4333333333333333));
            siElements1.Add(new MeasurementPoint(279, 280, 123, 204, 153, 0880, 22.9, 4, 88.7, 4.416666666666667, 0.43333333333333335));
            siElements1.Add(new MeasurementPoint(296, 1682, 994, 128, 10, 4550, 61.2, 4, 128.08333333333334, 118.01666666666667, 0.7));
            siElements1.Add(new MeasurementPoint(297, 1682, 994, 128, 38, 4550, 61.2, 4, 303.15, 116.93333333333334, 0.7166666666666667));
            return siElements1;
        }

        /// <summary>
        /// Berechnung der Luftverlust-Ausbreitungsfunktionen
        /// </summary>
        /// <param name="RM1">Kamer-Parameter, die für die Luftverlust-Anteile maßgebend sind</param>
        /// <param name="Tg">Ausbreitungsfunktion</param>
        internal static void ComputeBasis(MeasurementPoint RM1, out double[] Tg)
        {
            Tg = new double[Q];

            // Constant term, so coefficient 0 acts as an intercept.
            Tg[0] = 1;
            // Width * Depth * Efficiency / 1000 is shared by the first three terms. For Width 60,
            // Depth 103, Throughput 5000 and speed 57.4, Efficiency ≈ 87108, so the factor is
            // about 538,328 before multiplying by Length.
            Tg[1] = RM1.Width * RM1.Depth * RM1.Efficiency / (double)1000 * RM1.Length;
            // Math.Log10 of a zero Rating gives negative infinity and of a negative one NaN; every
            // table entry has a positive Rating.
            Tg[2] = RM1.Width * RM1.Depth * RM1.Efficiency / (double)1000 * System.Math.Log10(RM1.Rating);
            Tg[3] = RM1.Width * RM1.Depth * RM1.Efficiency / (double)1000;
            Tg[4] = RM1.Width * RM1.Length;       //luftdämpfung
            Tg[5] = RM1.Width * System.Math.Log10(RM1.Rating);
            Tg[6] = RM1.Width;
        }

        /// <summary>
        /// Minimising the sum of (Cost - prediction)^2 / Cost gives normal equations A x = s, with
        /// A = Σ basis·basisᵀ / Cost and s = Σ basis · Cost / Cost = Σ basis, which is exactly what
        /// the loop accumulates.
        /// </summary>
        internal static void FitCoefficients()
        {
            List<MeasurementPoint> siElements1 = BuildMeasurementTable();
            double[] basis;
            double[] sums = new double[Q];
            double[,] a = new double[Q, Q];
            foreach (MeasurementPoint m1 in siElements1)
            {
                ComputeBasis(m1, out basis);
                for (int j = 0; j < Q; j++)
                {
                    sums[j] += basis[j];
                    for (int i = 0; i < Q; i++)
                    {
                        a[j, i] += basis[j] * basis[i] / m1.Cost;
                    }
                }

            }
            // A is symmetric, so its inverse is too; that is why the loop below may read a[j, i]
            // where the product of inverse and sums would use a[i, j].
            InvertMatrix(ref a);
            double[] coefficients;
            coefficients = new double[Q];
            for (int i = 0; i < sums.Length; i++)
            {
                for (int j = 0; j < Q; j++)
                {
                    coefficients[i] += a[j, i] * sums[j];
                }
            }

            // Fehler becomes the root-mean-square absolute residual and Fehlerpro the
            // root-mean-square relative residual over all points.
            double Fehler = 0, Fehlerpro = 0;
            double[] predicted = new double[siElements1.Count];
            for (int i = 0; i < siElements1.Count; i++)
            {
                ComputeBasis(siElements1[i], out basis);

                for (int j = 0; j < Q; j++)
                {
                    predicted[i] += coefficients[j] * basis[j];
                }

                Fehlerpro += System.Math.Pow((siElements1[i].Cost - predicted[i]) / siElements1[i].Cost, 2);
                Fehler += System.Math.Pow(siElements1[i].Cost - predicted[i], 2);


            }
            Fehler = System.Math.Sqrt(Fehler / siElements1.Count);
            Fehlerpro = System.Math.Sqrt(Fehlerpro / siElements1.Count);

            // Coefficients are stored as Q consecutive doubles with no header, the layout
            // ReadJobConfig reads back.
            ByteBuffer chouBinStream = new ByteBuffer();
            for (int i = 0; i < coefficients.Length; i++)
            {
                chouBinStream.WriteDouble(coefficients[i]);
            }
            byte[] ur = chouBinStream.ToArray();
            FileStore2.WriteAllBytes("C:\\RemoteCoeffs.dat", ur);



        }

        public CoefficientFitter()
        {
        }

        /// <summary>
        /// Speed is stored divided by 1000, so the constructor argument and the field differ by
        /// that factor.
        /// </summary>
        internal struct MeasurementPoint
        {
            public int Id;
            public int Rating;
            public int Width;
            public int Length;
            public double Depth;
            public int Throughput;
            public double Speed;
            public int Passes;
            public double Cost;
            public double Loss;
            public double Margin;

            public MeasurementPoint(int id, int rating, int width, int length, double depth, int throughput, double speed, int passes, double cost, double loss, double margin)
            {
                Id = id;
                Rating = rating;
                Width = width;
                Length = length;
                Depth = depth;
                Throughput = throughput;
                Speed = speed / 1000.0;
                Passes = passes;
                Cost = cost;
                Loss = loss;
                Margin = margin;
            }

            /// <summary>
            /// Double division of Throughput by the scaled Speed: 5000 with speed 57.4 gives 5000 /
            /// 0.0574 ≈ 87108. A Speed of zero yields infinity, not an exception.
            /// </summary>
            public double Efficiency
            {
                get
                {
                    return Throughput / Speed;
                }
            }
        }

        /// <summary>
        /// Index counts from 1; Value is the scaled prediction, Error the scaled size term, and
        /// Total their sum times the triangular number of Index.
        /// </summary>
        public struct ResultRow
        {
            public int Index;
            public double Value;
            public double Error;
            public double Total;
        }
    }
}
