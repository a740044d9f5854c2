using System;
using System.IO;

namespace BrivaTia
{
	/// <summary>
	/// Whole-file reads and writes and the path helpers the file code uses.
	/// </summary>
	public static class FileStore2
	{
		/// <summary>
		/// False, with null data, when the file is missing or cannot be read.
		/// </summary>
		public static bool TryReadAllBytes(string path, out byte[] data)
		{
			data = null;
			try
			{
				if (string.IsNullOrEmpty(path) || !File.Exists(path))
				{
					return false;
				}
				data = File.ReadAllBytes(path);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		public static void WriteAllBytes(string path, byte[] data)
		{
			File.WriteAllBytes(path, data ?? new byte[0]);
		}

		/// <summary>
		/// True when the file exists.
		/// </summary>
		public static bool FileExists(string path)
		{
			return !string.IsNullOrEmpty(path) && File.Exists(path);
		}

		/// <summary>
		/// The path with its extension replaced; the extension may be given with or without dot.
		/// </summary>
		public static string ChangeExtension(string path, string extension)
		{
			extension = extension ?? "";
			if (extension.Length > 0 && !extension.StartsWith("."))
			{
				extension = "." + extension;
			}
			return Path.ChangeExtension(path, extension);
		}

		/// <summary>
		/// A relative path resolved against the folder; rooted paths are returned as they are.
		/// </summary>
		public static string m(string path, string folder)
		{
			if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path) || string.IsNullOrEmpty(folder))
			{
				return path;
			}
			return Path.GetFullPath(Path.Combine(folder, path));
		}

		/// <summary>
		/// The folder of a file path ("" when there is none).
		/// </summary>
		public static string c(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return "";
			}
			return Path.GetDirectoryName(path) ?? "";
		}

		/// <summary>
		/// The extension of the path, with the dot when withDot is true.
		/// </summary>
		public static string GetExtension(string path, bool withDot)
		{
			string extension = Path.GetExtension(path ?? "") ?? "";
			if (!withDot && extension.StartsWith("."))
			{
				extension = extension.Substring(1);
			}
			return extension;
		}

		/// <summary>
		/// The file name of the path without its folder.
		/// </summary>
		public static string g(string path)
		{
			return Path.GetFileName(path ?? "") ?? "";
		}
	}
}
