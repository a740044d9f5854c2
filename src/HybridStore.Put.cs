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
		/// Single objects go to memory only, so they reach the file only through Flush.
		/// </summary>
		public override void PutObject<T>(ConfigKey key, T value)
		{
			// call our helper to do it
			this.memoryStore.PutValue<T>(key, value);
		}
		/// <summary>
		/// A null array is recorded as a null marker in memory instead of being written to the
		/// file; array reads return that marker as null.
		/// </summary>
		public override void PutObject<T>(ConfigKey key, T[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray<T>(key, values);
			}
		}
		/// <summary>
		/// Unlike arrays, a null collection cannot be stored as a null entry and is rejected.
		/// </summary>
		public override void PutObject<T>(ConfigKey key, ICollection<T> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection<T>(key, values);
		}
		#endregion

		#region DATA TYPE: bool
		/// <summary>
		/// Single values are kept in memory; arrays and collections of the same type go to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, bool value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// Passing null stores a null marker in memory, so a later read returns null rather than
		/// the default.
		/// </summary>
		public override void PutValue(ConfigKey key, bool[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws, because collection reads have no null result to return.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<bool> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: short
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, short value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, short[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<short> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: ushort
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, ushort value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, ushort[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<ushort> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: int
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, int value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, int[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<int> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: uint
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, uint value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, uint[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<uint> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: long
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, long value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, long[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<long> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: ulong
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, ulong value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, ulong[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<ulong> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: float
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, float value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, float[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<float> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: double
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, double value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, double[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<double> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: byte
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, byte value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, byte[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<byte> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: sbyte
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, sbyte value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, sbyte[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<sbyte> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: decimal
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, decimal value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, decimal[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<decimal> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: char
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, char value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, char[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<char> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: string
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, string value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, string[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<string> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#region DATA TYPE: Complex
		/// <summary>
		/// Stored in memory only until Flush writes it back.
		/// </summary>
		public override void PutValue(ConfigKey key, Complex value)
		{
			// call our helper to do it
			this.memoryStore.PutValue(key, value);
		}
		/// <summary>
		/// A null array becomes a null marker in memory; a non-null array is written to the file
		/// store.
		/// </summary>
		public override void PutValue(ConfigKey key, Complex[] values)
		{
			// check if we have to delete the entry
			if (values == null)
			{
				// call our helper to do it
				this.memoryStore.WriteNull(key);
			}
			else
			{
				// call our helper to do it
				this.fileStore.PutArray(key, values);
			}
		}
		/// <summary>
		/// A null collection throws instead of being stored as null.
		/// </summary>
		public override void PutValue(ConfigKey key, ICollection<Complex> values)
		{
			if (values == null)
			{
				throw new Exception("A collection to be saved must not be null.");
			}

			// call our helper to do it
			this.fileStore.PutCollection(key, values);
		}
		#endregion

		#endregion
	}
}
