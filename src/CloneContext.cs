namespace BrivaTia
{
	/// <summary>
	/// An identity token. Each object owns one instance; clone maps and save contexts use it as a key
	/// to recognise the same object again. Equality is reference equality.
	/// </summary>
	public sealed class CloneContext
	{
		public CloneContext()
		{
		}
	}
}
