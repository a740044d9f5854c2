using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;

namespace BrivaTia
{
	/// <summary>
	/// The in-memory half of HybridStore: single values and the bookkeeping entries of
	/// SerializationHelper (type name, versions, reference, null marker), all keyed by the key's
	/// text. s() turns the whole store into bytes and t() reads them back.
	/// </summary>
	internal class MemoryStore
	{
		/// <summary>
		/// Everything kept under one key; the parts are independent of each other, except that a
		/// null marker replaces all of them.
		/// </summary>
		class Entry
		{
			internal bool HasValue;
			internal object Value;
			internal string TypeName;
			internal int MajorVersion;
			internal int MinorVersion;
			internal string Reference;
			internal bool IsNull;
		}

		const int FormatVersion = 1;

		readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

		Entry Find(ConfigKey key)
		{
			Entry entry;
			this.entries.TryGetValue(key.ToText(), out entry);
			return entry;
		}

		Entry Open(ConfigKey key)
		{
			string text = key.ToText();
			Entry entry;
			if (!this.entries.TryGetValue(text, out entry))
			{
				entry = new Entry();
				this.entries.Add(text, entry);
			}
			// anything written under a key replaces its null marker
			entry.IsNull = false;
			return entry;
		}

		void Put(ConfigKey key, object value)
		{
			Entry entry = this.Open(key);
			entry.HasValue = true;
			entry.Value = value;
		}

		#region single values
		internal void PutValue(ConfigKey key, bool value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, short value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, ushort value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, int value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, uint value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, long value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, ulong value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, float value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, double value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, byte value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, sbyte value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, decimal value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, Complex value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, char value)
		{
			Put(key, value);
		}

		internal void PutValue(ConfigKey key, string value)
		{
			Put(key, value);
		}

		internal void PutValue<T>(ConfigKey key, T value) where T : struct
		{
			Put(key, value);
		}

		/// <summary>
		/// The value under the key, or <paramref name="defaultValue"/> when there is none or it has
		/// another type.
		/// </summary>
		internal T GetValue<T>(ConfigKey key, T defaultValue)
		{
			Entry entry = this.Find(key);
			if (entry != null && entry.HasValue && (entry.Value is T || (entry.Value == null && default(T) == null)))
				return (T)entry.Value;
			return defaultValue;
		}

		internal void GetValue<T>(ConfigKey key, out T value, T defaultValue) where T : struct
		{
			value = this.GetValue<T>(key, defaultValue);
		}
		#endregion

		#region bookkeeping entries
		/// <summary> Type name of the object saved under the key. </summary>
		internal void WriteTypeName(ConfigKey key, string value)
		{
			this.Open(key).TypeName = value;
		}

		/// <summary> Major version of the object saved under the key. </summary>
		internal void WriteMajorVersion(ConfigKey key, int value)
		{
			this.Open(key).MajorVersion = value;
		}

		/// <summary> Minor version of the object saved under the key. </summary>
		internal void WriteMinorVersion(ConfigKey key, int value)
		{
			this.Open(key).MinorVersion = value;
		}

		/// <summary> A reference: the text of the key the data stands under. </summary>
		internal void WriteReference(ConfigKey key, string value)
		{
			this.Open(key).Reference = value;
		}

		/// <summary> The null marker; it replaces everything else under the key. </summary>
		internal void WriteNull(ConfigKey key)
		{
			Entry entry = this.Open(key);
			entry.HasValue = false;
			entry.Value = null;
			entry.TypeName = null;
			entry.MajorVersion = 0;
			entry.MinorVersion = 0;
			entry.Reference = null;
			entry.IsNull = true;
		}

		/// <summary> True when anything, even only a null marker, is stored under the key. </summary>
		internal bool Contains(ConfigKey key)
		{
			return this.Find(key) != null;
		}

		/// <summary> True when a value or an object's type name is stored under the key. </summary>
		internal bool Exists(ConfigKey key)
		{
			Entry entry = this.Find(key);
			return entry != null && (entry.HasValue || entry.TypeName != null);
		}

		/// <summary> True when the key holds a reference to another key. </summary>
		internal bool IsReference(ConfigKey key)
		{
			Entry entry = this.Find(key);
			return entry != null && entry.Reference != null;
		}

		/// <summary> The type name under the key; empty when there is none. </summary>
		internal string ReadTypeName(ConfigKey key)
		{
			Entry entry = this.Find(key);
			return entry == null || entry.TypeName == null ? "" : entry.TypeName;
		}

		internal int ReadMajorVersion(ConfigKey key)
		{
			Entry entry = this.Find(key);
			return entry == null ? 0 : entry.MajorVersion;
		}

		internal int ReadMinorVersion(ConfigKey key)
		{
			Entry entry = this.Find(key);
			return entry == null ? 0 : entry.MinorVersion;
		}

		/// <summary> The key a reference entry points to. </summary>
		internal ConfigKey ResolveReference(ConfigKey key)
		{
			Entry entry = this.Find(key);
			if (entry == null || entry.Reference == null)
				throw new KeyNotFoundException("The entry \"" + key.ToText() + "\" is not a reference.");
			return ConfigKey.FromText(entry.Reference);
		}

		internal bool IsNullEntry(ConfigKey key)
		{
			Entry entry = this.Find(key);
			return entry != null && entry.IsNull;
		}
		#endregion

		#region export / import
		/// <summary>
		/// The whole store as bytes: Int32 format version, Int32 count, then per key its text, a
		/// flag byte and the parts the flags name.
		/// </summary>
		internal byte[] ExportBytes()
		{
			using (MemoryStream stream = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.UTF8))
			{
				writer.Write(FormatVersion);
				writer.Write(this.entries.Count);
				foreach (KeyValuePair<string, Entry> pair in this.entries)
				{
					Entry entry = pair.Value;
					byte flags = 0;
					if (entry.HasValue) flags |= 1;
					if (entry.TypeName != null) flags |= 2;
					if (entry.Reference != null) flags |= 4;
					if (entry.IsNull) flags |= 8;
					writer.Write(pair.Key);
					writer.Write(flags);
					if (entry.HasValue)
						WriteItem(writer, entry.Value);
					if (entry.TypeName != null)
						writer.Write(entry.TypeName);
					writer.Write(entry.MajorVersion);
					writer.Write(entry.MinorVersion);
					if (entry.Reference != null)
						writer.Write(entry.Reference);
				}
				writer.Flush();
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Replaces the contents with the bytes written by s(); null or no bytes give an empty store.
		/// </summary>
		internal void ImportBytes(byte[] data)
		{
			this.entries.Clear();
			if (data == null || data.Length == 0)
				return;
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data), System.Text.Encoding.UTF8))
			{
				int version = reader.ReadInt32();
				if (version != FormatVersion)
					throw new InvalidDataException("Unknown memory store format " + version + ".");
				int count = reader.ReadInt32();
				for (int index = 0; index < count; ++index)
				{
					string key = reader.ReadString();
					byte flags = reader.ReadByte();
					Entry entry = new Entry();
					if ((flags & 1) != 0)
					{
						entry.HasValue = true;
						entry.Value = ReadItem(reader);
					}
					if ((flags & 2) != 0)
						entry.TypeName = reader.ReadString();
					entry.MajorVersion = reader.ReadInt32();
					entry.MinorVersion = reader.ReadInt32();
					if ((flags & 4) != 0)
						entry.Reference = reader.ReadString();
					entry.IsNull = (flags & 8) != 0;
					this.entries[key] = entry;
				}
			}
		}
		#endregion

		#region item codec (shared with FileStore)
		enum ItemKind : byte
		{
			Null = 0, Bool, Short, UShort, Int, UInt, Long, ULong, Float, Double, Byte, SByte, Decimal, Char, String, Complex, Struct
		}

		/// <summary>
		/// Writes one value with a kind byte in front. Other structs are written as their marshalled
		/// bytes together with their type name.
		/// </summary>
		internal static void WriteItem(BinaryWriter writer, object value)
		{
			if (value == null) { writer.Write((byte)ItemKind.Null); }
			else if (value is bool) { writer.Write((byte)ItemKind.Bool); writer.Write((bool)value); }
			else if (value is short) { writer.Write((byte)ItemKind.Short); writer.Write((short)value); }
			else if (value is ushort) { writer.Write((byte)ItemKind.UShort); writer.Write((ushort)value); }
			else if (value is int) { writer.Write((byte)ItemKind.Int); writer.Write((int)value); }
			else if (value is uint) { writer.Write((byte)ItemKind.UInt); writer.Write((uint)value); }
			else if (value is long) { writer.Write((byte)ItemKind.Long); writer.Write((long)value); }
			else if (value is ulong) { writer.Write((byte)ItemKind.ULong); writer.Write((ulong)value); }
			else if (value is float) { writer.Write((byte)ItemKind.Float); writer.Write((float)value); }
			else if (value is double) { writer.Write((byte)ItemKind.Double); writer.Write((double)value); }
			else if (value is byte) { writer.Write((byte)ItemKind.Byte); writer.Write((byte)value); }
			else if (value is sbyte) { writer.Write((byte)ItemKind.SByte); writer.Write((sbyte)value); }
			else if (value is decimal) { writer.Write((byte)ItemKind.Decimal); writer.Write((decimal)value); }
			else if (value is char) { writer.Write((byte)ItemKind.Char); writer.Write((int)(char)value); }
			else if (value is string) { writer.Write((byte)ItemKind.String); writer.Write((string)value); }
			else if (value is Complex)
			{
				Complex complex = (Complex)value;
				writer.Write((byte)ItemKind.Complex);
				writer.Write(complex.Real);
				writer.Write(complex.Imaginary);
			}
			else if (value.GetType().IsValueType)
			{
				Type type = value.GetType();
				int size = Marshal.SizeOf(type);
				byte[] bytes = new byte[size];
				IntPtr buffer = Marshal.AllocHGlobal(size);
				try
				{
					Marshal.StructureToPtr(value, buffer, false);
					Marshal.Copy(buffer, bytes, 0, size);
				}
				finally
				{
					Marshal.FreeHGlobal(buffer);
				}
				writer.Write((byte)ItemKind.Struct);
				writer.Write(type.AssemblyQualifiedName);
				writer.Write(size);
				writer.Write(bytes);
			}
			else
				throw new NotSupportedException("Values of type " + value.GetType().FullName + " cannot be stored.");
		}

		internal static object ReadItem(BinaryReader reader)
		{
			ItemKind kind = (ItemKind)reader.ReadByte();
			switch (kind)
			{
				case ItemKind.Null: return null;
				case ItemKind.Bool: return reader.ReadBoolean();
				case ItemKind.Short: return reader.ReadInt16();
				case ItemKind.UShort: return reader.ReadUInt16();
				case ItemKind.Int: return reader.ReadInt32();
				case ItemKind.UInt: return reader.ReadUInt32();
				case ItemKind.Long: return reader.ReadInt64();
				case ItemKind.ULong: return reader.ReadUInt64();
				case ItemKind.Float: return reader.ReadSingle();
				case ItemKind.Double: return reader.ReadDouble();
				case ItemKind.Byte: return reader.ReadByte();
				case ItemKind.SByte: return reader.ReadSByte();
				case ItemKind.Decimal: return reader.ReadDecimal();
				case ItemKind.Char: return (char)reader.ReadInt32();
				case ItemKind.String: return reader.ReadString();
				case ItemKind.Complex:
					{
						double real = reader.ReadDouble();
						return new Complex(real, reader.ReadDouble());
					}
				case ItemKind.Struct:
					{
						string typeName = reader.ReadString();
						int size = reader.ReadInt32();
						byte[] bytes = reader.ReadBytes(size);
						Type type = Type.GetType(typeName, true);
						IntPtr buffer = Marshal.AllocHGlobal(size);
						try
						{
							Marshal.Copy(bytes, 0, buffer, size);
							return Marshal.PtrToStructure(buffer, type);
						}
						finally
						{
							Marshal.FreeHGlobal(buffer);
						}
					}
				default:
					throw new InvalidDataException("Unknown stored value kind " + (byte)kind + ".");
			}
		}
		#endregion
	}
}
