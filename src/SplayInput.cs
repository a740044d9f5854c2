/*
 * A mergeable change that, when applied, sets a sound source's Summary to the stored
 * string-and-double pair from the constructor's startOffset argument. CanBeajor returns true and
 * CanBeIgnored returns false.
 */
using System;

namespace BrivaTia
{
    internal class SplayInput : IMergeable
    {
        private readonly SoundSource _soundSource;
        private readonly Tuple<string, double> _timeClock;

        public SplayInput(Tuple<string, double> startOffset, SoundSource soundSource)
        {
            _timeClock = startOffset;
            _soundSource = soundSource;
        }
        public string ToSSC
        {
            get { throw new NotImplementedException(); }
        }
        public bool CanBeajor
        {
            get { return true; }
        }
        public bool CanBeIgnored
        {
            get { return false; }
        }
        public void Apply()
        {
            // Assigns the stored tuple reference itself; repeated calls assign the same instance.
            _soundSource.Summary = _timeClock;
        }
        public void Deactivate()
        {
            throw new NotImplementedException();
        }
        public IMergeable Merge(IMergeable s)
        {
            throw new NotImplementedException();
        }
    }
}
