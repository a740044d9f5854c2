namespace BrivaTia
{
	/// <summary>
	/// Frame set record of the frd file (version 1). It carries the two values that FrameFile also
	/// takes over from a version 0 SpeakerData record: a (SpeakerData.Flag) and b
	/// (SpeakerData.Sensitivity). The flag is stored as an int16 the way SpeakerData stores it
	/// (true as -1, any nonzero value reads back as true), the value as a double.
	/// </summary>
	public class FrameSet : ISampleProcessor, ISampleWriter
	{
		public bool Flag;

		public double Sensitivity;

		public FrameSet()
		{
		}

		public int Process(IIntegerReader reader)
		{
			this.Flag = reader.ReadInt16() != 0;
			this.Sensitivity = reader.ReadDouble();
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			writer.WriteInt16((short)(this.Flag ? -1 : 0));
			writer.WriteDouble(this.Sensitivity);
		}
	}
}
