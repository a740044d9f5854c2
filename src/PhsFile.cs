namespace BrivaTia
{
	/// <summary>
	/// Reads and writes the phase file of an SPK loudspeaker (the "phs" file of the trio SpecFile
	/// handles): the layout of the level file (LobFile) under the kind "hs", one PatchData phase grid
	/// per band.
	/// </summary>
	public static class PhsFile
	{
		private const string Kind = "hs";

		public static bool TryRead(string path, out PatchData[] phases, out string error)
		{
			return LobFile.TryLoad(path, PhsFile.Kind, out phases, out error);
		}

		/// <summary>
		/// With failIfExists an existing file is left alone and the save fails; otherwise it is
		/// overwritten.
		/// </summary>
		public static bool TryWrite(string path, PatchData[] phases, bool failIfExists, out string error)
		{
			return LobFile.TrySave(path, PhsFile.Kind, phases, failIfExists, out error);
		}
	}
}
