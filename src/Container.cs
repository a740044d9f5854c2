/*
 * Wraps one Payload, reads and writes it as a versioned record through Process and Write, and
 * boxes a copy made by Clone.
 */
namespace BrivaTia
{
	public class Container : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		public Container Clone()
		{
			var copy = new Container();
			copy.data = this.data.Clone();
			return copy;
		}

		private Payload data = new Payload();

		public Payload Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}

		/// <summary>
		/// A length of zero or less returns -1 without moving the reader; every other exit seeks to
		/// start + length, so any bytes after the last field read are skipped.
		/// </summary>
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
				// Version 0 records hold four Int32 values before Position and two before
				// Direction, which are read and discarded.
				if (version == 0)
				{
					reader.ReadInt32();
					reader.ReadInt32();
					reader.ReadInt32();
					reader.ReadInt32();
				}
				if (this.data.Position.Process(reader) != 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
				if (version == 0)
				{
					reader.ReadInt32();
					reader.ReadInt32();
				}
				if (this.data.Direction.Process(reader) != 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
			}
			reader.SeekInt64(start + length);
			return 0;
		}

		/// <summary>
		/// Always writes version 1, so the extra version 0 fields are never written.
		/// </summary>
		public void Write(IIntegerWriter writer)
		{
			var scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			short version = (short)1;
			writer.WriteInt16(version);
			this.data.Write(writer);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			Container copy = this.Clone();
			return copy;
		}
	}
}
