/*
 * Holds a channel kind and two quantized sequences, lower and upper, created with the same count.
 * Process() changes only the upper sequence, in a way chosen by kind. Write and Process(reader)
 * save and restore both sequences inside a versioned block. Clone and CopyTo carry the kind over
 * along with cloned sequences.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia {
  public class Channel : ISampleProcessor, ISampleWriter, IBoxed {
    public enum ChannelKind { Primary, Secondary, Tertiary }
    private Channel.ChannelKind kind;
    private QuantizedSequence lower;
    private QuantizedSequence upper;
    /// <summary>
    /// Leaves kind at its default and both sequences null; Clone is its only caller, and CopyTo
    /// fills every field right after.
    /// </summary>
    private Channel() {
    }
    public Channel(Channel.ChannelKind kind, QuantizedSequence.SequenceSettings lowerSettings, QuantizedSequence.SequenceSettings upperSettings, int count) {
      this.Initialize(kind, lowerSettings, upperSettings, count);
    }
    public void Initialize(Channel.ChannelKind kind, QuantizedSequence.SequenceSettings lowerSettings, QuantizedSequence.SequenceSettings upperSettings, int count) {
      this.kind = kind;
      this.lower = new QuantizedSequence(lowerSettings, count);
      this.upper = new QuantizedSequence(upperSettings, count);
    }
    public void CopyTo(Channel target) {
      target.Kind = this.kind;
      // The sequences are assigned from Clone() results, not from this instance's references.
      target.Lower = this.lower.Clone();
      target.Upper = this.upper.Clone();
    }
    public Channel Clone() {
      Channel copy = new Channel();
      this.CopyTo(copy);
      return copy;
    }
    public Channel.ChannelKind Kind {
      get {
        return this.kind;
      }
      set {
        this.kind = value;
      }
    }
    public QuantizedSequence Lower {
      get {
        return this.lower;
      }
      set {
        this.lower = value;
      }
    }
    public QuantizedSequence Upper {
      get {
        return this.upper;
      }
      set {
        this.upper = value;
      }
    }
    /// <summary>
    /// Reads the upper values as doubles, transforms them and writes them back, leaving lower
    /// untouched. Tertiary negates each value (2.0 becomes -2.0), Primary adds pi (1.0 becomes
    /// about 4.1416), and Secondary writes the values back unchanged.
    /// </summary>
    public void Process() {
      double[] values;
      this.upper.GetDoubles(out values);
      if (this.kind == Channel.ChannelKind.Tertiary) {
        for (int i = 0; i < values.Length; i++) {
          values[i] = -values[i];
        }
      } else {
        if (this.kind == Channel.ChannelKind.Primary) {
          for (int j = 0; j < values.Length; j++) {
            values[j] = values[j] + 3.1415926535897931;
          }
        }
      }
      this.upper.SetValues(values);
    }
    public void Write(IIntegerWriter writer) {
      ByteWriterScope scope = new ByteWriterScope(writer);
      scope.Begin();
      // Version and revision are both written as 0, and Process(reader) rejects any version other
      // than 0.
      short version = 0;
      writer.WriteInt16(version);
      short revision = 0;
      writer.WriteInt16(revision);
      this.lower.Write(writer);
      this.upper.Write(writer);
      scope.End();
    }
    /// <summary>
    /// Reads the block start and length, then version and revision. It returns -1 for a
    /// non-positive length without seeking. It also returns -1 for a nonzero version or a failing
    /// sequence read. After the length check every exit seeks to start + length, so the reader ends
    /// past the block. A negative revision skips both sequences yet still returns 0.
    /// </summary>
    public int Process(IIntegerReader reader) {
      long start = reader.ReadInt64();
      int length = reader.ReadInt32();
      if (length <= 0) {
        return -1;
      }
      short version = reader.ReadInt16();
      if (version < 0 || version > 0) {
        reader.SeekInt64(start + (long)length);
        return -1;
      }
      short revision = reader.ReadInt16();
      if (revision >= 0) {
        if (this.lower.Process(reader) != 0) {
          reader.SeekInt64(start + (long)length);
          return -1;
        }
        if (this.upper.Process(reader) != 0) {
          reader.SeekInt64(start + (long)length);
          return -1;
        }
      }
      reader.SeekInt64(start + (long)length);
      return 0;
    }
    object IBoxed.GetValue() {
      return this.Clone();
    }
  }
}
