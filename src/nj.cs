using System.Collections.Generic;
using System.Security.Cryptography;

namespace BrivaTia
{
	/// <summary>
	/// The licence decoder LicenseVerifier calls. This build has neither the decoding nor the
	/// verification key, so it refuses every licence: nothing is decoded, no key is handed out,
	/// and the check always fails with empty results.
	/// </summary>
	internal static class nj
	{
		/// <summary>
		/// Decodes nothing: the result is always empty.
		/// </summary>
		public static void b(byte[] data, out byte[] decoded)
		{
			decoded = new byte[0];
		}

		/// <summary>
		/// There is no verification key, so there is no provider.
		/// </summary>
		public static DSACryptoServiceProvider d()
		{
			return null;
		}

		/// <summary>
		/// Refuses the licence: returns false, with empty outputs and the blocked flag set.
		/// </summary>
		public static bool a(ByteBuffer buffer, DSACryptoServiceProvider provider, out string licensee, out double version, out System.DateTime date, out List<int> featureCodes, out List<string> betaKeys, out List<string> betaValues, out List<string> alphaKeys, out List<string> alphaValues, out List<string> gammaKeys, out List<string> gammaValues, out List<string> deltaKeys, out List<string> deltaValues, out bool blocked)
		{
			licensee = "";
			version = 0.0;
			date = default(System.DateTime);
			featureCodes = new List<int>();
			betaKeys = new List<string>();
			betaValues = new List<string>();
			alphaKeys = new List<string>();
			alphaValues = new List<string>();
			gammaKeys = new List<string>();
			gammaValues = new List<string>();
			deltaKeys = new List<string>();
			deltaValues = new List<string>();
			blocked = true;
			return false;
		}
	}
}
