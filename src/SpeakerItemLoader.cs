namespace BrivaTia
{
	/// <summary>
	/// Reads and writes loudspeaker library files (.gll, .dat). The file is the signature string
	/// "SpeakerItem" that tells its kind, then a record framed like every other (Int32 length,
	/// Int16 version, Int16 revision) holding the SpeakerItem record.
	/// </summary>
	public static class SpeakerItemLoader
	{
		private const string Signature = "SpeakerItem";

		private const short FileVersion = 1;

		private const short FileRevision = 0;

		/// <summary>
		/// False, with a null item, when the file is missing, of another kind, of an unknown
		/// version, cut off or not readable as a library.
		/// </summary>
		public static bool TryLoad(string path, out SpeakerItem item)
		{
			item = null;
			byte[] data;
			if (!FileStore2.TryReadAllBytes(path, out data))
			{
				return false;
			}
			return TryLoad(data, out item);
		}

		private static bool TryLoad(byte[] data, out SpeakerItem item)
		{
			item = null;
			if (data == null || data.Length < 8)
			{
				return false;
			}
			ByteBuffer buffer = new ByteBuffer(true);
			buffer.Load(data);
			if (buffer.ReadString() != Signature)
			{
				return false;
			}
			long start = buffer.ReadInt64();
			int size = buffer.ReadInt32();
			// A length reaching past the end of the data means the file was cut off.
			if (size <= 0 || start + size > data.Length)
			{
				return false;
			}
			short version = buffer.ReadInt16();
			short revision = buffer.ReadInt16();
			if (version != FileVersion || revision < 0)
			{
				return false;
			}
			SpeakerItem loaded = new SpeakerItem();
			if (loaded.Process(buffer) != 0 || buffer.ReadInt64() > start + size)
			{
				return false;
			}
			item = loaded;
			return true;
		}

		private static byte[] ToBytes(SpeakerItem item)
		{
			ByteBuffer buffer = new ByteBuffer(true);
			buffer.WriteString(Signature);
			ByteWriterScope scope = new ByteWriterScope(buffer);
			scope.Begin();
			buffer.WriteInt16(FileVersion);
			buffer.WriteInt16(FileRevision);
			item.Write(buffer);
			scope.End();
			return buffer.ToArray();
		}

		public static void Save(string path, SpeakerItem item)
		{
			FileStore2.WriteAllBytes(path, ToBytes(item));
		}
	}
}
