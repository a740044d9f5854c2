/*
 * Reads and writes a binary file of room records behind a fixed header. TryReadFile accepts header
 * code 0 or 1 with a TotalSize of 31. Code 0 succeeds with no rooms, while code 1 is followed by a
 * placeholder room and then header.Entries rooms, which is the layout WriteFile produces.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia {
	
	public class FarFileStore {
		
		public const string FarExtension = "far";
		
		public FarFileStore() {
		}
		
		public static bool TryReadFile(string fileName, out System.Collections.Generic.List<RoomData> rooms, out string message) {
			rooms = new System.Collections.Generic.List<RoomData>();
			// This message covers both a failed read and an empty file; the later checks replace
			// it.
			message = fileName + " - file does not exist or is empty";
			
			byte[] data;
			if (!FileStore2.TryReadAllBytes(fileName, out data))
				return false;
			if (data.Length == 0)
				return false;
			
			ByteBuffer buffer = new ByteBuffer();
			buffer.Load(data);
			buffer.SeekInt64(0L);
			FileHeader header = new FileHeader();
			header.Process(buffer);
			if (header.Code != 1 && header.Code != 0) {
				message = "Unknown file version.";
				return false;
			}
			
			// Rejects a negative entry count or any TotalSize other than 31, the value WriteFile
			// stores.
			if (header.Entries < 0 || header.TotalSize != 31) {
				message = "Unknown file format.";
				return false;
			}
			
			if (header.Code != 1)
				return true;
			
			// The first room record after the header is read and discarded. WriteFile writes a
			// matching placeholder there, so header.Entries rooms follow it.
			RoomData room = new RoomData();
			room.Process(buffer);
			for (int index = 0; index < header.Entries; index++) {
				room = new RoomData();
				room.Process(buffer);
				rooms.Add(room);
			}
			
			return true;
		}
		
		public static void WriteFile(string fileName, System.Collections.Generic.List<RoomData> rooms) {
			ByteBuffer buffer = new ByteBuffer();
			FileHeader header = new FileHeader();
			// These header values, Code 1 and TotalSize 31 in particular, must pass the checks in
			// TryReadFile.
			header.Signature = "EASE\u0003\0";
			header.Revision = 1;
			header.Mode = 20;
			header.Label = "ar";
			header.Code = 1;
			header.Width = 1;
			// Entries excludes the placeholder room written below.
			header.Entries = rooms.Count;
			header.Stride = 100;
			header.TotalSize = 31;
			header.Write(buffer);
			RoomData placeholder = new RoomData();
			placeholder.Write(buffer);
			for (int index = 0; index < rooms.Count; index++) {
				rooms[index].Write(buffer);
			}
			
			byte[] data = buffer.ToArray();
			FileStore2.WriteAllBytes(fileName, data);
		}
		
		/// <summary>
		/// Round-trips a fixed file: it is read and, on success, written beside itself with '_'
		/// appended to the name.
		/// </summary>
		public static void SaveSampleFile() {
			string fileName = "u:/EASE40Data/Shoe40b/shoebox.far";
			System.Collections.Generic.List<RoomData> rooms;
			string message;
			if (!TryReadFile(fileName, out rooms, out message))
				return;
			WriteFile(fileName + "_", rooms);
		}
	}
}
