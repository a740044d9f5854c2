using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaTia
{
  public class BoundingBox3D
  {
    #region Properties

    public double MinX
    {
			private set;
			get;
		}

		public double MaxX
		{
			private set;
			get;
		}

		public double MinY
		{
			private set;
			get;
		}

		public double MaxY
		{
			private set;
			get;
		}

		public double MinZ
		{
			private set;
			get;
		}

		public double MaxZ
		{
			private set;
			get;
		}

    #endregion

    #region Constructors

    public BoundingBox3D(IEnumerable<Point3D> points)
    {
      Guard.ThrowIfNullNamed(points, nameof(points));

      // At least one point is required; otherwise the extremes would stay at their sentinel
      // values.
      if (!points.Any<Point3D>())
        throw new ArgumentException("There must be at least one point to create a BoundingBox3D instance from.");
      
      // The sentinels are replaced by the first point, so a single point gives a zero-size box.
      MinX = double.MaxValue;
      MaxX = double.MinValue;
      MinY = double.MaxValue;
      MaxY = double.MinValue;
      MinZ = double.MaxValue;
      MaxZ = double.MinValue;

      foreach (Point3D point in points)
      {
        MinX = Math.Min(MinX, point.a);
        MaxX = Math.Max(MaxX, point.a);
        MinY = Math.Min(MinY, point.b);
        MaxY = Math.Max(MaxY, point.b);
        MinZ = Math.Min(MinZ, point.c);
        MaxZ = Math.Max(MaxZ, point.c);
      }
    }

		#endregion
  }
}
