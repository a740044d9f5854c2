/*
 * Carries directions and planar frames through a transform. Vectors are mapped by transforming the
 * tip and the origin and subtracting, so a pure shift cancels out. TransformVector uses
 * ReadChannel and TransformNormal uses ReadAll. MapFrame sends a frame's local origin and unit X
 * and Y points to world and then through the transform, and rebuilds the plane from them.
 * WithOrigin keeps the axes and moves the origin. ProjectSegment projects both endpoints into 2D.
 */
namespace BrivaTia
{
  public static class TransformExtensions
  {
    public static Point3D TransformVector(this IChannelReader aTransform, Point3D aVector)
    {
      // If ReadChannel only shifts by (5,0,0), then (1,0,0) maps to (6,0,0) and zero maps to
      // (5,0,0), leaving (1,0,0).
      return aTransform.ReadChannel(aVector) - aTransform.ReadChannel(Point3D.Zero());
    }

    public static Point3D TransformNormal(this IChannelReader aTransform, Point3D aNormal)
    {
      return aTransform.ReadAll(aNormal) - aTransform.ReadAll(Point3D.Zero());
    }

    public static PlaneWithCoordinateSystem MapFrame(this IChannelReader aTransform, PlaneWithCoordinateSystem aFrame)
    {
      Point2D localOrigin = Point2D.Zero();
      Point2D localY = new Point2D(0.0, 1.0);
      Point2D localX = new Point2D(1.0, 0.0);
      Point3D origin = aTransform.ReadChannel(aFrame.MapToWorld(localOrigin));
      // Each axis is a difference of mapped points, so it picks up any scaling the transform
      // applies.
      Point3D yAxis = aTransform.ReadChannel(aFrame.MapToWorld(localY)) - origin;
      Point3D xAxis = aTransform.ReadChannel(aFrame.MapToWorld(localX)) - origin;
      Plane plane = new Plane(origin, xAxis, yAxis);
      return new PlaneWithCoordinateSystem(plane, origin, xAxis, yAxis);
    }

    public static PlaneWithCoordinateSystem WithOrigin(this PlaneWithCoordinateSystem aFrame, Point3D aOrigin)
    {
      Point2D localOrigin = Point2D.Zero();
      Point2D localY = new Point2D(0.0, 1.0);
      Point2D localX = new Point2D(1.0, 0.0);
      Point3D origin = aFrame.MapToWorld(localOrigin);
      Point3D yAxis = aFrame.MapToWorld(localY) - origin;
      Point3D xAxis = aFrame.MapToWorld(localX) - origin;
      // The axes come from aFrame unchanged and only the origin is replaced, so the new plane is
      // parallel to the old one and passes through aOrigin.
      Plane plane = new Plane(aOrigin, xAxis, yAxis);
      return new PlaneWithCoordinateSystem(plane, aOrigin, xAxis, yAxis);
    }

    public static LineSegment2D ProjectSegment(this PlaneWithCoordinateSystem aFrame, LineSegment aSegment)
    {
      return new LineSegment2D(aFrame.ProjectPoint(aSegment.Start), aFrame.ProjectPoint(aSegment.End));
    }
  }
}
