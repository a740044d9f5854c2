/*
 * Reads and writes a list of ModelFile records as one binary file made of a FileHeader, then one
 * blank ModelFile, then one ModelFile per entry. Save fills the header with fixed values and the
 * entry count. TryLoad reads the file back through ByteBuffer and accepts only the TotalSize and
 * Code that Save writes. It then reads past the leading blank record before collecting the
 * entries. ConvertSample loads one fixed file and saves the result under the same name with "_"
 * appended.
 */
using System.Collections.Generic;
namespace BrivaTia
{
	public class ArrayFile
	{
		public const string FileExtension = "ffc";

		public static bool TryLoad(string fileName, out List<ModelFile> toneList, out string errStr)
		{
			toneList = new List<ModelFile>();
			// Set here so that both early returns below report a missing or empty file; the later
			// failures overwrite it.
			errStr = fileName + " - file does not exist or is empty";
			if (!FileStore2.TryReadAllBytes(fileName, out var data))
			{
				return false;
			}
			if (data.Length == 0)
			{
				return false;
			}
			ByteBuffer fileReader = new ByteBuffer();
			fileReader.Load(data);
			fileReader.SeekInt64(0L);
			FileHeader fileHeader = new FileHeader();
			fileHeader.Process(fileReader);
			// Header field TotalSize must equal 31, the value Save writes, and Entries must not be
			// negative.
			if (fileHeader.Entries < 0 || fileHeader.TotalSize != 31)
			{
				errStr = "Unknown file format.";
				return false;
			}
			switch (fileHeader.Code)
			{
			case 0:
			case 1:
				errStr = "Unknown file version.";
				return false;
			case 2:
			{
				ModelFile model = new ModelFile();
				// Reads the leading record that Save writes as a blank ModelFile; that record is
				// not added to the list.
				model.Process(fileReader);
				for (int i = 0; i < fileHeader.Entries; i++)
				{
					model = new ModelFile();
					model.Process(fileReader);
					toneList.Add(model);
				}
				break;
			}
			default:
				errStr = "Unknown file version.";
				return false;
			}
			return true;
		}

		public static void Save(string fileName, List<ModelFile> toneList)
		{
			ByteBuffer fileWriter = new ByteBuffer();
			FileHeader fileHeader = new FileHeader();
			fileHeader.Signature = "EASE\u0003\0";
			fileHeader.Revision = 1;
			fileHeader.Mode = 20;
			fileHeader.Label = "fc";
			fileHeader.Code = 2;
			fileHeader.Width = 1;
			fileHeader.Entries = toneList.Count;
			fileHeader.Stride = 220;
			// TryLoad rejects any file whose TotalSize is not 31.
			fileHeader.TotalSize = 31;
			fileHeader.Write(fileWriter);
			ModelFile model = new ModelFile();
			model.Write(fileWriter);
			for (int i = 0; i < toneList.Count; i++)
			{
				toneList[i].Write(fileWriter);
			}
			byte[] data = fileWriter.ToArray();
			FileStore2.WriteAllBytes(fileName, data);
		}

		public static void ConvertSample()
		{
			string text = "u:/EASE40Data/Amphitheatre-Arraytest/amphitheatre-arraytest-doe.ffc";
			if (!TryLoad(text, out var toneList, out var _))
			{
				return;
			}
			text += "_";
			Save(text, toneList);
		}
	}
}
