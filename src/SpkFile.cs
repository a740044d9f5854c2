namespace BrivaTia
{
	/// <summary>
	/// Reads and writes the header file of an SPK loudspeaker (the "spk" file of the trio SpecFile
	/// handles): a FileHeader of kind "pk", a placeholder MotionClip and the MotionClip itself, the
	/// same single-record layout FrameFile uses for frd files.
	/// </summary>
	public static class SpkFile
	{
		private const string Kind = "pk";

		/// <summary>
		/// Loads the MotionClip from path. header is never null; on failure error says why.
		/// </summary>
		public static bool TryRead(string path, out MotionClip header, out string error)
		{
			header = new MotionClip();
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
			FileHeader fileHeader = new FileHeader();
			fileHeader.Process(buffer);
			if (fileHeader.Code != 1)
			{
				error = "Unknown file version.";
				return false;
			}
			if (fileHeader.Label != SpkFile.Kind || fileHeader.Entries != 1 || fileHeader.TotalSize != 31)
			{
				error = "Unknown file format.";
				return false;
			}
			// The placeholder record comes first; the second read replaces it.
			header.Process(buffer);
			header.Process(buffer);
			error = "";
			return true;
		}

		/// <summary>
		/// Saves header to path. With failIfExists an existing file is left alone and the save
		/// fails; otherwise it is overwritten.
		/// </summary>
		public static bool TryWrite(string path, MotionClip header, bool failIfExists, out string error)
		{
			error = "";
			if (failIfExists && FileStore2.FileExists(path))
			{
				error = path + " - file already exists";
				return false;
			}
			MotionClip placeholder = new MotionClip();
			ByteBuffer record = new ByteBuffer();
			placeholder.Write(record);

			ByteBuffer buffer = new ByteBuffer();
			FileHeader fileHeader = new FileHeader();
			fileHeader.Signature = "EASE\u0003\0";
			fileHeader.Revision = 1;
			fileHeader.Mode = 20;
			fileHeader.Label = SpkFile.Kind;
			fileHeader.Code = 1;
			fileHeader.Width = 1;
			fileHeader.Entries = 1;
			fileHeader.Stride = record.ToArray().Length;
			fileHeader.TotalSize = 31;
			fileHeader.Write(buffer);
			placeholder.Write(buffer);
			header.Write(buffer);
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
