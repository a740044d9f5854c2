namespace BrivaTia
{
	/// <summary>
	/// The warnings of the library: texts shown for a frame (b, "" for every frame).
	/// </summary>
	public class WarningList : ItemCollection<WarningList.Warning>
	{
		public class Warning : ISampleProcessor, ISampleWriter, IBoxed, IEditable
		{
			private string text = "";

			/// <summary>
			/// Empty means the warning applies to every frame.
			/// </summary>
			public string FrameName = "";

			public Warning()
			{
			}

			public Warning(string text, string frame)
			{
				// Null arguments are stored as empty strings.
				this.text = text ?? "";
				this.FrameName = frame ?? "";
			}

			public Warning Clone()
			{
				return new Warning(this.text, this.FrameName);
			}

			/// <summary>
			/// Same record layout as a splay angle: -1 for a non-positive length or a non-zero
			/// marker, 0 otherwise.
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
					// Text before frame name, the same order Write uses.
					this.text = reader.ReadString();
					this.FrameName = reader.ReadString();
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
				writer.WriteString(this.text);
				writer.WriteString(this.FrameName);
				scope.End();
			}

			object IBoxed.GetValue()
			{
				return this.Clone();
			}
		}

		public WarningList Clone()
		{
			WarningList copy = new WarningList();
			this.CopyTo(copy);
			return copy;
		}
	}
}
