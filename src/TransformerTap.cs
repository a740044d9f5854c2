namespace BrivaTia
{
	/// <summary>
	/// One tap of a line transformer: its label (a, e.g. "30 W") and its power factor (b), the
	/// share of the transformer's rated power taken at this tap.
	/// </summary>
	public class TransformerTap : ISampleProcessor, ISampleWriter, IBoxed, IEditable, IDisplayable
	{
		public string a = "";

		public double b = 1.0;

		public TransformerTap()
		{
		}

		public TransformerTap(string label, double factor)
		{
			this.a = label;
			this.b = factor;
		}

		public TransformerTap Clone()
		{
			return new TransformerTap(this.a, this.b);
		}

		public int Process(IIntegerReader reader)
		{
			long start = reader.ReadInt64();
			int length = reader.ReadInt32();
			if (length <= 0)
			{
				return -1;
			}
			short version = reader.ReadInt16();
			if (version != 0)
			{
				reader.SeekInt64(start + length);
				return -1;
			}
			short flag = reader.ReadInt16();
			if (flag >= 0)
			{
				this.a = reader.ReadString();
				this.b = reader.ReadDouble();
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
			writer.WriteString(this.a);
			writer.WriteDouble(this.b);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
