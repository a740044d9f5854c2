namespace BrivaTia
{
	/// <summary>
	/// Item record of the fby file. Its field layout is not known; FbyFile writes 232 as the record
	/// size into the header, so an item is kept as a fixed block of 232 bytes that is read and
	/// written back unchanged. A new item is all zero.
	/// </summary>
	public class FbyRecord : ISampleProcessor, ISampleWriter
	{
		private const int Size = 232;

		private byte[] data = new byte[FbyRecord.Size];

		public FbyRecord()
		{
		}

		public byte[] Data
		{
			get
			{
				return this.data;
			}
		}

		public int Process(IIntegerReader reader)
		{
			byte[] bytes = reader.ReadBytes(FbyRecord.Size);
			this.data = new byte[FbyRecord.Size];
			if (bytes != null)
			{
				System.Array.Copy(bytes, this.data, System.Math.Min(bytes.Length, FbyRecord.Size));
			}
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			for (int i = 0; i < FbyRecord.Size; i++)
			{
				writer.WriteByte(this.data[i]);
			}
		}
	}
}
