namespace BrivaTia
{
    /// <summary>
    /// Where one loudspeaker of a cluster sits: its placement and the name of its box type.
    /// </summary>
    internal class SpeakerLayout
    {
        private Payload geometry;

        internal Payload Geometry
        {
            get
            {
                return this.geometry;
            }
        }

        internal string Notes { get; set; }
    }
}
