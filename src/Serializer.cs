using System;
using System.Collections.Generic;

namespace BrivaTia
{
	/// <summary>
	/// Stores geometry points in an <see cref="IArchive"/>. A point is kept under its key as one
	/// array of doubles (x, y or x, y, z); a sequence of points is kept as one flat array of their
	/// coordinates in order. The read methods return false when the key holds no such data.
	/// </summary>
	public static class Serializer
	{
		public static bool ReadPoint(IArchive archive, ConfigKey key, out Point2D point)
		{
			double[] values = ReadValues(archive, key);
			if (values == null || values.Length < 2)
			{
				point = default(Point2D);
				return false;
			}
			point = new Point2D(values[0], values[1]);
			return true;
		}

		public static bool ReadPoint(IArchive archive, ConfigKey key, out Point3D point)
		{
			double[] values = ReadValues(archive, key);
			if (values == null || values.Length < 3)
			{
				point = default(Point3D);
				return false;
			}
			point = new Point3D(values[0], values[1], values[2]);
			return true;
		}

		public static void WritePoint(IArchive archive, ConfigKey key, Point2D point)
		{
			archive.PutValue(key, new double[] { point.X, point.Y });
		}

		public static void WritePoint(IArchive archive, ConfigKey key, Point3D point)
		{
			archive.PutValue(key, new double[] { point.X, point.Y, point.Z });
		}

		/// <summary>
		/// Fills the given array in place; a stored sequence of another length fills only the
		/// common part and returns false.
		/// </summary>
		public static bool ReadPoints(IArchive archive, ConfigKey key, Point3D[] target)
		{
			double[] values = ReadValues(archive, key);
			if (values == null)
				return false;
			int count = values.Length / 3;
			for (int index = 0; index < count && index < target.Length; index++)
				target[index] = new Point3D(values[3 * index], values[3 * index + 1], values[3 * index + 2]);
			return count == target.Length;
		}

		/// <summary>
		/// Fills the given array in place; a stored sequence of another length fills only the
		/// common part and returns false.
		/// </summary>
		public static bool ReadPoints(IArchive archive, ConfigKey key, Point2D[] target)
		{
			double[] values = ReadValues(archive, key);
			if (values == null)
				return false;
			return Fill(values, target) == target.Length;
		}

		/// <summary>
		/// Returns a new array with all stored points, or an empty one when nothing is stored.
		/// </summary>
		public static bool ReadPoints(IArchive archive, ConfigKey key, out Point2D[] points)
		{
			double[] values = ReadValues(archive, key);
			if (values == null)
			{
				points = new Point2D[0];
				return false;
			}
			points = new Point2D[values.Length / 2];
			Fill(values, points);
			return true;
		}

		public static void WritePoints(IArchive archive, ConfigKey key, Point3D[] points)
		{
			if (points == null)
			{
				archive.PutValue(key, (double[])null);
				return;
			}
			double[] values = new double[3 * points.Length];
			for (int index = 0; index < points.Length; index++)
			{
				values[3 * index] = points[index].X;
				values[3 * index + 1] = points[index].Y;
				values[3 * index + 2] = points[index].Z;
			}
			archive.PutValue(key, values);
		}

		public static void WritePoints(IArchive archive, ConfigKey key, Point2D[] points)
		{
			if (points == null)
			{
				archive.PutValue(key, (double[])null);
				return;
			}
			double[] values = new double[2 * points.Length];
			for (int index = 0; index < points.Length; index++)
			{
				values[2 * index] = points[index].X;
				values[2 * index + 1] = points[index].Y;
			}
			archive.PutValue(key, values);
		}

		/// <summary>
		/// Replaces the list's contents by the stored points; when nothing is stored the list is
		/// left as it is and false is returned.
		/// </summary>
		public static bool ReadList(IArchive archive, ConfigKey key, List<Point2D> points)
		{
			Point2D[] stored;
			if (!ReadPoints(archive, key, out stored))
				return false;
			points.Clear();
			points.AddRange(stored);
			return true;
		}

		public static void WriteList(IArchive archive, ConfigKey key, List<Point2D> points)
		{
			WritePoints(archive, key, points == null ? null : points.ToArray());
		}

		/// <summary>
		/// Copies the stored (x, y) pairs into target as far as both reach; returns the stored count.
		/// </summary>
		private static int Fill(double[] values, Point2D[] target)
		{
			int count = values.Length / 2;
			for (int index = 0; index < count && index < target.Length; index++)
				target[index] = new Point2D(values[2 * index], values[2 * index + 1]);
			return count;
		}

		/// <summary>
		/// A missing key and a stored null both read as null.
		/// </summary>
		private static double[] ReadValues(IArchive archive, ConfigKey key)
		{
			double[] values;
			archive.GetValue(key, out values, null);
			return values;
		}
	}
}
