#region INCLUDES
using System;
using System.Collections.Generic;
using System.Numerics;
#endregion

namespace BrivaTia
{
	public partial class HybridStore
	{
		#region STORAGE METHODS

		#region DATA TYPE: object
		/// <summary>
		/// Single objects are read from memory only; the default is used when the key is absent
		/// there.
		/// </summary>
		public override void GetObject<T>(ConfigKey key, out T value, T defaultValue)
		{
			// call our helper to do it
			this.memoryStore.GetValue<T>(key, out value, defaultValue);
		}
		/// <summary>
		/// Lookup order is file first, then memory, then the default; a file entry wins over a
		/// memory entry for the same key.
		/// </summary>
		public override void GetObject<T>(ConfigKey key, out T[] values, T[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<T>(key);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// The only array entry expected in memory is the null marker left by putting a
				// null array.
				if (memoryStore.IsNullEntry(key)) 
				{
					values = null;
				}
				else
				{
					// Any other memory entry under an array key breaks the rule that arrays live
					// in the file, so reading fails loudly.
					throw new Exception("Struct array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// The caller's target is filled in place; on the default path it is cleared first, so it
		/// ends as a copy of defaults, not a merge.
		/// </summary>
		public override void GetObject<T>(ConfigKey key, ICollection<T> target, ICollection<T> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<T>(key, target);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (T loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: bool
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out bool value, bool defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<bool>(key, defaultValue);
		}
		/// <summary>
		/// File first, then the memory null marker, then the default; the number passed with the
		/// key is the element size in bytes, 1 for bool.
		/// </summary>
		public override void GetValue(ConfigKey key, out bool[] values, bool[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<bool>(key, 1);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<bool> target, ICollection<bool> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<bool>(key, target, 1);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (bool loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: short
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out short value, short defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<short>(key, defaultValue);
		}
		/// <summary>
		/// Element size 2 for short arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out short[] values, short[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<short>(key, 2);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<short> target, ICollection<short> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<short>(key, target, 2);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (short loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: ushort
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out ushort value, ushort defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<ushort>(key, defaultValue);
		}
		/// <summary>
		/// Element size 2 for ushort arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out ushort[] values, ushort[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<ushort>(key, 2);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<ushort> target, ICollection<ushort> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<ushort>(key, target, 2);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (ushort loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: int
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out int value, int defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<int>(key, defaultValue);
		}
		/// <summary>
		/// Element size 4 for int arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out int[] values, int[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<int>(key, 4);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<int> target, ICollection<int> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<int>(key, target, 4);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (int loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: uint
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out uint value, uint defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<uint>(key, defaultValue);
		}
		/// <summary>
		/// Element size 4 for uint arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out uint[] values, uint[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<uint>(key, 4);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<uint> target, ICollection<uint> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<uint>(key, target, 4);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (uint loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: long
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out long value, long defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<long>(key, defaultValue);
		}
		/// <summary>
		/// Element size 8 for long arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out long[] values, long[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<long>(key, 8);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<long> target, ICollection<long> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<long>(key, target, 8);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (long loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: ulong
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out ulong value, ulong defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<ulong>(key, defaultValue);
		}
		/// <summary>
		/// Element size 8 for ulong arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out ulong[] values, ulong[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<ulong>(key, 8);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<ulong> target, ICollection<ulong> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<ulong>(key, target, 8);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (ulong loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: float
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out float value, float defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<float>(key, defaultValue);
		}
		/// <summary>
		/// Element size 4 for float arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out float[] values, float[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<float>(key, 4);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<float> target, ICollection<float> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<float>(key, target, 4);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (float loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: double
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out double value, double defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<double>(key, defaultValue);
		}
		/// <summary>
		/// Element size 8 for double arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out double[] values, double[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<double>(key, 8);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<double> target, ICollection<double> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<double>(key, target, 8);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (double loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: byte
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out byte value, byte defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<byte>(key, defaultValue);
		}
		/// <summary>
		/// Element size 1 for byte arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out byte[] values, byte[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<byte>(key, 1);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<byte> target, ICollection<byte> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<byte>(key, target, 1);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (byte loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: sbyte
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out sbyte value, sbyte defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<sbyte>(key, defaultValue);
		}
		/// <summary>
		/// Element size 1 for sbyte arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out sbyte[] values, sbyte[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<sbyte>(key, 1);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<sbyte> target, ICollection<sbyte> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<sbyte>(key, target, 1);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (sbyte loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: decimal
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out decimal value, decimal defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<decimal>(key, defaultValue);
		}
		/// <summary>
		/// Element size 16 for decimal arrays read from the file.
		/// </summary>
		public override void GetValue(ConfigKey key, out decimal[] values, decimal[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<decimal>(key, 16);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<decimal> target, ICollection<decimal> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<decimal>(key, target, 16);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (decimal loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: char
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out char value, char defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<char>(key, defaultValue);
		}
		/// <summary>
		/// The char reader passes 16 as the size argument, the same value used for decimal, string
		/// and Complex.
		/// </summary>
		public override void GetValue(ConfigKey key, out char[] values, char[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<char>(key, 16);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<char> target, ICollection<char> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<char>(key, target, 16);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (char loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: string
		/// <summary>
		/// Single values come from memory only; a stored null string is whatever the memory store
		/// returns for it.
		/// </summary>
		public override void GetValue(ConfigKey key, out string value, string defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<string>(key, defaultValue);
		}
		/// <summary>
		/// Strings have no fixed width; 16 is passed as the size argument here as for the other
		/// wide types.
		/// </summary>
		public override void GetValue(ConfigKey key, out string[] values, string[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<string>(key, 16);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<string> target, ICollection<string> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<string>(key, target, 16);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (string loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		#region DATA TYPE: Complex
		/// <summary>
		/// Single values come from memory only, falling back to the given default.
		/// </summary>
		public override void GetValue(ConfigKey key, out Complex value, Complex defaultValue)
		{
			// call our helper to do it
			value = this.memoryStore.GetValue<Complex>(key, defaultValue);
		}
		/// <summary>
		/// Element size 16 for Complex arrays, two 8-byte doubles per element.
		/// </summary>
		public override void GetValue(ConfigKey key, out Complex[] values, Complex[] defaultValues)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				values = fileStore.GetArray<Complex>(key, 16);
			}
			// does it exist in memory?
			else if (memoryStore.Contains(key))
			{
				// return the stored value
				if (this.IsNullEntry(key))
				{
					// Returned as null, not the default, so a stored null array stays
					// distinguishable from a missing one.
					values = null;
				}
				else
				{
					// A non-null memory entry under an array key means the storage rule was
					// broken.
					throw new Exception("Array entry in memory dictionary which does not refer to null. This should not happen...");
				}
			}
			// entry does not exist
			else
			{
				// return default value
				values = defaultValues;
			}
		}
		/// <summary>
		/// Collection reads never consult memory; an entry not in the file always yields a copy of
		/// defaults.
		/// </summary>
		public override void GetValue(ConfigKey key, ICollection<Complex> target, ICollection<Complex> defaults)
		{
			// does it exist?
			if (fileStore.Contains(key))
			{
				// return the data stored in the file
				fileStore.GetCollection<Complex>(key, target, 16);
			}
			else
			{
				// clear the collection
				target.Clear();

				// entry is not in the file: return the default collection
				foreach (Complex loopVariable in defaults)
				{
					// just copy each item
					target.Add(loopVariable);
				}
			}
		}
		#endregion

		/// <summary>
		/// True for a key in either store, including a key whose only entry is a null marker in
		/// memory.
		/// </summary>
		public override bool Contains(ConfigKey key)
		{
			// check if it is in memory or the file
			return ((memoryStore.Contains(key))|| (fileStore.Contains(key)));
		}
		#endregion
	}
}
