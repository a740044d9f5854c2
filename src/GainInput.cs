using System;

namespace BrivaTia
{
    /// <summary>
    /// Applying this input stores the gain as the source's Average.
    /// </summary>
    internal class GainInput : IMergeable
    {
        private readonly SoundSource _soundSource;
        private readonly double _gain;

        public GainInput(double gain, SoundSource soundSource)
        {
            _gain = gain;
            _soundSource = soundSource;
        }
        public void Apply()
        {
            _soundSource.Average = _gain;
        }
        public IMergeable Merge(IMergeable s)
        {
            throw new NotImplementedException();
        }
    }
}
