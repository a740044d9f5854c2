using System;
using Xunit;

namespace BrivaTia.Tests
{
    /// <summary>
    /// Tests of the numeric helpers; each expected value below is worked out by hand.
    /// </summary>
    public class MathTests
    {
        [Fact]
        public void BesselFunctionGivesTheCircularPistonDirectivity()
        {
            // Difst409b uses 2 J(x) / x as the circular piston's directivity: 1 on axis, first null at 3.8317.
            Func<double, double> piston = x => 2 * BesselFunctions.BesselJ1(x) / x;
            Assert.Equal(1.0, piston(1e-4), 4);
            Assert.Equal(0.0, piston(3.8317), 4);
            Assert.Equal(0.0434727, BesselFunctions.BesselJ1(10.0), 5);   // asymptotic branch
            // J1 is odd, so J1(-x) must equal -J1(x) to 12 places.
            Assert.Equal(-BesselFunctions.BesselJ1(10.0), BesselFunctions.BesselJ1(-10.0), 12);
        }

        [Fact]
        public void MatrixInverterInvertsAndRefusesAZeroPivot()
        {
            // Determinant is 4·6 - 7·2 = 10, so the inverse is [[6, -7], [-2, 4]] / 10 = [[0.6,
            // -0.7], [-0.2, 0.4]].
            var m = new double[,] { { 4.0, 7.0 }, { 2.0, 6.0 } };
            Assert.True(MatrixInverter.InvertInPlace(ref m));
            Assert.Equal(0.6, m[0, 0], 12);
            Assert.Equal(-0.7, m[0, 1], 12);
            Assert.Equal(-0.2, m[1, 0], 12);
            Assert.Equal(0.4, m[1, 1], 12);

            // This matrix has determinant -1, so the expected false rests on the zero in the first
            // pivot position.
            var singular = new double[,] { { 0.0, 1.0 }, { 1.0, 0.0 } };
            Assert.False(MatrixInverter.InvertInPlace(ref singular));
        }

        [Fact]
        public void TrigTablesLookUpInsideAndReduceOutsideOneTurn()
        {
            var sine = new SineTable(0.001);
            var cosine = new CosineTable(0.001);
            // 0.5 lies inside one turn and 7.5 lies past 2π ≈ 6.2832, so both the direct lookup
            // and the reduction are checked.
            foreach (var x in new[] { 0.5, 7.5 })
            {
                Assert.Equal(Math.Sin(x), sine.EvaluateSine(x), 0.001);
                Assert.Equal(Math.Cos(x), cosine.EvaluateCosine(x), 0.001);
            }
        }

        [Fact]
        public void PrecisionToleranceScalesWithTheLargerMagnitude()
        {
            // At about 1234, a difference of 0.08 (≈6.5E-05 relative) passes and 0.2 (≈1.6E-04)
            // fails.
            Assert.True(1234.5.AlmostEquals(1234.58));
            Assert.False(1234.5.AlmostEquals(1234.7));
            // Near zero the limit is absolute and lies between 1E-05 and 1E-03.
            Assert.True(0.0.AlmostEquals(0.00001));
            Assert.False(0.0.AlmostEquals(0.001));
        }
    }
}
