/*
 * Computes the axis-aligned box around a set of 3D points. The constructor rejects a null or empty
 * sequence, seeds every minimum with double.MaxValue and every maximum with double.MinValue, then
 * widens all six bounds in one pass over the points.
 */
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

      // Any() enumerates the sequence once before the foreach enumerates it again, so a lazily
      // generated sequence is walked twice.
      if (!points.Any<Point3D>())
        throw new ArgumentException("There must be at least one point to create a BoundingBox3D instance from.");
      
      MinX = double.MaxValue;
      MaxX = double.MinValue;
      MinY = double.MaxValue;
      MaxY = double.MinValue;
      MinZ = double.MaxValue;
      MaxZ = double.MinValue;

      // The first point sets every bound because it beats both seeds; e.g. the single point
      // (1,2,3) gives a box of zero size at (1,2,3).
      foreach (Point3D point in points)
      {
        MinX = Math.Min(MinX, point.X);
        MaxX = Math.Max(MaxX, point.X);
        MinY = Math.Min(MinY, point.Y);
        MaxY = Math.Max(MaxY, point.Y);
        MinZ = Math.Min(MinZ, point.Z);
        MaxZ = Math.Max(MaxZ, point.Z);
      }
    }

		#endregion
  }
}
