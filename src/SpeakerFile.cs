/*
 * Reads and writes a file of shape records behind a fixed header. TryLoad accepts header codes 0
 * and 1: it builds shapes from block records for code 0 and reads shapes directly for code 1. Save
 * writes code 1 in every case, so a code-0 file comes back in the other layout once saved. Both
 * the read paths and Save handle one extra leading record before the counted ones.
 */
using System.Collections.Generic;
namespace BrivaTia
{
	public class SpeakerFile
	{
		public static bool TryLoad(string path, out List<ShapeFile> shapes, out string error)
		{
			// Shapes and error are set before any check, so the caller gets an empty list and a
			// message on every false return. Both early returns keep the file-missing text.
			shapes = new List<ShapeFile>();
			string text = path + " - file does not exist or is empty";
			error = text;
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
			// A negative count, or a header whose TotalSize is not 31, is rejected as an unknown format.
			if (fileHeader.Entries < 0 || fileHeader.TotalSize != 31)
			{
				error = "Unknown file format.";
				return false;
			}
			switch (fileHeader.Code)
			{
			case 0:
			{
				SpeakerBlock block;
				// The first block after the header is read and discarded; the Entries shapes follow it.
				// Save writes a blank shape in the same place to match.
				block = new SpeakerBlock();
				block.Process(buffer);
				for (int i = 0; i < fileHeader.Entries; i++)
				{
					block = new SpeakerBlock();
					block.Process(buffer);
					// Only the first two values of each block are copied into the new shape.
					ShapeFile item = new ShapeFile();
					item.Values[0] = block.Values[0];
					item.Values[1] = block.Values[1];
					shapes.Add(item);
				}
				return true;
			}
			case 1:
			{
				ShapeFile shape;
				// As in case 0, the first shape is read and dropped before the counted ones.
				shape = new ShapeFile();
				shape.Process(buffer);
				for (int j = 0; j < fileHeader.Entries; j++)
				{
					shape = new ShapeFile();
					shape.Process(buffer);
					shapes.Add(shape);
				}
				return true;
			}
			default:
				error = "Unknown file version.";
				return false;
			}
		}

		public static void Save(string path, List<ShapeFile> shapes)
		{
			ByteBuffer buffer = new ByteBuffer();
			FileHeader fileHeader = new FileHeader();
			fileHeader.Signature = "EASE\u0003\0";
			fileHeader.Revision = 1;
			fileHeader.Mode = 20;
			fileHeader.Label = "ed";
			fileHeader.Code = 1;
			fileHeader.Width = 1;
			fileHeader.Entries = shapes.Count;
			fileHeader.Stride = 44;
			fileHeader.TotalSize = 31;
			// These are the fields TryLoad checks: Entries is the list count, and TotalSize must
			// be 31 or TryLoad rejects the file.
			fileHeader.Write(buffer);
			ShapeFile shape;
			shape = new ShapeFile();
			shape.Write(buffer);
			for (int i = 0; i < shapes.Count; i++)
			{
				shapes[i].Write(buffer);
			}
			byte[] value = buffer.ToArray();
			FileStore2.WriteAllBytes(path, value);
		}

		public static void SaveWithSuffix()
		{
			string path;
			path = "c:/EASE40Data/OUTDOOR/Speakers/st7-94.fed";
			List<ShapeFile> list;
			string error;
			if (!(SpeakerFile.TryLoad(path, out list, out error)))
			{
				return;
			}
			// A failed load is ignored silently. On success the copy is written to the same path
			// with an underscore appended.
			SpeakerFile.Save(path + "_", list);
		}

		public const string FileExtension = "fed";
	}
}
