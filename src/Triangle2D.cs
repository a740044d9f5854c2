/*
 * Holds exactly three 2D vertices, computes the area with the shoelace formula, raises Changed
 * when the vertices are replaced or one indexed vertex changes, and reads and writes the vertices
 * to an archive. Vertices throws unless given three points, and the indexer accepts only 0 to 2.
 * RegisterType pairs the parameterless constructor with the type name and version 1.0, and Apply
 * then fills the existing array.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace BrivaTia
{
  public class Triangle2D : INamed, IFilterSink, IFilterSource, IDeserializable
  {
    #region Private Member Variables

    private Point2D[] points;

    #endregion

    #region Constructors

    public Triangle2D()
    {
      // Starts from three zero points, so the indexer and Apply always have a three-slot array.
      points = new Point2D[3];
      for (int i = 0; i < 3; i++)
      {
        points[i] = new Point2D(0.0, 0.0);
      }
    }

    public Triangle2D(Triangle2D copyFrom) {
      Metadata = new CloneContext();
      // The new array is separate from the source's, so later index assignments on either triangle
      // do not affect the other.
      points = new Point2D[3];
      for (int i = 0; i < 3; i++)
      {
        points[i] = copyFrom[i];
      }
    }

    public Triangle2D(Point2D[] aPoints)
    {
      Metadata = new CloneContext();
      // Goes through the Vertices setter, so input without exactly three points throws here.
      Vertices = aPoints;
    }

    #endregion

    #region Public Properties

    public double Area
    {
      get
      {
        // This is half the absolute cross product. For (0,0), (4,0), (0,3) the terms are 0 + 0 + 0
        // + 4·3 = 12, so the area is 6. Collinear points give 0.
        return 0.5 * 
          Math.Abs(-points[1].Y * points[2].X + points[0].Y * (-points[1].X + points[2].X) + 
          points[0].X * (points[1].Y - points[2].Y) + points[1].X * points[2].Y);
      }
    }

    public IEnumerable<Point2D> Vertices
    {
      set
      {
        // ToArray copies the input, so later changes to the caller's collection do not reach the
        // triangle. The event fires even when the new points equal the old ones.
        Point2D[] array = value.ToArray();
        if (array.Length != 3)
          throw new Exception("A Triangle2D must have three points.");
        points = array;
        ChangeNotifier.UseAction(TriangleChanged);
      }
      get
      {
        // Returns the internal array itself, not a copy.
        return points;
      }
    }

    [System.Runtime.CompilerServices.IndexerName("c")]
    public Point2D this[int i]
    {
      set
      {
        if (i < 0 || i > 2)
          throw new ArgumentOutOfRangeException();
        // Only a differing X or Y stores the point and raises Changed.
        if (value.X != points[i].X || value.Y != points[i].Y)
        {
          points[i] = value;
          ChangeNotifier.UseAction(TriangleChanged);
        }
      }
      get
      {
        if (i < 0 || i > 2)
          throw new ArgumentOutOfRangeException();
        return points[i];
      }
    }

    #endregion

    #region Persistence Members

    public CloneContext Metadata { get; } = new CloneContext();

    public string Title
    {
      get { return TriangleNames.FullTypeName; }
    }

    public Version Owner
    {
      get { return TriangleNames.Descriptor; }
    }

    public void Apply(IArchive archive, ConfigKey prefix, ILoadContext context)
    {
      // Reads into the existing array in place, which relies on it having three slots, as every
      // constructor ensures. No Changed event is raised.
      Serializer.ReadPoints(archive, prefix + TriangleNames.ShortName, this.points);
    }

    public void Attach(IArchive archive, ConfigKey prefix, ISaveContext context)
    {
      Serializer.WritePoints(archive, prefix + TriangleNames.ShortName, points);
    }
    #endregion

    #region Events

    private event Action TriangleChanged;

    public event Action Changed
    {
      add
      {
        TriangleChanged += value;
      }
      remove
      {
        TriangleChanged -= value;
      }
    }
    #endregion

    private static IDeserializable Create()
    {
      return new Triangle2D();
    }

    internal static void RegisterType()
    {
      SerializationHelper.RegisterCreator(
        TriangleNames.FullTypeName, TriangleNames.Descriptor, new Factory(Create));
    }

    static class TriangleNames
    {
      public const string FullTypeName = "S4.Geometry.Triangle2D";

      public const string ShortName = "Triangle2D";

      public static Version Descriptor
      {
        get
        {
          return descriptor;
        }
      }

      private static readonly Version descriptor = new Version(1, 0);
    }
  }
}
