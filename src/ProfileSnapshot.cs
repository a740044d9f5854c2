namespace BrivaTia
{
	/// <summary>
	/// The source definitions of the library, found by name from the sections that use them.
	/// </summary>
	public class ProfileSnapshot : CopyableList<SourceDefinition>
	{
		public ProfileSnapshot Clone()
		{
			ProfileSnapshot copy = new ProfileSnapshot();
			this.CopyTo(copy);
			return copy;
		}
	}
}
