namespace BrivaTia
{
	/// <summary>
	/// A filter group of the library: a name and its filter definitions (Options), each an
	/// ArraySourceEntry holding the filter data under a name.
	/// </summary>
	public class ConfigEntry : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable
	{
		private string name = "";

		private CopyableList<ArraySourceEntry> options = new CopyableList<ArraySourceEntry>();

		public ConfigEntry()
		{
		}

		public ConfigEntry(string name)
		{
			this.name = name;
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

		public CopyableList<ArraySourceEntry> Options
		{
			get
			{
				return this.options;
			}
			set
			{
				this.options = value;
			}
		}

		public ConfigEntry Clone()
		{
			ConfigEntry copy = new ConfigEntry(this.name);
			// The options are copied into the clone's own list, so the copy does not share the
			// list object.
			this.options.CopyTo(copy.options);
			return copy;
		}

		public int Process(IIntegerReader reader)
		{
			long start = reader.ReadInt64();
			int length = reader.ReadInt32();
			// Without a positive length there is no end to seek to, so the reader is left where it
			// stopped.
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
			// The name comes first, then the nested options list; Write keeps the same order.
			if (version >= 0)
			{
				this.name = reader.ReadString();
				// A failed options list fails the whole entry, with the reader still moved to the
				// record's end. The name has already been replaced by then.
				if (this.options.Process(reader) != 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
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
			writer.WriteString(this.name);
			this.options.Write(writer);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
