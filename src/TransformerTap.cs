namespace BrivaTia
{
	/// <summary>
	/// One tap of a line transformer: its label (e.g. "30 W") and its power factor, the
	/// share of the transformer's rated power taken at this tap.
	/// </summary>
	public class TransformerTap : ISampleProcessor, ISampleWriter, IBoxed, IEditable, IDisplayable
	{
		public string Label = "";

		public double PowerFactor = 1.0;

		public TransformerTap()
		{
		}

		public TransformerTap(string label, double factor)
		{
			this.Label = label;
			this.PowerFactor = factor;
		}

		public TransformerTap Clone()
		{
			return new TransformerTap(this.Label, this.PowerFactor);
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
				this.Label = reader.ReadString();
				this.PowerFactor = reader.ReadDouble();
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
			writer.WriteString(this.Label);
			writer.WriteDouble(this.PowerFactor);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
