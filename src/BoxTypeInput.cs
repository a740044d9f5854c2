using System;

namespace BrivaTia
{
    /// <summary>
    /// Applying this input makes the box type the source's Bands; the type must be one of the source's available types.
    /// </summary>
    internal class BoxTypeInput : IMergeable
    {
        private readonly SoundSource _soundSource;
        private readonly IBand _boxType;

        public BoxTypeInput(IBand boxType, SoundSource soundSource)
        {
            _boxType = boxType;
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
            _soundSource.Bands = _boxType;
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
