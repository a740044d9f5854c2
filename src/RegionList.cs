namespace BrivaTia
{
	/// <summary>
	/// Named regions of a detailed skeleton.
	/// </summary>
	public class RegionList : ItemCollection<NamedValue2>
	{
		public int AddItem(NamedValue2 item)
		{
			return this.Add(item);
		}
	}
}
