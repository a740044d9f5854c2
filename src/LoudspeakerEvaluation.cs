namespace BrivaTia
{
    /// <summary>
    /// Works on a library of kind Loudspeaker; each call of Loudspeaker.LoudspeakerEvaluation() makes a new one.
    /// </summary>
    public class LoudspeakerEvaluation
    {
        private readonly Loudspeaker loudspeaker;

        internal LoudspeakerEvaluation(Loudspeaker loudspeaker)
        {
            this.loudspeaker = loudspeaker;
        }
    }
}
