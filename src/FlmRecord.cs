namespace BrivaTia
{
	/// <summary>
	/// One record of the host's amphitheatre room template (.flm) file. Its field layout is not known here: the
	/// record keeps the 286 bytes the file header gives as its stride, so a file read and saved
	/// again comes out unchanged. A new record is all zeros.
	/// </summary>
	public class FlmRecord : ISampleProcessor, ISampleWriter
	{
		public const int Size = 286;

		private byte[] data = new byte[Size];

		public FlmRecord()
		{
		}

		public int Process(IIntegerReader reader)
		{
			this.data = reader.ReadBytes(Size);
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			for (int i = 0; i < Size; i++)
			{
				writer.WriteByte(i < this.data.Length ? this.data[i] : (byte)0);
			}
		}
	}
}
