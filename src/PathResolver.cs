using System.IO;

namespace BrivaTia
{
    /// <summary>
    /// Finds the folder the plug-in assembly was loaded from; the data file ships beside it.
    /// </summary>
    internal static class PathResolver
    {
        /// <summary>
        /// The plug-in's folder with a trailing separator, so a file name can be appended directly.
        /// </summary>
        internal static string GetPluginFolder()
        {
            var location = typeof(PathResolver).Assembly.Location;
            var directory = Path.GetDirectoryName(Path.GetFullPath(location));

            if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                directory += Path.DirectorySeparatorChar;
            }

            return directory;
        }
    }
}
