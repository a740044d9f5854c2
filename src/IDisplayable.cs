namespace BrivaTia
{
	/// <summary>
	/// Marks a named record that can be shown as an item of an IIndexedTable.
	/// </summary>
	public interface IDisplayable
	{
	}
}
