/*
 * Holds a text label and an optional byte payload. They are serialised as one version-0 record
 * containing the text, a byte count and the bytes.
 */
using System;
namespace BrivaTia {
    public class SampleItem : ISampleProcessor, ISampleWriter, IBoxed, IEditable {
        private byte[] data;
        private string text = "";
        public SampleItem() {
            data = null;
        }
        /// <summary>
        /// Array.Clone gives the copy its own array, so later edits to the payload do not affect
        /// the copy. A null payload stays null.
        /// </summary>
        public SampleItem Clone() {
            var copy = new SampleItem();
            if (data != null) {
                copy.Data = (byte[])data.Clone();
            }
            copy.Text = text;
            return copy;
        }
        public byte[] Data {
            get {
                return data;
            }
            set {
                data = value;
            }
        }
        public string Text {
            get {
                return text;
            }
            set {
                text = value;
            }
        }
        public int Process(IIntegerReader reader) {
            var start = reader.ReadInt64();
            var size = reader.ReadInt32();
            if (size <= 0) {
                return -1;
            }
            var version = reader.ReadInt16();
            // Only version 0 is accepted; any other version skips the record and returns -1.
            if ((version < 0) || (version > 0)) {
                reader.SeekInt64(start + size);
                return -1;
            }
            var revision = reader.ReadInt16();
            // A negative revision skips the body and returns 0, leaving text and data unchanged.
            if (revision >= 0) {
                text = reader.ReadString();
                var count = reader.ReadInt32();
                // A count larger than the record size cannot fit, so it is rejected before any
                // allocation. For example, size 40 with count 100 returns -1.
                if (count > size) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
                if (count > 0) {
                    data = (byte[])Array.CreateInstance(typeof(System.Byte), count);
                    for (var index = 0; index < count; index++) {
                        data.SetValue(reader.ReadByte(), index);
                    }
                }
                else if (count == 0) {
                    data = (byte[])Array.CreateInstance(typeof(System.Byte), count);
                }
                else {
                    // A negative count returns -1 here without seeking to start + size.
                    return -1;
                }
            }
            reader.SeekInt64(start + size);
            return 0;
        }
        public void Write(IIntegerWriter writer) {
            var scope = new ByteWriterScope(writer);
            scope.Begin();
            writer.WriteInt16((short)0);
            writer.WriteInt16((short)0);
            writer.WriteString(text);
            // Null and empty payloads both write a count of 0, so after a read-back data is an
            // empty array, not null.
            if ((data == null) || (data.Length == 0)) {
                writer.WriteInt32(0);
            }
            else {
                writer.WriteInt32(data.Length);
                for (var index = 0; index < data.Length; index++) {
                    writer.WriteByte((byte)data.GetValue(index));
                }
            }
            scope.End();
        }
        /// <summary>
        /// Boxed access hands out a clone, so a caller cannot reach this item's own payload array
        /// through it.
        /// </summary>
        object IBoxed.GetValue() {
            return this.Clone();
        }
    }
}
