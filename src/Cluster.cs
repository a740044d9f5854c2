/*
 * Wraps a speaker item of category Cluster. It builds one SequenceModel per box type and one
 * SoundSourceConfiguration per preset, each keyed by name. Preset configurations are built from
 * the box-type dictionary, so that dictionary must be filled first.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia
{
    public class Cluster
    {
        private readonly SpeakerItem _gll;
        private readonly Dictionary<string, IBand> _soundSources;
        private readonly Dictionary<string, SoundSourceConfiguration> _soundSourceConfiguration;

        internal Cluster(SpeakerItem gll)
        {
            if (gll == null)
            {
                throw new ArgumentNullException();
            }
            if (gll.Category != SpeakerItem.SpeakerKind.Cluster)
            {
                throw new ArgumentException("gll-file is not of gll-type Cluster!");
            }
            _gll = gll;
            _soundSources = new Dictionary<string, IBand>();
            // Dictionary.Add throws if two box types share a name; the preset loop below behaves
            // the same way.
            for (var sourceIndex = 0; sourceIndex < _gll.Set.BoxTypes.Count; sourceIndex++)
            {
                _soundSources.Add(_gll.Set.BoxTypes[sourceIndex].Name, new SequenceModel(_gll, _gll.Set.BoxTypes[sourceIndex]));
            }
            _soundSourceConfiguration = new Dictionary<string, SoundSourceConfiguration>();
            for (var sourceConfigurationIndex = 0; sourceConfigurationIndex < _gll.Set.Presets.Count; sourceConfigurationIndex++)
            {
                _soundSourceConfiguration.Add(_gll.Set.Presets[sourceConfigurationIndex].Name, new SoundSourceConfiguration(_soundSources, _gll.Set.Presets[sourceConfigurationIndex]));
            }
        }
        public SpeakerItem Gll
        {
            get { return _gll; }
        }
        /// <summary>
        /// Each read returns a new dictionary holding the same value instances, so adding or
        /// removing keys does not affect the cluster.
        /// </summary>
        public Dictionary<string, IBand> SoundSources { get { return new Dictionary<string, IBand>(_soundSources); } }
        public Dictionary<string, SoundSourceConfiguration> SoundSourceConfiguration { get { return new Dictionary<string, SoundSourceConfiguration>(_soundSourceConfiguration); } }
        /// <summary>
        /// Each call creates a new network bound to this cluster.
        /// </summary>
        public ClusterNetwork ClusterNetwork()
        {
            var cn = new ClusterNetwork(this);
            return cn;
        }
    }
}
