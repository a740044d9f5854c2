namespace BrivaTia
{
  public static class ShapeExtensions
  {
    public static Plane TransformPlane(this IFrameOwner aTransform, Plane aPlane)
    {
      Point3D origin = aTransform.bb(Point3D.d());
      Point3D normalTip = aTransform.bb(aPlane.a);
      Point3D pointOnPlane = aTransform.bb(aPlane.a * aPlane.Distance);
      Point3D normal = normalTip - origin;
      // The distance is the projection of a transformed plane point on the new normal.
      double distance = pointOnPlane * normal;
      // The sign is flipped so that the distance stays non-negative, which keeps one
      // representation per plane.
      if (distance < 0.0)
      {
        distance = -distance;
        normal *= -1.0;
      }
      return new Plane(normal, distance);
    }

    public static Plane TransformPlaneNormal(this IFrameOwner aTransform, Plane aPlane)
    {
      Point3D origin = aTransform.ba(Point3D.d());
      Point3D normalTip = aTransform.ba(aPlane.a);
      Point3D pointOnPlane = aTransform.ba(aPlane.a * aPlane.Distance);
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
