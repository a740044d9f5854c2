namespace BrivaTia
{
	/// <summary>
	/// ItemCollection of named, displayable records, as a table that can be searched by name.
	/// </summary>
	public class CopyableList<T> : ItemCollection<T>, IIndexedTable where T : class
	{
		public CopyableList()
		{
		}

		IDisplayable IIndexedTable.this[int index]
		{
			get
			{
				return this.CaMyItems[index] as IDisplayable;
			}
			set
			{
				this.CaMyItems[index] = (T)(object)value;
			}
		}
	}
}
