// Stands in for the host maker's base library (namespaces S3, S3.Base and S3.Base.Extensions). ArrayFile2, FbyFile,
// NamedValueList, SpeakerArray3, Waveform and PlanarMesh import these namespaces but call none of their members; a
// namespace only exists in an assembly through a type, so each holds one empty marker.
namespace S3
{
    public static class LibraryInfo
    {
    }
}

namespace S3.Base
{
    public static class LibraryInfo
    {
    }
}

namespace S3.Base.Extensions
{
    public static class LibraryInfo
    {
    }
}
