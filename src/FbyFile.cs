/*
 * Loads and saves a list of FbyRecord items as one byte file: a FileHeader, one blank leading
 * record, then one record per item. TryLoad reads the whole file into a ByteBuffer and checks the
 * header's Code and TotalSize. For code 1 it skips the leading record and reads Entries records.
 * It returns false with a message for a missing, empty or unrecognised file. ConvertGreenpoint
 * reads one fixed file and writes its records back under the same name with an underscore
 * appended.
 */
using System.Collections.Generic;
using S3;
namespace BrivaTia {
    public class FbyFile {
        public const string Extension = "fby";
        public static bool TryLoad(string path, out List<FbyRecord> items, out string message) {
            items = new List<FbyRecord>();
            // This message is returned both for a failed read and for a zero-length file. The
            // later checks overwrite it.
            message = path+" - file does not exist or is empty";
            byte[] content;
            if(FileStore2.TryReadAllBytes(path, out content)==false) return false;
            if(content.Length==0) return false;
            var buffer =new ByteBuffer();
            buffer.Load(content);
            buffer.SeekInt64(0L);
            var header=new FileHeader();
            header.Process(buffer);
            // Only codes 0 and 1 are accepted, and Save always writes 1.
            if (header.Code != 1 && header.Code != 0) {
                message = "Unknown file version.";
                return false;
            }
            // Entries is the item count and must not be negative. TotalSize must equal 31, the value
            // Save writes.
            if (header.Entries < 0 || header.TotalSize != 31) {
                message = "Unknown file format.";
                return false;
            }
            switch (header.Code) {
                case 0:
                    // Code 0 is accepted but reads no records, so the call succeeds with an empty
                    // list.
                    break;
                case 1:
                    // The first record after the header is read and discarded. Save writes a blank
                    // leading record to match, so Entries does not include it.
                    FbyRecord item= new FbyRecord();
                    item.Process(buffer);
                    for (var index = 0; index < header.Entries; index++) {
                        item = new FbyRecord();
                        item.Process(buffer);
                        items.Add(item);
                    }
                    break;
            }
            return true;
        }
        public static void Save(string path, List<FbyRecord> items) {
            var buffer = new ByteBuffer();
            var header = new FileHeader();
            header.Signature = "EASE\u0003\0";
            header.Label = "by";
            header.Code = 1;
            header.Width = 1;
            // TryLoad reads back exactly Entries records after the leading one.
            header.Entries = items.Count;
            header.Revision = 1;
            header.Mode = 20;
            header.Stride = 232;
            header.TotalSize = 31;
            header.Write(buffer);
            var leading= new FbyRecord();
            leading.Write(buffer);
            for (var index=0; index<items.Count; index++) {
                items[index].Write(buffer);
            }
            var bytes = buffer.ToArray();
            FileStore2.WriteAllBytes(path, bytes);
        }
        /// <summary>
        /// A failed load returns silently, with the message discarded and nothing written.
        /// </summary>
        public static void ConvertGreenpoint() {
            var path = "u:/EASE40Data/GREENPOINT KOMPLETT KONV+LA/greenpoint komplett konv+la la anpass.fby";
            List<FbyRecord> items;
            string message;
            var loaded = FbyFile.TryLoad(path, out items, out message);
            if (loaded == false) return;
            var target = path + "_";
            Save(target, items);
            return;
        }
        public FbyFile() {
        }
    }
}
