/*
 * Finds the point on a ray from start along direction that lies as far from origin as target does,
 * solving the triangle origin-start-hit with the law of sines, and returns Point2D.Distance of
 * that point and target, both taken relative to origin.
 */
using System;


namespace BrivaTia
{
	public static class SegmentGeometry
	{
		public static double SegmentDistance(Point2D origin, Point2D start, Point2D direction, Point2D target)
		{
			double targetDistance = (target - origin).Length();
			double startDistance = (start - origin).Length();
			if (startDistance < 1e-07)
				return Point2D.Distance(direction, target - origin);
			
			Point2D toOrigin = origin - start;
			double cosAngle = direction * toOrigin / (direction.Length() * toOrigin.Length());
			if (cosAngle > 1.0)
				cosAngle = 1.0;
			double angleAtStart = Math.Acos(cosAngle);
			if (angleAtStart < 1e-07)
				return Point2D.Distance(direction, target - origin);
			
			// Example: origin (0,0), start (1,0), direction (0,1), target (0,2): angleAtStart π/2,
			// angleAtHit π/6, angleAtOrigin π/3, travel √3, hit (1, √3), which is 2 from origin.
			double angleAtHit = Math.Asin(startDistance * Math.Sin(angleAtStart) / targetDistance);
			double angleAtOrigin = Math.PI - angleAtStart - angleAtHit;
			double travel = Math.Sin(angleAtOrigin) * targetDistance / Math.Sin(angleAtStart);
			Point2D hit = start + direction.Normalized() * travel;
			
			return Point2D.Distance(hit - origin, target - origin);
		}
	}
}
