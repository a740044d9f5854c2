using System;

namespace BrivaTia
{
	/// <summary>
	/// A mutable position (x, y, z) in metres. A rotation applied to Components() moves this
	/// vector.
	/// </summary>
	public class PositionVector : VectorRecord
	{
		public PositionVector()
		{
		}

		public PositionVector(double x, double y, double z)
		{
			this.Set(x, y, z);
		}

		/// <summary>
		/// Euclidean norm: (3, 4, 0) gives 5.
		/// </summary>
		public double Length
		{
			get
			{
				return Math.Sqrt(this.components[0] * this.components[0] + this.components[1] * this.components[1] + this.components[2] * this.components[2]);
			}
		}

		/// <summary>
		/// Returns an independent copy. The operators below also return new vectors and leave their
		/// operands unchanged, unlike a rotation applied through Components().
		/// </summary>
		public PositionVector Clone()
		{
			return new PositionVector(this.components[0], this.components[1], this.components[2]);
		}

		public static PositionVector operator +(PositionVector a, PositionVector b)
		{
			return new PositionVector(a[0] + b[0], a[1] + b[1], a[2] + b[2]);
		}

		public static PositionVector operator -(PositionVector a, PositionVector b)
		{
			return new PositionVector(a[0] - b[0], a[1] - b[1], a[2] - b[2]);
		}

		public static PositionVector operator -(PositionVector a)
		{
			return new PositionVector(-a[0], -a[1], -a[2]);
		}

		public static PositionVector operator *(PositionVector a, double factor)
		{
			return new PositionVector(a[0] * factor, a[1] * factor, a[2] * factor);
		}
	}
}
