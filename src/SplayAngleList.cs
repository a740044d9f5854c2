namespace BrivaTia
{
	/// <summary>
	/// The angle table of a connector: the splay angles (Angle, in radians) the connector allows.
	/// </summary>
	public class SplayAngleList : ItemCollection<SplayAngleList.Item>
	{
		public class Item : ISampleProcessor, ISampleWriter, IBoxed
		{
			public double Angle;

			public Item()
			{
			}

			public Item(double angle)
			{
				this.Angle = angle;
			}

			/// <summary>
			/// The record read here is an Int64 start, an Int32 length, an Int16 marker, an Int16
			/// version, then the angle. A non-positive length returns -1 without seeking.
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
				// Seeking to start + length afterwards skips fields this reader does not know.
				if (version >= 0)
				{
					this.Angle = reader.ReadDouble();
				}
				reader.SeekInt64(start + length);
				return 0;
			}

			public void Write(IIntegerWriter writer)
			{
				ByteWriterScope scope = new ByteWriterScope(writer);
				scope.Begin();
				// Marker then version, both 0, in the order Process reads them.
				writer.WriteInt16(0);
				writer.WriteInt16(0);
				writer.WriteDouble(this.Angle);
				scope.End();
			}

			object IBoxed.GetValue()
			{
				// A new Item, so the boxed value shares no state with the list entry.
				return new Item(this.Angle);
			}
		}

		public SplayAngleList Clone()
		{
			SplayAngleList copy = new SplayAngleList();
			this.CopyTo(copy);
			return copy;
		}
	}
}
