/*
 * Holds one deviation value and one sound source, both fixed at construction; every Apply call
 * writes that same value to the source.
 */
using System;

namespace BrivaTia
{
    /// <summary>
    /// Applying this input stores the value as the source's Deviation.
    /// </summary>
    internal class RangeInput : IMergeable
    {
        private readonly SoundSource _soundSource;
        private readonly double _deviation;

        /// <summary>
        /// A Deviation set on the source later is overwritten again by the next Apply.
        /// </summary>
        public RangeInput(double deviation, SoundSource soundSource)
        {
            _deviation = deviation;
            _soundSource = soundSource;
        }
        public void Apply()
        {
            _soundSource.Deviation = _deviation;
        }
        public IMergeable Merge(IMergeable s)
        {
            throw new NotImplementedException();
        }
    }
}
