namespace BrivaTia
{
	/// <summary>
	/// One segment of a skeleton between two joints, given as signed 1-based joint ids (a
	/// negative id stands for the mirror image of the joint). e marks a segment that needs a
	/// mirrored copy while symmetry is on.
	/// </summary>
	public class VertexEntry : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		private int[] ids = new int[2];

		private string name = "";

		public bool NeedsMirror;

		public VertexEntry()
		{
		}

		public VertexEntry(string name, int first, int second)
		{
			this.name = name;
			this.ids[0] = first;
			this.ids[1] = second;
		}

		public VertexEntry Clone()
		{
			VertexEntry copy = new VertexEntry(this.name, this.ids[0], this.ids[1]);
			copy.NeedsMirror = this.NeedsMirror;
			return copy;
		}

		public int this[int end]
		{
			get
			{
				return this.ids[end];
			}
			set
			{
				this.ids[end] = value;
			}
		}

		public int GetJointId(int end)
		{
			return this.ids[end];
		}

		public void SetJointId(int end, int id)
		{
			this.ids[end] = id;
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
				this.ids[0] = reader.ReadInt32();
				this.ids[1] = reader.ReadInt32();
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
			writer.WriteInt32(this.ids[0]);
			writer.WriteInt32(this.ids[1]);
			writer.WriteString(this.name);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
