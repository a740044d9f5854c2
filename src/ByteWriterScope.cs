namespace BrivaTia
{
	/// <summary>
	/// Frames one record: Begin writes an Int32 placeholder at the current position, End writes
	/// there the record length counted from the first byte of that placeholder, then returns to
	/// the end of the record.
	/// </summary>
	public class ByteWriterScope
	{
		private readonly IIntegerWriter writer;
		private long start;

		public ByteWriterScope(IIntegerWriter writer)
		{
			this.writer = writer;
		}

		public void Begin()
		{
			this.start = this.writer.ReadInt64();
			this.writer.WriteInt32(0);
		}

		public void End()
		{
			long end = this.writer.ReadInt64();
			this.writer.WriteInt64(this.start);
			this.writer.WriteInt32((int)(end - this.start));
			this.writer.WriteInt64(end);
		}
	}
}
