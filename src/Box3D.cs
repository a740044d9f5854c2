/*
 * Stores a box as two corner points and raises Changed when a corner setter stores a point that
 * differs from the current one. Apply and Attach read and write both corners to an archive under
 * keys made from the prefix plus a fixed corner name. RegisterType pairs a factory that makes a
 * zero-sized box with the type name and version 1.0. Apply writes the fields directly, so loading
 * raises no event.
 */
using System;

namespace BrivaTia
{
  /// <summary>
  /// boundary box
  /// </summary>
  public class Box3D : INamed, IFilterSink, IFilterSource, IDeserializable
  {
    /// <summary>
    /// Nothing orders the corners, so either one may hold the larger coordinates.
    /// </summary>
    private Point3D bottomLowerLeftField;
    private Point3D topUpperRightField;
    /// <summary>
    /// The field initializer runs for both constructors, so a copy gets its own metadata object
    /// rather than the source's.
    /// </summary>
    private readonly CloneContext metadata = new CloneContext();
    
    public Box3D()
    {
      this.bottomLowerLeftField = new Point3D(0.0, 0.0, 0.0);
      this.topUpperRightField = new Point3D(0.0, 0.0, 0.0);
    }

    /// <summary>
    /// Copies only the two corners. copyFrom must not be null, and handlers subscribed to the
    /// source's Changed are not carried over.
    /// </summary>
    public Box3D(Box3D copyFrom)
    {
      this.bottomLowerLeftField = copyFrom.bottomLowerLeftField;
      this.topUpperRightField = copyFrom.topUpperRightField;
    }

    public Point3D BottomLowerLeft
    {
      // X, Y and Z are compared exactly and the setter returns early when all three match, so
      // assigning an equal point raises nothing; 1.0 against 1.0000001 still counts as a change.
      set
      {
        double num1 = this.bottomLowerLeftField.X;
        double x = value.X;
        if (num1 == x)
        {
          double num2 = this.bottomLowerLeftField.Y;
          double y = value.Y;
          if (num2 == y && this.bottomLowerLeftField.Z == value.Z)
            return;
        }
        this.bottomLowerLeftField = value;
        // The handlers are passed on only after the field is stored, so they see the new corner.
        ChangeNotifier.UseAction(this.BoxChanged);
      }
      get
      {
        return this.bottomLowerLeftField;
      }
    }

    public Point3D TopUpperRight
    {
      set
      {
        double num1 = this.topUpperRightField.X;
        double x = value.X;
        if (num1 == x)
        {
          double num2 = this.topUpperRightField.Y;
          double y = value.Y;
          if (num2 == y && this.topUpperRightField.Z == value.Z)
            return;
        }
        this.topUpperRightField = value;
        ChangeNotifier.UseAction(this.BoxChanged);
      }
      get
      {
        return this.topUpperRightField;
      }
    }
    #region Persistence Members

    public CloneContext Metadata
    {
      get
      {
        return this.metadata;
      }
    }

    public string Title
    {
      get
      {
        return Box3D.BoxNames.FullTypeName;
      }
    }

    public Version Owner
    {
      get
      {
        return Box3D.BoxNames.Descriptor;
      }
    }

    /// <summary>
    /// Reads straight into the fields and bypasses the setters, so no Changed event is raised while
    /// loading.
    /// </summary>
    public void Apply(IArchive archive, ConfigKey prefix, ILoadContext context)
    {
      Serializer.ReadPoint(archive, prefix + Box3D.BoxNames.BottomLowerLeftName, out this.bottomLowerLeftField);
      Serializer.ReadPoint(archive, prefix + Box3D.BoxNames.TopUpperRightName, out this.topUpperRightField);
    }

    /// <summary>
    /// Uses the same prefix-plus-name keys that Apply reads, so the two methods must keep matching
    /// names.
    /// </summary>
    public void Attach(IArchive archive, ConfigKey prefix, ISaveContext context)
    {
      Serializer.WritePoint(archive, prefix + Box3D.BoxNames.BottomLowerLeftName, this.bottomLowerLeftField);
      Serializer.WritePoint(archive, prefix + Box3D.BoxNames.TopUpperRightName, this.topUpperRightField);
    }
    #endregion

    /// <summary>
    /// This is the backing delegate for Changed. The setters pass this delegate to ChangeNotifier,
    /// and the public event only forwards add and remove.
    /// </summary>
    private event Action BoxChanged;

    public event Action Changed
    {
      add
      {
        this.BoxChanged += value;
      }
      remove
      {
        this.BoxChanged -= value;
      }
    }

    private static IDeserializable Create()
    {
      return new Box3D();
    }

    internal static void RegisterType()
    {
      SerializationHelper.RegisterCreator(Box3D.BoxNames.FullTypeName, Box3D.BoxNames.Descriptor, new Factory(Box3D.Create));
    }

    private static class BoxNames
    {
      public const string FullTypeName = "S4.Geometry.Box";
      public const string BottomLowerLeftName = "BottomLowerLeft";
      public const string TopUpperRightName = "TopUpperRight";

      public static Version Descriptor
      {
        get
        {
          return BoxNames.descriptor;
        }
      }

      private static readonly Version descriptor = new Version(1, 0);
    }
  }
}
