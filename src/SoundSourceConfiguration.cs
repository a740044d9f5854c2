using System.Collections.Generic;

namespace BrivaTia
{
    /// <summary>
    /// One cluster setup of a library of kind Cluster, with the library's box types by name.
    /// </summary>
    public class SoundSourceConfiguration
    {
        private readonly Dictionary<string, IBand> soundSources;
        private readonly SourceEntry setup;

        internal SoundSourceConfiguration(Dictionary<string, IBand> soundSources, SourceEntry setup)
        {
            this.soundSources = soundSources;
            this.setup = setup;
        }
    }
}
