/*
 * Compares doubles to a number of significant digits, measured against the larger decimal order of
 * magnitude of the two values.
 */
using System;

namespace BrivaTia
{
    public static class Precision
    {
        private const Int32 DefaultPrecision = 5;
        public static Boolean AlmostEquals(this Double a, Double b, Int32 precision = DefaultPrecision)
        {
            var order = Order(a);
            var orderB = Order(b);
            order = Math.Max(order, orderB);
            // For a = 100, b = 100.005 and precision 5: order 2 gives tolerance 10^(2+1-5) = 0.01,
            // and the difference of 0.005 passes.
            var precisionFactor = Math.Pow(10, order + 1 - precision);
            var difference = Math.Abs(a - b);
            return difference <= precisionFactor;
        }
        private static Int32 Order(Double x)
        {
            var x1 = Math.Abs(x);
            // Zero and values below Double.Epsilon get order 0, since Log10 of zero is negative
            // infinity.
            if (x1 < Double.Epsilon)
            {
                return 0;
            }
            var y = Math.Floor(Math.Log10(x1));
            return (Int32)y;
        }
    }
}
