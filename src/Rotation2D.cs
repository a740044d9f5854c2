using System;
using System.Numerics;

namespace BrivaTia
{
	/// <summary>
	/// The point mapping of <see cref="Rotation2D"/> (the <see cref="IPresetEditor"/> part).
	/// </summary>
	public partial class Rotation2D
	{
		/// <summary>
		/// Rotates the point by Angle (counter-clockwise), as the complex product point·phasor.
		/// </summary>
		public Point2D Update(Point2D point)
		{
			Complex rotated = new Complex(point.X, point.Y) * phasor;
			return new Point2D(rotated.Real, rotated.Imaginary);
		}

		/// <summary>
		/// Undoes Update: rotates the point by -Angle, so Replace(Update(p)) gives p back.
		/// </summary>
		public Point2D Replace(Point2D point)
		{
			Complex rotated = new Complex(point.X, point.Y) * Complex.Conjugate(phasor);
			return new Point2D(rotated.Real, rotated.Imaginary);
		}
	}
}
