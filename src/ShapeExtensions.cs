/*
 * Maps a plane through an IFrameOwner. It transforms the origin, the normal's tip and the point
 * n·d, takes the new normal as tip minus mapped origin, and takes the distance as that normal
 * dotted with the mapped point. The two methods differ only in calling ReadChannel or ReadAll.
 */
namespace BrivaTia
{
  public static class ShapeExtensions
  {
    public static Plane TransformPlane(this IFrameOwner aTransform, Plane aPlane)
    {
      Point3D origin = aTransform.ReadChannel(Point3D.Zero());
      Point3D normalTip = aTransform.ReadChannel(aPlane.Normal);
      Point3D pointOnPlane = aTransform.ReadChannel(aPlane.Normal * aPlane.Distance);
      Point3D normal = normalTip - origin;
      double distance = pointOnPlane * normal;
      // A negative distance is flipped together with the normal, so the result always has distance
      // ≥ 0; e.g. normal (0,0,-1) with -3 becomes (0,0,1) with 3.
      if (distance < 0.0)
      {
        distance = -distance;
        normal *= -1.0;
      }
      return new Plane(normal, distance);
    }

    public static Plane TransformPlaneNormal(this IFrameOwner aTransform, Plane aPlane)
    {
      Point3D origin = aTransform.ReadAll(Point3D.Zero());
      Point3D normalTip = aTransform.ReadAll(aPlane.Normal);
      Point3D pointOnPlane = aTransform.ReadAll(aPlane.Normal * aPlane.Distance);
      Point3D normal = normalTip - origin;
      double distance = pointOnPlane * normal;
      if (distance < 0.0)
      {
        distance = -distance;
        normal *= -1.0;
      }
      return new Plane(normal, distance);
    }
  }
}
