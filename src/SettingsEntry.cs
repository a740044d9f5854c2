/*
 * Holds one named, weighted, enable-flagged entry with a Skeleton of sources, two PositionVector
 * inputs and a ChildList, and moves it to and from an integer stream. Process reads a
 * length-prefixed record and accepts only version 1. Write emits the revision-1 layout in the same
 * field order, between a ByteWriterScope's Begin and End calls. Duplicate builds a copy using
 * Clone calls on the nested objects, and the boxed value hands out such a copy.
 */
namespace BrivaTia
{
  public class SettingsEntry : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable
  {
    private bool enabled;
    private double weight;
    private string name2 = "";
    private string name = "";
    private Skeleton sources = new Skeleton();
    private PositionVector primaryInputs = new PositionVector();
    private PositionVector secondaryInputs = new PositionVector();
    private ChildList children = new ChildList();

    public SettingsEntry()
    {
    }

    public SettingsEntry(string entryName, string entryName2)
    {
      this.name = entryName;
      this.name2 = entryName2;
    }

    /// <summary>
    /// Strings, flag and weight are assigned directly, and each of the four nested objects goes
    /// through its own Clone call.
    /// </summary>
    public SettingsEntry Duplicate()
    {
      return new SettingsEntry()
      {
        Name2 = this.name2,
        Name = this.name,
        Enabled = this.enabled,
        Weight = this.weight,
        Sources = this.sources.Clone(),
        PrimaryInputs = this.primaryInputs.Clone(),
        SecondaryInputs = this.secondaryInputs.Clone(),
        Children = this.children.Clone()
      };
    }

    public string Name2
    {
      get
      {
        return this.name2;
      }
      set
      {
        this.name2 = value;
      }
    }

    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
      }
    }

    public bool Enabled
    {
      get
      {
        return this.enabled;
      }
      set
      {
        this.enabled = value;
      }
    }

    public double Weight
    {
      get
      {
        return this.weight;
      }
      set
      {
        this.weight = value;
      }
    }

    public Skeleton Sources
    {
      get
      {
        return this.sources;
      }
      set
      {
        this.sources = value;
      }
    }

    public PositionVector PrimaryInputs
    {
      get
      {
        return this.primaryInputs;
      }
      set
      {
        this.primaryInputs = value;
      }
    }

    public PositionVector SecondaryInputs
    {
      get
      {
        return this.secondaryInputs;
      }
      set
      {
        this.secondaryInputs = value;
      }
    }

    public ChildList Children
    {
      get
      {
        return this.children;
      }
      set
      {
        this.children = value;
      }
    }

    /// <summary>
    /// Returns 0 on success and -1 on failure. A failed nested read leaves the fields read before
    /// it already overwritten. The start offset and length read first let every later exit seek to
    /// start + length, so start 100 and length 40 leave the reader at 140.
    /// </summary>
    public int Process(IIntegerReader reader)
    {
      long start = reader.ReadInt64();
      int length = reader.ReadInt32();
      // A zero or negative length returns at once without the seek, so the reader stays just after
      // the length field.
      if (length <= 0)
        return -1;
      short version = reader.ReadInt16();
      if (version < (short) 1 || version > (short) 1)
      {
        reader.SeekInt64(start + (long) length);
        return -1;
      }
      short revision = reader.ReadInt16();
      // A negative revision skips all fields, yet still seeks to the end and returns 0.
      if (revision >= (short) 0)
      {
        this.name2 = reader.ReadString();
        this.enabled = reader.ReadInt32() != 0;
        if (this.sources.Process(reader) != 0)
        {
          reader.SeekInt64(start + (long) length);
          return -1;
        }
        // Revision 0 carries two extra Int32 values here and again after the primary inputs; they
        // are read and discarded, while revision 1 has neither pair.
        if (revision == (short) 0)
        {
          reader.ReadInt32();
          reader.ReadInt32();
        }
        if (this.primaryInputs.Process(reader) != 0)
        {
          reader.SeekInt64(start + (long) length);
          return -1;
        }
        if (revision == (short) 0)
        {
          reader.ReadInt32();
          reader.ReadInt32();
        }
        if (this.secondaryInputs.Process(reader) != 0)
        {
          reader.SeekInt64(start + (long) length);
          return -1;
        }
        this.weight = reader.ReadDouble();
        if (this.children.Process(reader) != 0)
        {
          reader.SeekInt64(start + (long) length);
          return -1;
        }
        this.name = reader.ReadString();
      }
      // Seeking to the recorded end skips any bytes this code did not read.
      reader.SeekInt64(start + (long) length);
      return 0;
    }

    public void Write(IIntegerWriter writer)
    {
      ByteWriterScope scope = new ByteWriterScope(writer);
      scope.Begin();
      // Version and revision are both written as 1, so Process reads these records without the
      // discarded Int32 pairs.
      writer.WriteInt16((short) 1);
      writer.WriteInt16((short) 1);
      writer.WriteString(this.name2);
      writer.WriteInt32(this.enabled ? 1 : 0);
      this.sources.Write(writer);
      this.primaryInputs.Write(writer);
      this.secondaryInputs.Write(writer);
      writer.WriteDouble(this.weight);
      this.children.Write(writer);
      writer.WriteString(this.name);
      scope.End();
    }

    object IBoxed.GetValue()
    {
      return (object) this.Duplicate();
    }
  }
}
