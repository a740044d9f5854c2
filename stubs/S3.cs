// Stands in for the host maker's base library (namespace S3). ArrayFile2, FbyFile, NamedValueList, SpeakerArray3 and
// Waveform import the namespace but call none of its members, so this stand-in only makes the namespace exist.
namespace S3
{
    /// <summary>
    /// Names the stand-in; the plug-in uses nothing from this namespace.
    /// </summary>
    public static class LibraryInfo
    {
        public const string Name = "S3 stand-in";
    }
}
