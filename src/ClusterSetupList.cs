/*
 * A list of ConfigEntry items whose Clone fills a new list through CopyTo.
 */
namespace BrivaTia
{
	public class ClusterSetupList : CopyableList<ConfigEntry>
	{
		public ClusterSetupList Clone()
		{
			var copy = new ClusterSetupList();
			checked
			{
				this.CopyTo(copy);
				return copy;
			}
		}
	}
}
