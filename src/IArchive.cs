using System;
using System.Collections.Generic;
using System.Numerics;

namespace BrivaTia
{
	/// <summary>
	/// A keyed archive of values, arrays and collections. Keys that hold no entry read as the given
	/// default. The internal members keep the bookkeeping of SerializationHelper: the type name and
	/// version of a saved object, references to a key saved before, and null markers.
	/// </summary>
	public abstract class IArchive
	{
		/// <summary>
		/// T is limited to value types, so class instances cannot go through these overloads; text
		/// goes through the string overloads of PutValue.
		/// </summary>
		public abstract void PutObject<T>(ConfigKey key, T value) where T : struct;
		public abstract void PutObject<T>(ConfigKey key, T[] values) where T : struct;
		public abstract void PutObject<T>(ConfigKey key, ICollection<T> values) where T : struct;
		/// <summary>
		/// The out parameter is always assigned, with defaultValue when the key holds no entry, so
		/// callers need not preset it. A stored value equal to the default reads the same as a
		/// missing key; use Contains to tell them apart.
		/// </summary>
		public abstract void GetObject<T>(ConfigKey key, out T value, T defaultValue) where T : struct;
		public abstract void GetObject<T>(ConfigKey key, out T[] values, T[] defaultValues) where T : struct;
		/// <summary>
		/// Reads into a collection the caller supplies instead of returning a new one, so the
		/// target keeps its own type; defaults is what the key yields when it holds no entry.
		/// </summary>
		public abstract void GetObject<T>(ConfigKey key, ICollection<T> target, ICollection<T> defaults) where T : struct;

		/// <summary>
		/// Overloads resolve on the static type of the argument. A bare integer literal goes to the
		/// int overload, so cast it to store a short, byte or other width. An array argument picks
		/// the array overload as the exact match, although arrays also implement
		/// ICollection&lt;T&gt;. A List&lt;T&gt; picks the ICollection overload.
		/// </summary>
		public abstract void PutValue(ConfigKey key, bool value);
		public abstract void PutValue(ConfigKey key, bool[] values);
		public abstract void PutValue(ConfigKey key, ICollection<bool> values);
		/// <summary>
		/// Each type has the same six members: single value, array and collection, for put and get.
		/// A type added here needs all six to keep reads symmetric with writes.
		/// </summary>
		public abstract void GetValue(ConfigKey key, out bool value, bool defaultValue);
		public abstract void GetValue(ConfigKey key, out bool[] values, bool[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<bool> target, ICollection<bool> defaults);
		public abstract void PutValue(ConfigKey key, short value);
		public abstract void PutValue(ConfigKey key, short[] values);
		public abstract void PutValue(ConfigKey key, ICollection<short> values);
		public abstract void GetValue(ConfigKey key, out short value, short defaultValue);
		public abstract void GetValue(ConfigKey key, out short[] values, short[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<short> target, ICollection<short> defaults);
		public abstract void PutValue(ConfigKey key, ushort value);
		public abstract void PutValue(ConfigKey key, ushort[] values);
		public abstract void PutValue(ConfigKey key, ICollection<ushort> values);
		public abstract void GetValue(ConfigKey key, out ushort value, ushort defaultValue);
		public abstract void GetValue(ConfigKey key, out ushort[] values, ushort[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<ushort> target, ICollection<ushort> defaults);
		public abstract void PutValue(ConfigKey key, int value);
		public abstract void PutValue(ConfigKey key, int[] values);
		public abstract void PutValue(ConfigKey key, ICollection<int> values);
		public abstract void GetValue(ConfigKey key, out int value, int defaultValue);
		public abstract void GetValue(ConfigKey key, out int[] values, int[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<int> target, ICollection<int> defaults);
		public abstract void PutValue(ConfigKey key, uint value);
		public abstract void PutValue(ConfigKey key, uint[] values);
		public abstract void PutValue(ConfigKey key, ICollection<uint> values);
		public abstract void GetValue(ConfigKey key, out uint value, uint defaultValue);
		public abstract void GetValue(ConfigKey key, out uint[] values, uint[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<uint> target, ICollection<uint> defaults);
		public abstract void PutValue(ConfigKey key, long value);
		public abstract void PutValue(ConfigKey key, long[] values);
		public abstract void PutValue(ConfigKey key, ICollection<long> values);
		public abstract void GetValue(ConfigKey key, out long value, long defaultValue);
		public abstract void GetValue(ConfigKey key, out long[] values, long[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<long> target, ICollection<long> defaults);
		public abstract void PutValue(ConfigKey key, ulong value);
		public abstract void PutValue(ConfigKey key, ulong[] values);
		public abstract void PutValue(ConfigKey key, ICollection<ulong> values);
		public abstract void GetValue(ConfigKey key, out ulong value, ulong defaultValue);
		public abstract void GetValue(ConfigKey key, out ulong[] values, ulong[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<ulong> target, ICollection<ulong> defaults);
		public abstract void PutValue(ConfigKey key, float value);
		public abstract void PutValue(ConfigKey key, float[] values);
		public abstract void PutValue(ConfigKey key, ICollection<float> values);
		public abstract void GetValue(ConfigKey key, out float value, float defaultValue);
		public abstract void GetValue(ConfigKey key, out float[] values, float[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<float> target, ICollection<float> defaults);
		public abstract void PutValue(ConfigKey key, double value);
		public abstract void PutValue(ConfigKey key, double[] values);
		public abstract void PutValue(ConfigKey key, ICollection<double> values);
		public abstract void GetValue(ConfigKey key, out double value, double defaultValue);
		public abstract void GetValue(ConfigKey key, out double[] values, double[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<double> target, ICollection<double> defaults);
		public abstract void PutValue(ConfigKey key, byte value);
		public abstract void PutValue(ConfigKey key, byte[] values);
		public abstract void PutValue(ConfigKey key, ICollection<byte> values);
		public abstract void GetValue(ConfigKey key, out byte value, byte defaultValue);
		public abstract void GetValue(ConfigKey key, out byte[] values, byte[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<byte> target, ICollection<byte> defaults);
		public abstract void PutValue(ConfigKey key, sbyte value);
		public abstract void PutValue(ConfigKey key, sbyte[] values);
		public abstract void PutValue(ConfigKey key, ICollection<sbyte> values);
		public abstract void GetValue(ConfigKey key, out sbyte value, sbyte defaultValue);
		public abstract void GetValue(ConfigKey key, out sbyte[] values, sbyte[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<sbyte> target, ICollection<sbyte> defaults);
		public abstract void PutValue(ConfigKey key, decimal value);
		public abstract void PutValue(ConfigKey key, decimal[] values);
		public abstract void PutValue(ConfigKey key, ICollection<decimal> values);
		public abstract void GetValue(ConfigKey key, out decimal value, decimal defaultValue);
		public abstract void GetValue(ConfigKey key, out decimal[] values, decimal[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<decimal> target, ICollection<decimal> defaults);
		public abstract void PutValue(ConfigKey key, char value);
		public abstract void PutValue(ConfigKey key, char[] values);
		public abstract void PutValue(ConfigKey key, ICollection<char> values);
		public abstract void GetValue(ConfigKey key, out char value, char defaultValue);
		public abstract void GetValue(ConfigKey key, out char[] values, char[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<char> target, ICollection<char> defaults);
		/// <summary>
		/// string is the only reference type among these values. Its defaults may be null, and that
		/// null is then what a missing key reads as.
		/// </summary>
		public abstract void PutValue(ConfigKey key, string value);
		public abstract void PutValue(ConfigKey key, string[] values);
		public abstract void PutValue(ConfigKey key, ICollection<string> values);
		public abstract void GetValue(ConfigKey key, out string value, string defaultValue);
		public abstract void GetValue(ConfigKey key, out string[] values, string[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<string> target, ICollection<string> defaults);
		public abstract void PutValue(ConfigKey key, Complex value);
		public abstract void PutValue(ConfigKey key, Complex[] values);
		public abstract void PutValue(ConfigKey key, ICollection<Complex> values);
		public abstract void GetValue(ConfigKey key, out Complex value, Complex defaultValue);
		public abstract void GetValue(ConfigKey key, out Complex[] values, Complex[] defaultValues);
		public abstract void GetValue(ConfigKey key, ICollection<Complex> target, ICollection<Complex> defaults);

		/// <summary>
		/// True when the key holds a value, an array, a collection or a null marker.
		/// </summary>
		public abstract bool Contains(ConfigKey key);

		/// <summary>
		/// True when an object's type name or a single value is stored under the key.
		/// </summary>
		internal abstract bool Exists(ConfigKey key);
		/// <summary> The type name of the object saved under the key. </summary>
		internal abstract string ReadString(ConfigKey key);
		/// <summary> The major version of the object saved under the key. </summary>
		internal abstract int ReadSize(ConfigKey key);
		/// <summary> The minor version of the object saved under the key. </summary>
		internal abstract int ReadCount(ConfigKey key);
		/// <summary> True when the key holds only a reference to another key. </summary>
		internal abstract bool IsEmptyEntry(ConfigKey key);
		/// <summary> The key a reference entry points to. </summary>
		internal abstract ConfigKey ResolveKey(ConfigKey key);
		/// <summary>
		/// True when the key holds a null marker. Such a key counts for Contains even though it
		/// carries no value.
		/// </summary>
		internal abstract bool IsNullEntry(ConfigKey key);
		internal abstract void WriteString(ConfigKey key, string value);
		internal abstract void WriteInt(ConfigKey key, int value);
		internal abstract void WriteSize(ConfigKey key, int value);
		/// <summary> Writes a reference entry; the value is the text of the referenced key. </summary>
		internal abstract void WriteLabel(ConfigKey key, string value);
		/// <summary>
		/// Writes a null marker under the key, which Contains then reports as present.
		/// </summary>
		internal abstract void WriteNull(ConfigKey key);
		/// <summary> True when the archive keeps the versions of saved objects. </summary>
		internal abstract bool IsPersistent { get; }
	}
}
