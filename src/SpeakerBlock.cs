namespace BrivaTia
{
	/// <summary>
	/// Shape record of a version 0 fed file. Version 0 holds only the two values per shape that
	/// SpeakerFile copies into ShapeFile.Values, stored as two int32 in the order of b.
	/// </summary>
	public class SpeakerBlock : ISampleProcessor
	{
		public int[] Values = new int[2];

		public SpeakerBlock()
		{
		}

		public int Process(IIntegerReader reader)
		{
			this.Values = new int[2];
			for (int i = 0; i < 2; i++)
			{
				this.Values[i] = reader.ReadInt32();
			}
			return 0;
		}
	}
}
