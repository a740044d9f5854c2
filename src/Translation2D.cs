/*
 * Stores a 2D offset, applies it to points by adding or subtracting it, and raises Changed when a
 * mutator changes the offset. Offset, OffsetX and OffsetY compare against the current value and
 * skip the event when they are equal, while Accumulate always raises it. Apply and Attach read and
 * write the offset under the prefix plus a short name. RegisterType pairs a factory that makes a
 * zero offset with the type name and version 1.0.
 */
using System;

namespace BrivaTia
{
  public class Translation2D : INamed, IFilterSink, IFilterSource, IDeserializable, IPresetEditor
  {
    /// <summary>
    /// Every other member reads or replaces this offset. Apply writes to it directly and raises no
    /// event.
    /// </summary>
    private Point2D thisField;
    private readonly CloneContext metadataField = new CloneContext();

    #region Events
    public event Action Changed;

    #endregion
    #region Constructors
    public Translation2D(Point2D aOffset)
    {
      this.thisField = aOffset;
    }

    /// <summary>
    /// Copies only the offset; handlers and metadata are not shared with copyFrom, which must not
    /// be null.
    /// </summary>
    public Translation2D(Translation2D copyFrom)
    {
      this.thisField = copyFrom.thisField;
    }

    /// <summary>
    /// constructor
    /// </summary>
    public Translation2D()
    {
      this.thisField = new Point2D(0.0, 0.0);
    }
    #endregion
    #region Operators

    /// <summary>
    /// Adds in place and raises Changed even when aOther is zero, unlike the setters, which skip
    /// equal values.
    /// </summary>
    public void Accumulate(Translation2D aOther)
    {
      this.thisField += aOther.thisField;
      this.InvokeTranslation2DChanged();
    }

    public static Translation2D Sum(Translation2D aFirst, Translation2D aSecond)
    {
      // Returns a new instance and raises no event; neither argument is changed.
      return new Translation2D(aFirst.thisField + aSecond.thisField);
    }

    public Point2D Offset
    {
      set
      {
        double num1 = this.thisField.X;
        double x = value.X;
        // The comparison is exact. Setting (1,2) over (1,2) is silent, while setting (1,3) over
        // (1,2) raises Changed.
        if (num1 == x)
        {
          double num2 = this.thisField.Y;
          double y = value.Y;
          if (num2 == y)
            return;
        }
        this.thisField = value;
        this.InvokeTranslation2DChanged();
      }
      get
      {
        return this.thisField;
      }
    }

    public double OffsetX
    {
      set
      {
        double num1 = this.thisField.X;
        double num2 = value;
        // Only the X coordinate is compared, so changing X alone raises the event once.
        if (num1 == num2)
          return;
        this.thisField = this.thisField.WithX(value);
        this.InvokeTranslation2DChanged();
      }
      get
      {
        return this.thisField.X;
      }
    }

    public double OffsetY
    {
      set
      {
        double num1 = this.thisField.Y;
        double num2 = value;
        if (num1 == num2)
          return;
        this.thisField = this.thisField.WithY(value);
        this.InvokeTranslation2DChanged();
      }
      get
      {
        return this.thisField.Y;
      }
    }
    #endregion
    /// <summary>
    /// AddTo and SubtractFrom change the caller's variable through ref. Update and Replace return a
    /// new point and leave the argument alone. With offset (2,-1), Update((5,5)) gives (7,4) and
    /// Replace((7,4)) gives back (5,5).
    /// </summary>
    public void AddTo(ref Point2D aPoint)
    {
      aPoint = aPoint + this.thisField;
    }

    public void SubtractFrom(ref Point2D aPoint)
    {
      aPoint = aPoint - this.thisField;
    }

    public Point2D Update(Point2D aPoint)
    {
      return aPoint + this.thisField;
    }

    public Point2D Replace(Point2D aPoint)
    {
      return aPoint - this.thisField;
    }

    #region Persistence Members
    public CloneContext Metadata
    {
      get
      {
        return this.metadataField;
      }
    }

    public string Title
    {
      get
      {
        return Translation2D.TranslationNames.FullTypeName;
      }
    }

    public Version Owner
    {
      get
      {
        return Translation2D.TranslationNames.Descriptor;
      }
    }

    public void Apply(IArchive archive, ConfigKey prefix, ILoadContext context)
    {
      // Reads into the field without going through Offset, so loading raises no Changed event.
      Serializer.ReadPoint(archive, prefix + Translation2D.TranslationNames.ShortName, out this.thisField);
    }

    public void Attach(IArchive archive, ConfigKey prefix, ISaveContext context)
    {
      Serializer.WritePoint(archive, prefix + Translation2D.TranslationNames.ShortName, this.thisField);
    }
    #endregion
    private static IDeserializable Create()
    {
      return new Translation2D();
    }

    internal static void RegisterType()
    {
      SerializationHelper.RegisterCreator(Translation2D.TranslationNames.FullTypeName, Translation2D.TranslationNames.Descriptor, new Factory(Translation2D.Create));
    }

    private void InvokeTranslation2DChanged()
    {
      // The delegate is copied to a local before the null check, so a handler removed between the
      // check and the call cannot cause a null invocation.
      Action handler = this.Changed;
      if (handler != null)
        handler();
    }

    private static class TranslationNames
    {
      public const string FullTypeName = "S4.Geometry.Translation2D";
      public const string ShortName = "Translation2D";

      public static Version Descriptor
      {
        get
        {
          return Translation2D.TranslationNames.descriptor;
        }
      }

      private static readonly Version descriptor = new Version(1, 0);
    }
  }
}
