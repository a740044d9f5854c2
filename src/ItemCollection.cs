using System;
using System.Collections;

namespace BrivaTia
{
	/// <summary>
	/// Ordered list of records that reads and writes itself as one framed record: Int32 length,
	/// Int16 marker 0, Int16 version 0, Int32 count, then every item as its own record. Items are
	/// copied through IBoxed.GetValue and found by name through INamedValue.
	/// </summary>
	public class ItemCollection<T> : IIndexedList, ISampleProcessor, ISampleWriter where T : class
	{
		protected ArrayList CaMyItems = new ArrayList();

		public ItemCollection()
		{
		}

		public int Count
		{
			get
			{
				return this.CaMyItems.Count;
			}
		}

		public T this[int index]
		{
			get
			{
				return (T)this.CaMyItems[index];
			}
			set
			{
				this.CaMyItems[index] = value;
			}
		}

		IEditable IIndexedList.this[int index]
		{
			get
			{
				return this.CaMyItems[index] as IEditable;
			}
			set
			{
				this.CaMyItems[index] = (T)(object)value;
			}
		}

		/// <summary>
		/// Appends the item and returns its index.
		/// </summary>
		public int Add(T item)
		{
			return this.CaMyItems.Add(item);
		}

		/// <summary>
		/// Removes the item at the index.
		/// </summary>
		public void RemoveAt(int index)
		{
			this.CaMyItems.RemoveAt(index);
		}

		public void Clear()
		{
			this.CaMyItems.Clear();
		}

		public void Reset()
		{
			this.Clear();
		}

		/// <summary>
		/// Replaces the target's items with copies of this list's items.
		/// </summary>
		public void CopyTo(ItemCollection<T> target)
		{
			if (target == null || target == this)
			{
				return;
			}
			target.CaMyItems.Clear();
			for (int i = 0; i < this.CaMyItems.Count; i++)
			{
				target.CaMyItems.Add(CopyItem((T)this.CaMyItems[i]));
			}
		}

		protected static T CopyItem(T item)
		{
			IBoxed boxed = item as IBoxed;
			if (boxed != null)
			{
				return (T)boxed.GetValue();
			}
			return item;
		}

		/// <summary>
		/// Index of the first item with the name, -1 when there is none.
		/// </summary>
		public int IndexOf(string name)
		{
			for (int i = 0; i < this.CaMyItems.Count; i++)
			{
				INamedValue named = this.CaMyItems[i] as INamedValue;
				if (named != null && named.Name == name)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The first item with the name, null when there is none.
		/// </summary>
		public T Find(string name)
		{
			int index = this.IndexOf(name);
			return index < 0 ? null : this[index];
		}

		protected virtual T CreateItem()
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}

		/// <summary>
		/// Replaces the items with those read; returns 0, or -1 (list left empty) when the record
		/// or one of its items cannot be read.
		/// </summary>
		public int Process(IIntegerReader reader)
		{
			long start = reader.ReadInt64();
			int length = reader.ReadInt32();
			this.CaMyItems.Clear();
			if (length <= 0)
			{
				return -1;
			}
			short marker = reader.ReadInt16();
			short version = reader.ReadInt16();
			int count = reader.ReadInt32();
			if (marker != 0 || version < 0 || count < 0 || count > length)
			{
				reader.SeekInt64(start + length);
				return -1;
			}
			for (int i = 0; i < count; i++)
			{
				T item = this.CreateItem();
				ISampleProcessor processor = item as ISampleProcessor;
				if (processor == null || processor.Process(reader) != 0 || reader.ReadInt64() > start + length)
				{
					this.CaMyItems.Clear();
					reader.SeekInt64(start + length);
					return -1;
				}
				this.CaMyItems.Add(item);
			}
			reader.SeekInt64(start + length);
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			writer.WriteInt16(0);
			writer.WriteInt32(this.CaMyItems.Count);
			for (int i = 0; i < this.CaMyItems.Count; i++)
			{
				ISampleWriter item = this.CaMyItems[i] as ISampleWriter;
				if (item == null)
				{
					throw new InvalidOperationException(typeof(T).Name + " cannot be written.");
				}
				item.Write(writer);
			}
			scope.End();
		}
	}
}
