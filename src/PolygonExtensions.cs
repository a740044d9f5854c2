/*
 * Extensions on Polygon for its bounding rectangle, its closed edge list and an even-odd
 * point-in-polygon test. IsPointInside draws a segment from the point to a spot offset from a
 * corner of the GetBounds rectangle and counts its crossings with the segments from Edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaTia
{
	public static class PolygonExtensions
	{
		public static bool IsPointInside(this Polygon polygon, Point2D point)
		{
			Rectangle boundary = GetBounds(polygon);
			LineSegment2D ray = new LineSegment2D(point, boundary.Target + new Point2D(21.0, 31.0));
			List<LineSegment2D> sides = Edges(polygon).ToList();
			int intersections = 0;
			Point2D intersectionPoint = Point2D.Zero();
			foreach (var side in sides)
			{
				if (ray.TryIntersect(side, ref intersectionPoint))
					intersections++;
			}
			// An odd crossing count means inside; an empty polygon has no edges, so it gives 0 and
			// false.
			return intersections % 2 != 0;
		}
		
		public static Rectangle GetBounds(this Polygon polygon)
		{
			var min_x = double.MaxValue;
			var min_y = double.MaxValue;
			var max_x = double.MinValue;
			var max_y = double.MinValue;
			
			// With no vertices the loop is skipped and the rectangle keeps MaxValue minimums and
			// MinValue maximums.
			for (int i = 0; i < polygon.Count; i++)
			{
				min_x = Math.Min(min_x, polygon[i].X);
				min_y = Math.Min(min_y, polygon[i].Y);
				max_x = Math.Max(max_x, polygon[i].X);
				max_y = Math.Max(max_y, polygon[i].Y);
			}
			return new Rectangle(new Point2D(min_x, min_y), new Point2D(max_x, max_y));
		}
		
		public static IEnumerable<LineSegment2D> Edges(this Polygon polygon)
		{
			for(int index = 0; index < polygon.Count; ++index)
			{
				// The modulo closes the ring: with three vertices the edges are 0–1, 1–2 and 2–0.
				yield return new LineSegment2D(polygon[index], polygon[(index+1) % polygon.Count]);
			}
		}
	}
}
