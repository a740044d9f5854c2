namespace BrivaTia
{
	/// <summary>
	/// One face of a skeleton over its corner joints, given as signed 1-based joint ids like the
	/// segments. b is the face's number; d marks a face that needs a mirrored copy while
	/// symmetry is on.
	/// </summary>
	public class FaceEntry : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		public int[] a = new int[0];

		public int b;

		public bool d;

		private string name = "";

		public FaceEntry()
		{
		}

		public FaceEntry(string name, int[] ids)
		{
			this.name = name;
			this.a = (int[])ids.Clone();
		}

		public FaceEntry Clone()
		{
			FaceEntry copy = new FaceEntry(this.name, this.a);
			copy.b = this.b;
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
				this.d = reader.ReadInt32() != 0;
				this.b = reader.ReadInt32();
				int count = reader.ReadInt32();
				if (count < 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
				this.a = new int[count];
				for (int i = 0; i < count; i++)
				{
					this.a[i] = reader.ReadInt32();
				}
				this.name = reader.ReadString();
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
			writer.WriteInt32(this.d ? 1 : 0);
			writer.WriteInt32(this.b);
			writer.WriteInt32(this.a.Length);
			for (int i = 0; i < this.a.Length; i++)
			{
				writer.WriteInt32(this.a[i]);
			}
			writer.WriteString(this.name);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
