using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BrivaTia
{
    /// <summary>
    /// A small keyed archive that the plug-in uses for its own state blob: values are kept in
    /// memory under the text form of their ConfigKey and turned into bytes and back as a whole.
    /// Loading data that is empty or not of this format leaves the archive empty, so every read
    /// then returns its default.
    /// </summary>
    internal class ConfigWriter
    {
        private const string Signature = "BrivaTia.ConfigWriter";
        private const int FormatVersion = 1;

        private const byte KindString = 1;
        private const byte KindInt = 2;
        private const byte KindBytes = 3;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void PutValue(ConfigKey key, string value)
        {
            this.values[key.ToText()] = value ?? "";
        }

        internal void PutValue(ConfigKey key, int value)
        {
            this.values[key.ToText()] = value;
        }

        internal void PutValue(ConfigKey key, byte[] value)
        {
            this.values[key.ToText()] = value == null ? new byte[0] : (byte[])value.Clone();
        }

        /// <summary>
        /// A missing key, or a key that holds a value of another kind, gives the default.
        /// </summary>
        internal void GetValue(ConfigKey key, out string value, string defaultValue)
        {
            object stored;
            value = this.values.TryGetValue(key.ToText(), out stored) && stored is string ? (string)stored : defaultValue;
        }

        internal void GetValue(ConfigKey key, out int value, int defaultValue)
        {
            object stored;
            value = this.values.TryGetValue(key.ToText(), out stored) && stored is int ? (int)stored : defaultValue;
        }

        internal void GetValue(ConfigKey key, out byte[] value, byte[] defaultValue)
        {
            object stored;
            value = this.values.TryGetValue(key.ToText(), out stored) && stored is byte[] ? (byte[])((byte[])stored).Clone() : defaultValue;
        }

        /// <summary>
        /// Layout: signature, format version, entry count, then per entry the key text, a kind
        /// byte and the value. With compressed set the whole layout is deflated.
        /// </summary>
        internal byte[] ToBytes(bool compressed)
        {
            MemoryStream plain = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(plain, Encoding.UTF8))
            {
                writer.Write(Signature);
                writer.Write(FormatVersion);
                writer.Write(this.values.Count);
                foreach (KeyValuePair<string, object> entry in this.values)
                {
                    writer.Write(entry.Key);
                    if (entry.Value is string)
                    {
                        writer.Write(KindString);
                        writer.Write((string)entry.Value);
                    }
                    else if (entry.Value is int)
                    {
                        writer.Write(KindInt);
                        writer.Write((int)entry.Value);
                    }
                    else
                    {
                        byte[] data = (byte[])entry.Value;
                        writer.Write(KindBytes);
                        writer.Write(data.Length);
                        writer.Write(data);
                    }
                }
            }
            byte[] bytes = plain.ToArray();
            if (!compressed)
            {
                return bytes;
            }
            MemoryStream packed = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress))
            {
                deflate.Write(bytes, 0, bytes.Length);
            }
            return packed.ToArray();
        }

        /// <summary>
        /// Replaces the content with the entries read from data. Data written by another program
        /// or damaged data is not taken over in part: the archive is left empty.
        /// </summary>
        internal void Load(byte[] data, bool compressed)
        {
            this.values.Clear();
            if (data == null || data.Length == 0)
            {
                return;
            }
            Dictionary<string, object> loaded = new Dictionary<string, object>();
            try
            {
                Stream source = new MemoryStream(data);
                if (compressed)
                {
                    source = new DeflateStream(source, CompressionMode.Decompress);
                }
                using (BinaryReader reader = new BinaryReader(source, Encoding.UTF8))
                {
                    if (reader.ReadString() != Signature || reader.ReadInt32() != FormatVersion)
                    {
                        return;
                    }
                    int count = reader.ReadInt32();
                    for (int index = 0; index < count; index++)
                    {
                        string key = reader.ReadString();
                        byte kind = reader.ReadByte();
                        switch (kind)
                        {
                            case KindString:
                                loaded[key] = reader.ReadString();
                                break;
                            case KindInt:
                                loaded[key] = reader.ReadInt32();
                                break;
                            case KindBytes:
                                int length = reader.ReadInt32();
                                byte[] bytes = reader.ReadBytes(length);
                                if (bytes.Length != length)
                                {
                                    return;
                                }
                                loaded[key] = bytes;
                                break;
                            default:
                                return;
                        }
                    }
                }
            }
            catch (IOException)
            {
                return;
            }
            catch (InvalidDataException)
            {
                return;
            }
            foreach (KeyValuePair<string, object> entry in loaded)
            {
                this.values.Add(entry.Key, entry.Value);
            }
        }
    }
}
