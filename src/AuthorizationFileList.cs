namespace BrivaTia
{
	/// <summary>
	/// The additional data files of the library: each a name, the path of the file (d), its
	/// bytes (c) and the file name they were read from (b).
	/// </summary>
	public class AuthorizationFileList : CopyableList<AuthorizationFileList.DataFile>
	{
		public class DataFile : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable
		{
			private string name = "";

			public string b = "";

			public byte[] c = new byte[0];

			public string d = "";

			public DataFile()
			{
			}

			public DataFile(string name, string path)
			{
				this.name = name ?? "";
				this.d = path ?? "";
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

			public DataFile Clone()
			{
				DataFile copy = new DataFile(this.name, this.d);
				copy.b = this.b;
				// A null c is copied as an empty array, and the copy never shares its bytes with
				// this entry.
				copy.c = (byte[])(this.c ?? new byte[0]).Clone();
				return copy;
			}

			public int Process(IIntegerReader reader)
			{
				// This is the same record frame as the presets: once length is positive, the
				// reader always ends at start + length.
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
					this.b = reader.ReadString();
					this.d = reader.ReadString();
					int count = reader.ReadInt32();
					// No byte count can exceed the record length, so a larger or negative count is
					// rejected before ReadBytes.
					if (count < 0 || count > length)
					{
						reader.SeekInt64(start + length);
						return -1;
					}
					this.c = reader.ReadBytes(count);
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
				// The field order must match Process: name, b, d, then the byte count and the
				// bytes.
				writer.WriteString(this.name);
				writer.WriteString(this.b);
				writer.WriteString(this.d);
				// A null c is written as zero bytes.
				byte[] data = this.c ?? new byte[0];
				writer.WriteInt32(data.Length);
				for (int i = 0; i < data.Length; i++)
				{
					writer.WriteByte(data[i]);
				}
				scope.End();
			}

			object IBoxed.GetValue()
			{
				return this.Clone();
			}
		}

		public AuthorizationFileList Clone()
		{
			AuthorizationFileList copy = new AuthorizationFileList();
			this.CopyTo(copy);
			return copy;
		}
	}
}
