/*
 * Wraps a speaker item of category LineArray and builds three lookups from its Set: a
 * SequenceModel per box type keyed by name, a Coordinate per connector in list order, and a
 * LabelEntry per filter group keyed by name. Each property returns a new copy of its collection,
 * so callers can change their copy without affecting the loader. LinearArrayNetwork creates a new
 * Document for this loader on each call.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia
{
    public class SessionLoader
    {
        private readonly Dictionary<string, IBand> _soundSources;
        private readonly List<Coordinate> _receivers;
        private readonly Dictionary<string, LabelEntry> _configuration;
        private readonly SpeakerItem _gll;

        internal SessionLoader(SpeakerItem gll)
        {
            if (gll == null)
            {
                throw new ArgumentNullException();
            }
            if (gll.Category != SpeakerItem.SpeakerKind.LineArray)
            {
                throw new ArgumentException("gll-file is not of gll-type Linearray!");
            }
            _gll = gll;
            _soundSources = new Dictionary<string, IBand>();

            // Dictionary.Add throws on duplicate box-type names; the filter-group loop below
            // behaves the same way.
            for (var sourceIndex = 0; sourceIndex < _gll.Set.BoxTypes.Count; sourceIndex++)
            {
                _soundSources.Add(_gll.Set.BoxTypes[sourceIndex].Name, new SequenceModel(_gll, _gll.Set.BoxTypes[sourceIndex]));
            }
            _receivers = new List<Coordinate>();
            // Receivers keep the connectors' order, so entry i here corresponds to connector i in
            // the set.
            for (var recieverIndex = 0; recieverIndex < _gll.Set.Connectors.Count; recieverIndex++)
            {
                _receivers.Add(new Coordinate(_gll.Set.Connectors[recieverIndex]));
            }

            _configuration = new Dictionary<string, LabelEntry>();
            // Each LabelEntry receives the whole speaker item as well as its own filter group.
            for (var configurationIndex = 0; configurationIndex < _gll.Set.FilterGroups.Count; configurationIndex++)
                _configuration.Add(_gll.Set.FilterGroups[configurationIndex].Name, new LabelEntry(_gll.Set.FilterGroups[configurationIndex], _gll));
        }
        public SpeakerItem Gll { get { return _gll; } }
        public IDictionary<string, IBand> SoundSources { get { return new Dictionary<string, IBand>(_soundSources); } }
        public IEnumerable<Coordinate> Receivers { get { return new List<Coordinate>(_receivers); } }
        public IDictionary<string, LabelEntry> Configuration { get { return new Dictionary<string, LabelEntry>(_configuration); } }
        public Document LinearArrayNetwork()
        {
            var ln = new Document(this);
            return ln;
        }
    }
}
