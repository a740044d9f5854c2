namespace BrivaTia
{
	/// <summary>
	/// The sections (sources placed in the box) of a box type.
	/// </summary>
	public class SectionList : CopyableList<Panel2>
	{
		public SectionList Clone()
		{
			SectionList copy = new SectionList();
			this.CopyTo(copy);
			return copy;
		}
	}
}
