using System;

namespace BrivaTia
{
	/// <summary>
	/// A mutable orientation (horizontal, vertical, rotation) in radians.
	/// </summary>
	public class AngleVector : VectorRecord
	{
		public AngleVector()
		{
		}

		public AngleVector(double horizontal, double vertical, double rotation)
		{
			this.Set(horizontal, vertical, rotation);
		}

		public AngleVector Clone()
		{
			return new AngleVector(this.components[0], this.components[1], this.components[2]);
		}

		/// <summary>
		/// The rotation that turns by these three angles.
		/// </summary>
		public Rotation3D ToRotation()
		{
			return new Rotation3D(this.components[0], this.components[1], this.components[2]);
		}
	}
}
