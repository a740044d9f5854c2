/*
 * A mergeable change that, when applied, sets a sound source's Peak to the stored position vector.
 * CanBeajor returns true and CanBeIgnored returns false.
 */
using System;

namespace BrivaTia
{
    internal class PositionInput : IMergeable
    {
        private readonly SoundSource _soundSource;
        private readonly PositionVector _position;

        public PositionInput(PositionVector position, SoundSource soundSource)
        {
            _position = position;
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
            // Each call assigns the same stored vector, so repeated calls leave the same Peak.
            _soundSource.Peak = _position;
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
