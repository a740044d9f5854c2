namespace BrivaTia
{
    /// <summary>
    /// Works on a library of kind Loudspeaker; each call of Loudspeaker.LoudspeakerBalloonAnalysis() makes a new one.
    /// </summary>
    public class LoudspeakerBalloonAnalysis
    {
        private readonly Loudspeaker loudspeaker;

        internal LoudspeakerBalloonAnalysis(Loudspeaker loudspeaker)
        {
            this.loudspeaker = loudspeaker;
        }
    }
}
