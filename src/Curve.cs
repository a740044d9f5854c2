namespace BrivaTia
{
	/// <summary>
	/// The layout of a cluster setup: a name and the placed cabinets.
	/// </summary>
	public class Curve : ISampleProcessor, ISampleWriter, IBoxed
	{
		private string name = "";

		private ConfigInfo items = new ConfigInfo();

		public Curve()
		{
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

		public ConfigInfo Items
		{
			get
			{
				return this.items;
			}
			set
			{
				this.items = value;
			}
		}

		public Curve Clone()
		{
			Curve copy = new Curve();
			copy.name = this.name;
			// The items are cloned, so the copy and the original hold separate cabinet lists.
			copy.items = this.items.Clone();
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
				this.name = reader.ReadString();
				// The cabinet list is read after the name. If it fails, the whole layout fails,
				// although the name has already been replaced.
				if (this.items.Process(reader) != 0)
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
			this.items.Write(writer);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
