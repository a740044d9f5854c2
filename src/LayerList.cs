namespace BrivaTia
{
	/// <summary>
	/// The input configurations of a box type.
	/// </summary>
	public class LayerList : CopyableList<InputConfiguration>
	{
		public LayerList Clone()
		{
			LayerList copy = new LayerList();
			this.CopyTo(copy);
			return copy;
		}
	}
}
