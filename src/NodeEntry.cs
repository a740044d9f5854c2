namespace BrivaTia
{
	/// <summary>
	/// A named helper point of a detailed skeleton.
	/// </summary>
	public class NodeEntry : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		private PositionVector position = new PositionVector();

		private string label = "";

		public NodeEntry()
		{
		}

		public NodeEntry(string label, double x, double y, double z)
		{
			this.position = new PositionVector();
			this.label = label;
			this.position.Set(x, y, z);
		}

		public NodeEntry Clone()
		{
			NodeEntry copy = new NodeEntry();
			copy.position = this.position.Clone();
			copy.label = this.label;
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
				if (this.position.Process(reader) != 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
				this.label = reader.ReadString();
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
			this.position.Write(writer);
			writer.WriteString(this.label);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
