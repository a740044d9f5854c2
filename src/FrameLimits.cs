namespace BrivaTia
{
	/// <summary>
	/// One limit of the library: its kind, the frame it applies to (b, "" for every frame), the
	/// box it applies to where the kind names one (d, "" for every box) and its value.
	/// </summary>
	public class FrameLimits : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		public enum EntryKind
		{
			MaximumCabinets = 0,
			b = 1,
			e = 4,
			MinimumCabinets = 5
		}

		public EntryKind Kind = EntryKind.MaximumCabinets;

		public string b = "";

		private double value;

		public string d = "";

		public FrameLimits()
		{
		}

		public double Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// The upper bound that holds when the library has no limit of the kind: no practical
		/// bound.
		/// </summary>
		public static double DefaultMaximum(EntryKind kind)
		{
			return 100.0;
		}

		/// <summary>
		/// The lower bound that holds when the library has no limit of the kind: one cabinet for
		/// the cabinet count, none otherwise.
		/// </summary>
		public static double DefaultMinimum(EntryKind kind)
		{
			return kind == EntryKind.MinimumCabinets ? 1.0 : 0.0;
		}

		public FrameLimits Clone()
		{
			FrameLimits copy = new FrameLimits();
			copy.Kind = this.Kind;
			copy.b = this.b;
			copy.value = this.value;
			copy.d = this.d;
			return copy;
		}

		public int Process(IIntegerReader reader)
		{
			long start = reader.ReadInt64();
			int length = reader.ReadInt32();
			if (length <= 0)
			{
				return -1;
			}
			short marker = reader.ReadInt16();
			if (marker != 0)
			{
				reader.SeekInt64(start + length);
				return -1;
			}
			short version = reader.ReadInt16();
			if (version >= 0)
			{
				this.Kind = (EntryKind)reader.ReadInt32();
				this.b = reader.ReadString();
				this.value = reader.ReadDouble();
				this.d = reader.ReadString();
			}
			reader.SeekInt64(start + length);
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			writer.WriteInt16(0);
			writer.WriteInt32((int)this.Kind);
			writer.WriteString(this.b);
			writer.WriteDouble(this.value);
			writer.WriteString(this.d);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
