/*
 * Inverts a square matrix in place by Gauss-Jordan elimination that takes its pivots straight down
 * the diagonal with no row exchanges, and reports success as a bool.
 */
namespace BrivaTia
{
    public class MatrixInverter
    {
        public static bool InvertInPlace(ref double[,] test)
        {
            int size = test.GetLength(0);
            for (int pivot = 0; pivot < size; pivot++)
            {
                // The diagonal entry must be nonzero when its turn comes; {{0,1},{1,0}} returns
                // false at the first step, and a failing matrix is left partly transformed.
                if (test[pivot, pivot] == 0.0)
                {
                    return false;
                }
                test[pivot, pivot] = 1.0 / test[pivot, pivot];
                for (int row = 0; row < size; row++)
                {
                    if (row != pivot)
                    {
                        // The pivot column entry is replaced first, and the inner loop reads that
                        // new value, so each other row gets a[r,c] - a[r,p] * a[p,c] / a[p,p]
                        // while the pivot row is still unscaled. For that reason the pivot row
                        // must be scaled afterwards.
                        test[row, pivot] = -test[row, pivot] * test[pivot, pivot];
                        for (int column = 0; column < size; column++)
                        {
                            if (column != pivot)
                            {
                                test[row, column] = test[row, column] + (test[row, pivot] * test[pivot, column]);
                            }
                        }
                    }
                }
                for (int column = 0; column < size; column++)
                {
                    if (column != pivot)
                    {
                        test[pivot, column] = test[pivot, pivot] * test[pivot, column];
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// For {{1,2},{3,4}} the steps leave {{-2,1},{1.5,-0.5}}, which is its inverse.
        /// </summary>
        internal static void RunSample()
        {
            double[,] data = new double[,]
            {
                { 1.0, 2.0 },
                { 3.0, 4.0 }
            };
            MatrixInverter.InvertInPlace(ref data);
        }
    }
}
