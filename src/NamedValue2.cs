/*
 * Pairs an integer with a string, reads and writes them as a versioned record, and boxes a copy of
 * itself.
 */
namespace BrivaTia
{
	public class NamedValue2 : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		public NamedValue2()
		{
		}

		public NamedValue2(string text)
		{
			this.text = text;
		}

		public NamedValue2 Clone()
		{
			var copy = new NamedValue2();
			checked
			{
				copy.number = this.number;
				copy.text = this.text;
				return copy;
			}
		}

		public int Number
		{
			get
			{
				return this.number;
			}
			set
			{
				this.number = value;
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
			}
		}

		private int number;

		private string text;

		/// <summary>
		/// Same header as the other records: a length of zero or less returns -1 without seeking, a
		/// nonzero marker skips to start + length, and a successful read also ends at start +
		/// length.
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
			// A negative version leaves number and text unchanged but still returns 0.
			if (version >= 0)
			{
				this.number = reader.ReadInt32();
				this.text = reader.ReadString();
			}
			reader.SeekInt64(start + length);
			return 0;
		}

		/// <summary>
		/// Writes version 0, which is the layout Process reads for any version of zero or more.
		/// </summary>
		public void Write(IIntegerWriter writer)
		{
			var scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			short version = 0;
			writer.WriteInt16(version);
			writer.WriteInt32(this.number);
			writer.WriteString(this.text);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			NamedValue2 copy = this.Clone();
			return copy;
		}
	}
}
