/*
 * Reads and writes frame lists through FrameListFile, passing 1 as the second argument in both
 * directions.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia {
	
	public class FraFileStore {
		
		public const string FraExtension = "fra";
		
		public FraFileStore() {
		}
		
		public static bool TryReadFile(string fileName, out System.Collections.Generic.List<FrameRecord> frames, out string[] names, out string message) {
			return FrameListFile.TryLoadList(fileName, 1, out frames, out names, out message);
		}
		
		/// <summary>
		/// Saving passes the label ra and a template record whose Name and Type are both RADIATOR,
		/// along with the frames and names.
		/// </summary>
		public static void WriteFile(string fileName, System.Collections.Generic.List<FrameRecord> frames, string[] names) {
			FrameRecord record = new FrameRecord();
			record.Name = "RADIATOR";
			record.Type = "RADIATOR";
			FrameListFile.SaveList(fileName, 1, frames, names, "ra", record);
		}
		
		/// <summary>
		/// Reads a fixed file and, if that succeeds, writes it back under the same name with '_'
		/// appended.
		/// </summary>
		public static void SaveSampleFile() {
			string fileName = "u:/EASE40Data/BasilicaMod/basilica_ir2_50.fra";
			System.Collections.Generic.List<FrameRecord> frames;
			string[] names;
			string message;
			if (!TryReadFile(fileName, out frames, out names, out message))
				return;
			WriteFile(fileName + "_", frames, names);
		}
	}
}
