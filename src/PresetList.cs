namespace BrivaTia
{
	/// <summary>
	/// The cluster setups of the library: named cluster layouts.
	/// </summary>
	public class PresetList : CopyableList<SourceEntry>
	{
		public PresetList Clone()
		{
			PresetList copy = new PresetList();
			this.CopyTo(copy);
			return copy;
		}
	}
}
