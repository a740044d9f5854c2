namespace BrivaTia
{
	/// <summary>
	/// Reads and writes the phase file of an SPK loudspeaker (the "phs" file of the trio SpecFile
	/// handles): the layout of the level file (nf) under the kind "hs", one PatchData phase grid
	/// per band.
	/// </summary>
	public static class pj
	{
		private const string Kind = "hs";

		public static bool b(string path, out PatchData[] phases, out string error)
		{
			return nf.TryLoad(path, pj.Kind, out phases, out error);
		}

		/// <summary>
		/// With failIfExists an existing file is left alone and the save fails; otherwise it is
		/// overwritten.
		/// </summary>
		public static bool c(string path, PatchData[] phases, bool failIfExists, out string error)
		{
			return nf.TrySave(path, pj.Kind, phases, failIfExists, out error);
		}
	}
}
