namespace BrivaTia
{
	/// <summary>
	/// Record of the frame list files (fra, fhn, fmo) that FrameListFile reads and writes: a name and
	/// a type, each a length-prefixed string. The list writers put a placeholder record with both
	/// fields set to the list's kind ("RADIATOR", "SPHERE", "WALL") in front of the real records.
	/// </summary>
	public class FrameRecord : ISampleProcessor, ISampleWriter
	{
		public string Name = "";

		public string Type = "";

		public FrameRecord()
		{
		}

		public int Process(IIntegerReader reader)
		{
			this.Name = reader.ReadString();
			this.Type = reader.ReadString();
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			writer.WriteString(this.Name);
			writer.WriteString(this.Type);
		}
	}
}
