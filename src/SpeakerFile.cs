using System.Collections.Generic;
namespace BrivaTia
{
	public class SpeakerFile
	{
		/// <summary>
		/// On failure shapes is empty and error describes why; error starts as the missing-file
		/// text and is replaced only for format or version problems.
		/// </summary>
		public static bool TryLoad(string path, out List<ShapeFile> shapes, out string error)
		{
			shapes = new List<ShapeFile>();
			string text = path + " - file does not exist or is empty";
			error = text;
			byte[] array;
			if (!FileStore2.r(path, out array))
			{
				return false;
			}
			if (array.Length == 0)
			{
				return false;
			}
			ByteBuffer buffer = new ByteBuffer();
			buffer.b(array);
			buffer.eb(0L);
			FileHeader fileHeader = new FileHeader();
			fileHeader.bn(buffer);
			// A negative count, or a header whose i is not 31, is rejected as an unknown format.
			if (fileHeader.g < 0 || fileHeader.i != 31)
			{
				error = "Unknown file format.";
				return false;
			}
			switch (fileHeader.e)
			{
			case 0:
			{
				SpeakerBlock block;
				// The first block after the header is read and discarded; the g shapes follow it.
				// Save writes a blank shape in the same place to match.
				block = new SpeakerBlock();
				block.bn(buffer);
				for (int i = 0; i < fileHeader.g; i++)
				{
					block = new SpeakerBlock();
					block.bn(buffer);
					ShapeFile item = new ShapeFile();
					// Version 0 blocks hold only two values per shape.
					item.Values[0] = block.b[0];
					item.Values[1] = block.b[1];
					shapes.Add(item);
				}
				return true;
			}
			case 1:
			{
				ShapeFile shape;
				shape = new ShapeFile();
				shape.Process(buffer);
				for (int j = 0; j < fileHeader.g; j++)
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

		/// <summary>
		/// Always writes version 1, so files loaded from version 0 are converted on save.
		/// </summary>
		public static void Save(string path, List<ShapeFile> shapes)
		{
			ByteBuffer buffer = new ByteBuffer();
			FileHeader fileHeader = new FileHeader();
			fileHeader.a = "EASE\u0003\0";
			fileHeader.b = 1;
			fileHeader.c = 20;
			fileHeader.d = "ed";
			fileHeader.e = 1;
			fileHeader.f = 1;
			fileHeader.g = shapes.Count;
			fileHeader.h = 44;
			fileHeader.i = 31;
			fileHeader.bo(buffer);
			ShapeFile shape;
			shape = new ShapeFile();
			shape.Write(buffer);
			for (int i = 0; i < shapes.Count; i++)
			{
				shapes[i].Write(buffer);
			}
			byte[] value = buffer.a();
			FileStore2.s(path, value);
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
			SpeakerFile.Save(path + "_", list);
		}

		public const string FileExtension = "fed";
	}
}
