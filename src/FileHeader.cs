namespace BrivaTia
{
	/// <summary>
	/// The 30-byte header in front of the host's binary files: 6-char signature, Int16 revision,
	/// Int16 mode, 2-char kind, Int16 version, Int32 flags, Int32 record count, Int32 stride and
	/// Int32 format (the 1-based offset of the first record, 31 right after the header). Same
	/// order as HeaderReader.Read.
	/// </summary>
	public class FileHeader : ISampleProcessor, ISampleWriter
	{
		public string Signature = "";
		public int Revision;
		public int Mode;
		public string Kind = "";
		public int Version;
		public int Flags;
		public int Count;
		public int Stride;
		public int Format;

		public FileHeader()
		{
		}

		public int Process(IIntegerReader reader)
		{
			this.Signature = reader.ReadStringLength(6);
			this.Revision = reader.ReadInt16();
			this.Mode = reader.ReadInt16();
			this.Kind = reader.ReadStringLength(2);
			this.Version = reader.ReadInt16();
			this.Flags = reader.ReadInt32();
			this.Count = reader.ReadInt32();
			this.Stride = reader.ReadInt32();
			this.Format = reader.ReadInt32();
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			writer.WriteTextCount(this.Signature, 6);
			writer.WriteInt16((short)this.Revision);
			writer.WriteInt16((short)this.Mode);
			writer.WriteTextCount(this.Kind, 2);
			writer.WriteInt16((short)this.Version);
			writer.WriteInt32(this.Flags);
			writer.WriteInt32(this.Count);
			writer.WriteInt32(this.Stride);
			writer.WriteInt32(this.Format);
		}
	}
}
