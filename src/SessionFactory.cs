using System.IO;

namespace BrivaTia
{
	/// <summary>
	/// Opens the plug-in's loudspeaker library file as a session.
	/// </summary>
	public static class SessionFactory
	{
		/// <summary>
		/// Loads the library, links each section to its source definition and wraps it in a
		/// SessionLoader. Throws when the file is missing or cannot be read as a library (and, from
		/// SessionLoader, when it is not a line array).
		/// </summary>
		public static SessionLoader Open(FileInfo file)
		{
			if (file == null || !file.Exists)
			{
				throw new FileNotFoundException("Library file not found.", file == null ? "" : file.FullName);
			}
			SpeakerItem item;
			if (!SpeakerItemLoader.TryLoad(file.FullName, out item))
			{
				throw new InvalidDataException(file.Name + " is not a readable loudspeaker library.");
			}
			item.Set.LinkFilterGroups();
			return new SessionLoader(item);
		}
	}
}
