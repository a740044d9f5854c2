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
        public void Apply()
        {
            _soundSource.Bands = _boxType;
        }
        public IMergeable Merge(IMergeable s)
        {
            throw new NotImplementedException();
        }
    }
}
