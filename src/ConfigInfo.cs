namespace BrivaTia
{
	/// <summary>
	/// The cabinets of a cluster layout: for each, the box type's name and its placement in the
	/// cluster.
	/// </summary>
	public class ConfigInfo : ItemCollection<ConfigInfo.Item>
	{
		public class Item : ISampleProcessor, ISampleWriter, IBoxed
		{
			private string boxName = "";

			private Payload placement = new Payload();

			public Item()
			{
			}

			public Item(string boxName, Payload placement)
			{
				this.boxName = boxName ?? "";
				// A null placement becomes an empty Payload, so Placement is not null after either
				// constructor.
				this.placement = placement ?? new Payload();
			}

			public string BoxName
			{
				get
				{
					return this.boxName;
				}
				set
				{
					this.boxName = value;
				}
			}

			public Payload Placement
			{
				get
				{
					return this.placement;
				}
				set
				{
					this.placement = value;
				}
			}

			public Item Clone()
			{
				// The placement is cloned, so the copy's placement can change without touching
				// this item.
				return new Item(this.boxName, this.placement.Clone());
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
					this.boxName = reader.ReadString();
					// The placement is read into the existing object. If that fails, the reader is
					// still moved past the record and -1 is returned.
					if (this.placement.Process(reader) != 0)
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
				// Marker 0 then version 0. Process rejects any other marker and skips the fields
				// of a negative version.
				writer.WriteInt16(0);
				writer.WriteInt16(0);
				writer.WriteString(this.boxName);
				this.placement.Write(writer);
				scope.End();
			}

			object IBoxed.GetValue()
			{
				return this.Clone();
			}
		}

		public ConfigInfo Clone()
		{
			ConfigInfo copy = new ConfigInfo();
			this.CopyTo(copy);
			return copy;
		}
	}
}
