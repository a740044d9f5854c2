using System;
using System.Collections.Generic;

namespace BrivaTia
{
    /// <summary>
    /// A set of points, such as the acoustic centres of the sections of one or more cabinets.
    /// </summary>
    public class PointSet
    {
        private readonly List<Point3> points = new List<Point3>();

        public void Add(Point3 point)
        {
            this.points.Add(point);
        }

        /// <summary>
        /// Adds all points of other.
        /// </summary>
        public void AddRange(PointSet other)
        {
            this.points.AddRange(other.points);
        }

        /// <summary>
        /// Lowest and highest z (vertical) coordinate of the points; both 0 for an empty set.
        /// </summary>
        public void GetHeightRange(out double minimum, out double maximum)
        {
            minimum = 0;
            maximum = 0;
            for (int i = 0; i < this.points.Count; i++)
            {
                double z = this.points[i].Z;
                if (i == 0 || z < minimum)
                {
                    minimum = z;
                }
                if (i == 0 || z > maximum)
                {
                    maximum = z;
                }
            }
        }
    }
}
