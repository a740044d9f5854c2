/*
 * Reads a fixed-layout binary header field by field into a private struct, and exposes its entry
 * count, code and total size.
 */
namespace BrivaTia {
	public class HeaderReader {
		
		/// <summary>
		/// As a struct field it starts zeroed, so Count, Format and Total return 0 until Read runs.
		/// </summary>
		private HeaderReader.Header header;
		
		public HeaderReader() {
		}
		
		public int Count {
			get {
				return header.Entries;
			}
		}
		
		public short Format {
			get {
				return header.Code;
			}
		}
		
		public int Total {
			get {
				return header.TotalSize;
			}
		}
		
		/// <summary>
		/// Reads a 6-character signature, two Int16 values, a 2-character label, the Int16 code and
		/// four Int32 values, in the declared order of Header. It always returns 0.
		/// </summary>
		public int Read(IIntegerReader reader) {
			header.Signature = reader.ReadStringLength(6);
			header.Revision = reader.ReadInt16();
			header.Mode = reader.ReadInt16();
			header.Label = reader.ReadStringLength(2);
			header.Code = reader.ReadInt16();
			header.Width = reader.ReadInt32();
			header.Entries = reader.ReadInt32();
			header.Stride = reader.ReadInt32();
			header.TotalSize = reader.ReadInt32();
			return 0;
		}
		
		public static void LoadSample() {
			HeaderReader headerReader = new HeaderReader();
			string fileName = "c:/EASE/EaseData/SHOE40B/shoebox.fvt";
			byte[] data;
			FileStore2.TryReadAllBytes(fileName, out data);
			ByteBuffer buffer = new ByteBuffer();
			buffer.Load(data);
			headerReader.Read(buffer);
		}
		
		/// <summary>
		/// The field order mirrors the order in which Read fills them.
		/// </summary>
		public struct Header {
			public string Signature;
			public short Revision;
			public short Mode;
			public string Label;
			public short Code;
			public int Width;
			public int Entries;
			public int Stride;
			public int TotalSize;
		}
	}
}
