using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Numerics;

namespace BrivaTia
{
	/// <summary>
	/// The file half of HybridStore: arrays and collections keyed by the key's text, plus the
	/// memory store's bytes, all kept in one file. File: "BTHS", Int32 format version, Int32 length
	/// of the memory bytes (-1 for none) and the bytes, Int32 entry count, then per entry the key
	/// text, Int32 element count and the elements.
	/// </summary>
	internal class FileStore
	{
		static readonly byte[] Signature = { (byte)'B', (byte)'T', (byte)'H', (byte)'S' };
		const int FormatVersion = 1;

		readonly string fileName;
		readonly bool writeThrough;
		readonly Dictionary<string, object[]> entries = new Dictionary<string, object[]>();
		byte[] memoryData;

		/// <summary>
		/// Load reads the existing file, which must be there; Create starts empty and creates or
		/// empties the file at once. With <paramref name="writeThrough"/> every array or collection
		/// is written to the file as it is put; otherwise the file is written by b() only.
		/// </summary>
		internal FileStore(string fileName, HybridStore.StoreMode mode, bool writeThrough)
		{
			if (string.IsNullOrEmpty(fileName))
				throw new ArgumentException("A file name is needed.", "fileName");
			this.fileName = fileName;
			this.writeThrough = writeThrough;
			if (mode == HybridStore.StoreMode.Load)
				this.ReadFile();
			else
				this.WriteFile();
		}

		/// <summary> True when an array or collection is stored under the key. </summary>
		internal bool Contains(ConfigKey key)
		{
			return this.entries.ContainsKey(key.ToText());
		}

		/// <summary> Keeps <paramref name="data"/> (the memory store's bytes) and writes the file. </summary>
		internal void SaveMemoryData(byte[] data)
		{
			this.memoryData = data;
			this.WriteFile();
		}

		/// <summary> The memory store's bytes last written or read; null when there are none. </summary>
		internal byte[] GetMemoryData()
		{
			return this.memoryData;
		}

		#region arrays
		internal void PutArray(ConfigKey key, bool[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, short[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, ushort[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, int[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, uint[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, long[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, ulong[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, float[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, double[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, byte[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, sbyte[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, decimal[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, char[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, string[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray(ConfigKey key, Complex[] values)
		{
			this.Store(key, values);
		}

		internal void PutArray<T>(ConfigKey key, T[] values) where T : struct
		{
			this.Store(key, values);
		}
		#endregion

		#region collections
		internal void PutCollection(ConfigKey key, ICollection<bool> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<short> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<ushort> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<int> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<uint> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<long> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<ulong> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<float> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<double> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<byte> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<sbyte> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<decimal> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<char> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<string> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection(ConfigKey key, ICollection<Complex> values)
		{
			this.Store(key, values);
		}

		internal void PutCollection<T>(ConfigKey key, ICollection<T> values) where T : struct
		{
			this.Store(key, values);
		}
		#endregion

		#region reading
		/// <summary>
		/// The array under the key. Every element is stored with its type, so the element size the
		/// caller passes is not needed for decoding.
		/// </summary>
		internal T[] GetArray<T>(ConfigKey key, int elementSize)
		{
			object[] stored = this.Get(key);
			T[] values = new T[stored.Length];
			for (int index = 0; index < stored.Length; ++index)
				values[index] = Cast<T>(key, stored[index]);
			return values;
		}

		/// <summary> Clears <paramref name="target"/> and fills it with the entry under the key. </summary>
		internal void GetCollection<T>(ConfigKey key, ICollection<T> target, int elementSize)
		{
			T[] values = this.GetArray<T>(key, elementSize);
			target.Clear();
			foreach (T value in values)
				target.Add(value);
		}

		internal T[] GetArray<T>(ConfigKey key) where T : struct
		{
			return this.GetArray<T>(key, 0);
		}

		internal void GetCollection<T>(ConfigKey key, ICollection<T> target) where T : struct
		{
			this.GetCollection<T>(key, target, 0);
		}
		#endregion

		void Store(ConfigKey key, IEnumerable values)
		{
			List<object> items = new List<object>();
			foreach (object value in values)
				items.Add(value);
			this.entries[key.ToText()] = items.ToArray();
			if (this.writeThrough)
				this.WriteFile();
		}

		object[] Get(ConfigKey key)
		{
			object[] stored;
			if (!this.entries.TryGetValue(key.ToText(), out stored))
				throw new KeyNotFoundException("The file store has no entry \"" + key.ToText() + "\".");
			return stored;
		}

		static T Cast<T>(ConfigKey key, object value)
		{
			if (value is T)
				return (T)value;
			if (value == null && default(T) == null)
				return default(T);
			throw new InvalidCastException("The entry \"" + key.ToText() + "\" holds " + (value == null ? "null" : value.GetType().Name) + " elements, not " + typeof(T).Name + ".");
		}

		void ReadFile()
		{
			if (!File.Exists(this.fileName))
				throw new FileNotFoundException("The store file does not exist.", this.fileName);
			using (BinaryReader reader = new BinaryReader(File.OpenRead(this.fileName), System.Text.Encoding.UTF8))
			{
				byte[] signature = reader.ReadBytes(Signature.Length);
				for (int index = 0; index < Signature.Length; ++index)
					if (signature.Length != Signature.Length || signature[index] != Signature[index])
						throw new InvalidDataException("\"" + this.fileName + "\" is not a store file.");
				int version = reader.ReadInt32();
				if (version != FormatVersion)
					throw new InvalidDataException("Unknown store file format " + version + ".");
				int length = reader.ReadInt32();
				this.memoryData = length < 0 ? null : reader.ReadBytes(length);
				int count = reader.ReadInt32();
				this.entries.Clear();
				for (int entry = 0; entry < count; ++entry)
				{
					string key = reader.ReadString();
					object[] items = new object[reader.ReadInt32()];
					for (int index = 0; index < items.Length; ++index)
						items[index] = MemoryStore.ReadItem(reader);
					this.entries[key] = items;
				}
			}
		}

		void WriteFile()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.UTF8))
				{
					writer.Write(Signature);
					writer.Write(FormatVersion);
					if (this.memoryData == null)
						writer.Write(-1);
					else
					{
						writer.Write(this.memoryData.Length);
						writer.Write(this.memoryData);
					}
					writer.Write(this.entries.Count);
					foreach (KeyValuePair<string, object[]> pair in this.entries)
					{
						writer.Write(pair.Key);
						writer.Write(pair.Value.Length);
						foreach (object item in pair.Value)
							MemoryStore.WriteItem(writer, item);
					}
				}
				File.WriteAllBytes(this.fileName, stream.ToArray());
			}
		}
	}
}
