namespace BrivaTia
{
	/// <summary>
	/// Marks a record that can be edited as an item of an IIndexedList.
	/// </summary>
	public interface IEditable
	{
	}
}
