/*
 * Wraps a speaker item of category Loudspeaker and builds one SequenceModel per box type, keyed by
 * name. SoundSources returns a new copy of that dictionary on each read. The two factory methods
 * each create a new evaluation or balloon analysis bound to this instance on every call.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia
{
    public class Loudspeaker
    {
        private readonly Dictionary<string, IBand> _soundSources;
        private readonly SpeakerItem _gll;

        internal Loudspeaker(SpeakerItem gll)
        {
            if (gll == null)
            {
                throw new ArgumentNullException();
            }
            if (gll.Category != SpeakerItem.SpeakerKind.Loudspeaker)
            {
                throw new ArgumentException("gll-file is not of gll-type Loudspeaker!");
            }
            _gll = gll;
            _soundSources = new Dictionary<string, IBand>();

            // Dictionary.Add throws on duplicate box-type names, aborting construction.
            for (var sourceIndex = 0; sourceIndex < _gll.Set.BoxTypes.Count; sourceIndex++)
            {
                _soundSources.Add(_gll.Set.BoxTypes[sourceIndex].Name, new SequenceModel(_gll, _gll.Set.BoxTypes[sourceIndex]));
            }
        }
        public SpeakerItem Gll { get { return _gll; } }
        public Dictionary<string, IBand> SoundSources { get { return new Dictionary<string, IBand>(_soundSources); } }
        
        public LoudspeakerEvaluation LoudspeakerEvaluation()
        {
            var le = new LoudspeakerEvaluation(this);
            return le;
        }
        public LoudspeakerBalloonAnalysis LoudspeakerBalloonAnalysis()
        {
            var lba = new LoudspeakerBalloonAnalysis(this);
            return lba;
        }
    }
}
