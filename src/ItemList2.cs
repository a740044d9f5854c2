/*
 * A collection of PositionedLabel items with a copying Clone and an AddItem that returns whatever
 * Add returns.
 */
namespace BrivaTia
{
	public class ItemList2 : ItemCollection<PositionedLabel>
	{
		public ItemList2 Clone()
		{
			var copy = new ItemList2();
			checked
			{
				this.CopyTo(copy);
				return copy;
			}
		}

		public int AddItem(PositionedLabel item)
		{
			return this.Add(item);
		}
	}
}
