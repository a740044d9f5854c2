namespace BrivaTia
{
	/// <summary>
	/// Reads and writes the level file of an SPK loudspeaker (the "lob" file of the trio SpecFile
	/// handles): a FileHeader of kind "ob", a placeholder PatchData and then one PatchData balloon
	/// grid per band. The phase file (PhsFile) has the same layout with its own kind.
	/// </summary>
	public static class LobFile
	{
		private const string Kind = "ob";

		public static bool TryRead(string path, out PatchData[] boxes, out string error)
		{
			return LobFile.TryLoad(path, LobFile.Kind, out boxes, out error);
		}

		/// <summary>
		/// With failIfExists an existing file is left alone and the save fails; otherwise it is
		/// overwritten.
		/// </summary>
		public static bool TryWrite(string path, PatchData[] boxes, bool failIfExists, out string error)
		{
			return LobFile.TrySave(path, LobFile.Kind, boxes, failIfExists, out error);
		}

		internal static bool TryLoad(string path, string kind, out PatchData[] records, out string error)
		{
			records = new PatchData[0];
			error = path + " - file does not exist or is empty";
			byte[] array;
			if (!FileStore2.TryReadAllBytes(path, out array))
			{
				return false;
			}
			if (array.Length == 0)
			{
				return false;
			}
			ByteBuffer buffer = new ByteBuffer();
			buffer.Load(array);
			buffer.SeekInt64(0L);
			FileHeader header = new FileHeader();
			header.Process(buffer);
			if (header.Code != 1)
			{
				error = "Unknown file version.";
				return false;
			}
			// The placeholder and every record are Stride bytes long; a count the file cannot hold
			// is refused before anything is allocated.
			if (header.Label != kind || header.Entries < 0 || header.TotalSize != 31 || header.Stride <= 0
				|| (long)(header.Entries + 1) * header.Stride > array.Length - (header.TotalSize - 1))
			{
				error = "Unknown file format.";
				return false;
			}
			PatchData record = new PatchData();
			record.Process(buffer);
			records = new PatchData[header.Entries];
			for (int i = 0; i < records.Length; i++)
			{
				records[i] = new PatchData();
				records[i].Process(buffer);
			}
			error = "";
			return true;
		}

		internal static bool TrySave(string path, string kind, PatchData[] records, bool failIfExists, out string error)
		{
			error = "";
			if (failIfExists && FileStore2.FileExists(path))
			{
				error = path + " - file already exists";
				return false;
			}
			PatchData placeholder = new PatchData();
			ByteBuffer record = new ByteBuffer();
			placeholder.Write(record);

			ByteBuffer buffer = new ByteBuffer();
			FileHeader header = new FileHeader();
			header.Signature = "EASE\u0003\0";
			header.Revision = 1;
			header.Mode = 20;
			header.Label = kind;
			header.Code = 1;
			header.Width = 1;
			header.Entries = records.Length;
			header.Stride = record.ToArray().Length;
			header.TotalSize = 31;
			header.Write(buffer);
			placeholder.Write(buffer);
			for (int i = 0; i < records.Length; i++)
			{
				records[i].Write(buffer);
			}
			try
			{
				FileStore2.WriteAllBytes(path, buffer.ToArray());
			}
			catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.UnauthorizedAccessException || ex is System.ArgumentException || ex is System.NotSupportedException)
			{
				error = path + " - " + ex.Message;
				return false;
			}
			return true;
		}
	}
}
