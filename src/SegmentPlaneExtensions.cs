/*
 * Intersects line segments with planes using each endpoint's signed distance, n·p − d.
 * IntersectSegment reports the case through a Slope out value and returns a real point only for
 * Steep. The other methods wrap it with the receiver swapped or with a nullable result.
 * CrossesPlane checks only for a sign change.
 */
namespace BrivaTia
{
  public static class SegmentPlaneExtensions
  {
    public static Point3D IntersectSegment(this LineSegment aSegment, Plane aPlane, out Slope aResult)
    {
      double startDistance = aPlane.Normal.DotProduct(aSegment.Start) - aPlane.Distance;
      double endDistance = aPlane.Normal.DotProduct(aSegment.End) - aPlane.Distance;
      // When both endpoints lie on the plane, the result is Gentle with a zero point, not an
      // intersection point.
      if (startDistance == 0.0 && endDistance == 0.0)
      {
        aResult = Slope.Gentle;
        return Point3D.Zero();
      }
      // Equal nonzero distances mean the segment runs parallel to the plane. Checking here also
      // keeps the division below from dividing by zero.
      if (startDistance == endDistance)
      {
        aResult = Slope.Flat;
        return Point3D.Zero();
      }
      // t is where the distance reaches zero along the segment; e.g. distances 2 and -6 give t =
      // 2/8 = 0.25. A t outside [0,1] means the line meets the plane beyond an endpoint.
      double t = startDistance / (startDistance - endDistance);
      if (t >= 0.0 && t <= 1.0)
      {
        aResult = Slope.Steep;
        return aSegment.PointAt(t);
      }
      aResult = Slope.Flat;
      return Point3D.Zero();
    }

    public static bool CrossesPlane(this Plane aPlane, Point3D aFirst, Point3D aSecond)
    {
      double firstDistance = aPlane.Normal.DotProduct(aFirst) - aPlane.Distance;
      double secondDistance = aPlane.Normal.DotProduct(aSecond) - aPlane.Distance;
      // A product ≤ 0 means the signs differ or a point lies on the plane, so touching counts as
      // crossing.
      return firstDistance * secondDistance <= 0.0;
    }

    public static Point3D IntersectPlane(this Plane aPlane, LineSegment aSegment, out Slope aResult)
    {
      return IntersectSegment(aSegment, aPlane, out aResult);
    }

    public static Point3D? FindIntersection(this LineSegment aSegment, Plane aPlane)
    {
      Slope result;
      Point3D point = IntersectSegment(aSegment, aPlane, out result);
      // Only Steep yields a point; Gentle and Flat both give null.
      if (result == Slope.Steep)
        return point;
      return null;
    }

    public static Point3D? FindIntersectionOrNull(this Plane aPlane, LineSegment aSegment)
    {
      return FindIntersection(aSegment, aPlane);
    }
  }
}
