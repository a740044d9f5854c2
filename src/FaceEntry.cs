namespace BrivaTia
{
	/// <summary>
	/// One face of a skeleton over its corner joints, given as signed 1-based joint ids like the
	/// segments. b is the face's number; d marks a face that needs a mirrored copy while
	/// symmetry is on.
	/// </summary>
	public class FaceEntry : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		public int[] CornerIds = new int[0];

		public int Number;

		public bool NeedsMirror;

		private string name = "";

		public FaceEntry()
		{
		}

		public FaceEntry(string name, int[] ids)
		{
			this.name = name;
			this.CornerIds = (int[])ids.Clone();
		}

		public FaceEntry Clone()
		{
			FaceEntry copy = new FaceEntry(this.name, this.CornerIds);
			copy.Number = this.Number;
			copy.NeedsMirror = this.NeedsMirror;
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
				this.NeedsMirror = reader.ReadInt32() != 0;
				this.Number = reader.ReadInt32();
				int count = reader.ReadInt32();
				if (count < 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
				this.CornerIds = new int[count];
				for (int i = 0; i < count; i++)
				{
					this.CornerIds[i] = reader.ReadInt32();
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
			writer.WriteInt32(this.NeedsMirror ? 1 : 0);
			writer.WriteInt32(this.Number);
			writer.WriteInt32(this.CornerIds.Length);
			for (int i = 0; i < this.CornerIds.Length; i++)
			{
				writer.WriteInt32(this.CornerIds[i]);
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
