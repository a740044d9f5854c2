/*
 * Holds an immutable point or vector in space whose fields are set only in the constructor, so
 * every With, arithmetic and normalizing call returns a new value and leaves the original
 * untouched. Lengths, dot products and cross products are computed from the three components on
 * each call.
 */
using System;

namespace BrivaTia
{
	/// <summary>
	/// An immutable point or vector in space; the default value is the origin. The product of two
	/// points is their dot product.
	/// </summary>
	public struct Point3D
	{
		readonly double _x, _y, _z;

		public Point3D(double x, double y, double z)
		{
			_x = x;
			_y = y;
			_z = z;
		}

		public double X { get { return _x; } }

		public double Y { get { return _y; } }

		public double Z { get { return _z; } }

		/// <summary>
		/// Component 0 is X, 1 is Y and 2 is Z.
		/// </summary>
		public double this[int index]
		{
			get
			{
				switch (index)
				{
					case 0:
						return _x;
					case 1:
						return _y;
					case 2:
						return _z;
					default:
						throw new IndexOutOfRangeException("A 3D point has only the components 0 to 2.");
				}
			}
		}

		/// <summary>
		/// Recomputed on every read; for example (3, 0, 4) gives sqrt(9 + 0 + 16) = 5.
		/// </summary>
		public double LengthXYZ { get { return Math.Sqrt(_x * _x + _y * _y + _z * _z); } }

		public static Point3D Zero()
		{
			return new Point3D(0.0, 0.0, 0.0);
		}

		public Point3D WithX(double x)
		{
			return new Point3D(x, _y, _z);
		}

		public Point3D WithY(double y)
		{
			return new Point3D(_x, y, _z);
		}

		public Point3D WithZ(double z)
		{
			return new Point3D(_x, _y, z);
		}

		/// <summary>
		/// A zero vector has no direction and comes back unchanged.
		/// </summary>
		public Point3D Normalized()
		{
			double length = this.LengthXYZ;
			// The exact zero test keeps the division below from producing NaN components.
			if (length == 0.0)
				return this;
			// Each component is divided by the length, so (3, 0, 4) becomes (0.6, 0, 0.8).
			return new Point3D(_x / length, _y / length, _z / length);
		}

		public Point3D CrossProduct(Point3D other)
		{
			// Uses the right-hand rule, so X cross Y, that is (1, 0, 0) with (0, 1, 0), gives (0,
			// 0, 1), and swapping the operands negates the result.
			return new Point3D(
				_y * other._z - _z * other._y,
				_z * other._x - _x * other._z,
				_x * other._y - _y * other._x);
		}

		public double DotProduct(Point3D other)
		{
			return _x * other._x + _y * other._y + _z * other._z;
		}

		public static Point3D operator +(Point3D a, Point3D b)
		{
			return new Point3D(a._x + b._x, a._y + b._y, a._z + b._z);
		}

		public static Point3D operator -(Point3D a, Point3D b)
		{
			return new Point3D(a._x - b._x, a._y - b._y, a._z - b._z);
		}

		public static Point3D operator -(Point3D a)
		{
			return new Point3D(-a._x, -a._y, -a._z);
		}

		public static double operator *(Point3D a, Point3D b)
		{
			return a.DotProduct(b);
		}

		public static Point3D operator *(Point3D a, double factor)
		{
			return new Point3D(a._x * factor, a._y * factor, a._z * factor);
		}

		/// <summary>
		/// Mirrors the operator above, so the factor may stand on either side.
		/// </summary>
		public static Point3D operator *(double factor, Point3D a)
		{
			return new Point3D(a._x * factor, a._y * factor, a._z * factor);
		}

		public override string ToString()
		{
			return "(" + _x + ", " + _y + ", " + _z + ")";
		}
	}
}
