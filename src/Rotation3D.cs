using System;

namespace BrivaTia
{
    /// <summary>
    /// A rotation given by three angles in radians, in the order of AngleVector: horizontal (about
    /// the vertical z axis), vertical (tilt about the x axis; positive aims the -y main axis up)
    /// and rotation (roll about the y axis). Transform turns a vector from the rotated (local)
    /// frame into the outer frame, or back when inverse is set.
    /// </summary>
    public class Rotation3D
    {
        private readonly double[,] matrix = new double[3, 3];

        public Rotation3D()
        {
            this.SetAngles(0.0, 0.0, 0.0);
        }

        public Rotation3D(double horizontal, double vertical, double rotation)
        {
            this.SetAngles(horizontal, vertical, rotation);
        }

        public Rotation3D(double[] angles)
        {
            this.SetAngles(angles[0], angles[1], angles[2]);
        }

        public void SetAngles(double horizontal, double vertical, double rotation)
        {
            double ch = Math.Cos(horizontal);
            double sh = Math.Sin(horizontal);
            double cv = Math.Cos(vertical);
            double sv = Math.Sin(vertical);
            double cr = Math.Cos(rotation);
            double sr = Math.Sin(rotation);
            double[,] turn = { { ch, -sh, 0 }, { sh, ch, 0 }, { 0, 0, 1 } };
            double[,] tilt = { { 1, 0, 0 }, { 0, cv, sv }, { 0, -sv, cv } };
            double[,] roll = { { cr, 0, sr }, { 0, 1, 0 }, { -sr, 0, cr } };
            double[,] product = Multiply(Multiply(turn, tilt), roll);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    this.matrix[i, j] = product[i, j];
                }
            }
        }

        public void SetFrom(Rotation3D other)
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    this.matrix[i, j] = other.matrix[i, j];
                }
            }
        }

        /// <summary>
        /// Turns the first three components of vector in place.
        /// </summary>
        public void Transform(double[] vector, bool inverse)
        {
            double x = vector[0];
            double y = vector[1];
            double z = vector[2];
            for (int i = 0; i < 3; i++)
            {
                if (inverse)
                {
                    vector[i] = this.matrix[0, i] * x + this.matrix[1, i] * y + this.matrix[2, i] * z;
                }
                else
                {
                    vector[i] = this.matrix[i, 0] * x + this.matrix[i, 1] * y + this.matrix[i, 2] * z;
                }
            }
        }

        private static double[,] Multiply(double[,] left, double[,] right)
        {
            double[,] result = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        sum = sum + left[i, k] * right[k, j];
                    }
                    result[i, j] = sum;
                }
            }
            return result;
        }
    }
}
