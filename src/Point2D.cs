using System;

namespace BrivaTia
{
	/// <summary>
	/// An immutable point or vector in the plane. The product of two points is their dot product.
	/// </summary>
	public struct Point2D
	{
		readonly double _x, _y;

		public Point2D(double x, double y)
		{
			_x = x;
			_y = y;
		}

		public double X { get { return _x; } }

		public double Y { get { return _y; } }

		/// <summary>
		/// Component 0 is X and 1 is Y.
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
					default:
						throw new IndexOutOfRangeException("A 2D point has only the components 0 and 1.");
				}
			}
		}

		public double LengthSquared { get { return _x * _x + _y * _y; } }

		public static Point2D Zero()
		{
			return new Point2D(0.0, 0.0);
		}

		public Point2D WithX(double x)
		{
			return new Point2D(x, _y);
		}

		public Point2D WithY(double y)
		{
			return new Point2D(_x, y);
		}

		public double Length()
		{
			return Math.Sqrt(this.LengthSquared);
		}

		/// <summary>
		/// A zero vector has no direction and comes back unchanged.
		/// </summary>
		public Point2D Normalized()
		{
			double length = this.Length();
			if (length == 0.0)
				return this;
			return new Point2D(_x / length, _y / length);
		}

		public static double Distance(Point2D a, Point2D b)
		{
			return (a - b).Length();
		}

		public static Point2D operator +(Point2D a, Point2D b)
		{
			return new Point2D(a._x + b._x, a._y + b._y);
		}

		public static Point2D operator -(Point2D a, Point2D b)
		{
			return new Point2D(a._x - b._x, a._y - b._y);
		}

		public static Point2D operator -(Point2D a)
		{
			return new Point2D(-a._x, -a._y);
		}

		public static double operator *(Point2D a, Point2D b)
		{
			return a._x * b._x + a._y * b._y;
		}

		public static Point2D operator *(Point2D a, double factor)
		{
			return new Point2D(a._x * factor, a._y * factor);
		}

		public override string ToString()
		{
			return "(" + _x + ", " + _y + ")";
		}
	}
}
