namespace BrivaTia
{
	/// <summary>
	/// Formats a path or name for a message: quoted, so empty names and surrounding blanks stay
	/// visible.
	/// </summary>
	public static class PathDisplay
	{
		public static string a(string text)
		{
			return "\"" + (text ?? "") + "\"";
		}
	}
}
