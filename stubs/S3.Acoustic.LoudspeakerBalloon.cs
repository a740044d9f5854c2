// Stands in for the host maker's loudspeaker balloon library (namespace S3.Acoustic.LoudspeakerBalloon).
// BalloonData, ChannelState, MainSection, Panel2 and SolarArray import the namespace but call none of its members (the balloon
// data types they work with are the plug-in's own, in src), so this stand-in only makes the namespace exist.
namespace S3.Acoustic.LoudspeakerBalloon
{
    /// <summary>
    /// Names the stand-in; the plug-in uses nothing from this namespace.
    /// </summary>
    public static class LibraryInfo
    {
        public const string Name = "S3.Acoustic.LoudspeakerBalloon stand-in";
    }
}
