/*
 * Returns the angle from one 2D vector to another as a Rotation2D in radians, covering a full turn
 * rather than only 0 to π.
 */
using System;


namespace BrivaTia
{
	public static class AngleExtensions
	{
		public static Rotation2D AngleTo(this Point2D vector, Point2D other)
		{
			var cosAlpha = Math.Acos(Math.Max(-1.0, Math.Min(1.0, vector * other / (vector.Length() * other.Length()))));
			
			//are we above or below?
			var xpr = vector.X*other.Y-vector.Y*other.X;
			
			var alpha = cosAlpha;
			// A cross product of zero or below turns angle a into 2π − a.
			if(xpr<=0.0)
				alpha = Math.PI*2-alpha;
			
			return new Rotation2D(alpha);
		}
	}
}
