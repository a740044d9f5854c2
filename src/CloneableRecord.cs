namespace BrivaTia
{
	public class CloneableRecord : ItemCollection<InputItem>
	{
		/// <summary>
		/// Copies this collection's items into a new instance via CopyTo.
		/// </summary>
		public CloneableRecord Clone()
		{
			CloneableRecord copy = new CloneableRecord();
			this.CopyTo(copy);
			return copy;
		}
	}
}
