// Stands in for the host maker's loudspeaker balloon library (namespace S3.Acoustic.LoudspeakerBalloon).
// BalloonData, ChannelState, MainSection, Panel2 and SolarArray import the namespace but call none of its members (the balloon
// data types they work with are the plug-in's own, in src), so this stand-in holds one empty marker to make the namespace exist.
namespace S3.Acoustic.LoudspeakerBalloon
{
    public static class LibraryInfo
    {
    }
}
