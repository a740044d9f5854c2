/*
 * Tests whether a point lies in a 2D triangle through its barycentric coordinates s and t; a
 * zero-area triangle always gives false.
 */
namespace BrivaTia
{
	public static class TriangleHitTest
	{
		public static bool Contains(this Triangle2D triangle, Point2D point)
		{
			double area = 0.5 * (-triangle[1].Y * triangle[2].X + triangle[0].Y * (-triangle[1].X + triangle[2].X) + triangle[0].X * (triangle[1].Y - triangle[2].Y) + triangle[1].X * triangle[2].Y);
			if (area == 0.0)
				return false;
			
			double s = 0.5 / area * (triangle[0].Y * triangle[2].X - triangle[0].X * triangle[2].Y + (triangle[2].Y - triangle[0].Y) * point.X + (triangle[0].X - triangle[2].X) * point.Y);
			double t = 0.5 / area * (triangle[0].X * triangle[1].Y - triangle[0].Y * triangle[1].X + (triangle[0].Y - triangle[1].Y) * point.X + (triangle[1].X - triangle[0].X) * point.Y);
			
			// Edges count as inside. Example: vertices (0,0), (1,0), (0,1), point (0.25, 0.25):
			// area 0.5, s = t = 0.25, 1 − s − t = 0.5, so true.
			return s >= 0.0 && t >= 0.0 && 1.0 - s - t >= 0.0;
		}
	}
}
