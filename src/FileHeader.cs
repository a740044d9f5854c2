namespace BrivaTia
{
	/// <summary>
	/// The 30-byte header in front of the host's binary files, with the field names of
	/// HeaderReader.Header and read in the same order as HeaderReader.Read: 6-char Signature,
	/// Int16 Revision, Int16 Mode, 2-char Label (the file kind, e.g. "rd"), Int16 Code (the file
	/// version), Int32 Width, Int32 Entries (the record count), Int32 Stride and Int32 TotalSize
	/// (the 1-based offset of the first record, 31 right after the header).
	/// </summary>
	public class FileHeader : ISampleProcessor, ISampleWriter
	{
		public string Signature = "";
		public int Revision;
		public int Mode;
		public string Label = "";
		public int Code;
		public int Width;
		public int Entries;
		public int Stride;
		public int TotalSize;

		public FileHeader()
		{
		}

		public int Process(IIntegerReader reader)
		{
			this.Signature = reader.ReadStringLength(6);
			this.Revision = reader.ReadInt16();
			this.Mode = reader.ReadInt16();
			this.Label = reader.ReadStringLength(2);
			this.Code = reader.ReadInt16();
			this.Width = reader.ReadInt32();
			this.Entries = reader.ReadInt32();
			this.Stride = reader.ReadInt32();
			this.TotalSize = reader.ReadInt32();
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			writer.WriteTextCount(this.Signature, 6);
			writer.WriteInt16((short)this.Revision);
			writer.WriteInt16((short)this.Mode);
			writer.WriteTextCount(this.Label, 2);
			writer.WriteInt16((short)this.Code);
			writer.WriteInt32(this.Width);
			writer.WriteInt32(this.Entries);
			writer.WriteInt32(this.Stride);
			writer.WriteInt32(this.TotalSize);
		}
	}
}
