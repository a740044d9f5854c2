using System;

namespace BrivaTia
{
    /// <summary>
    /// Applying this input stores its orientation as the source's Levels; for a box of a line array the source picks the splay angle that brings its tilt nearest to it.
    /// </summary>
    internal class OrientationInput : IMergeable
    {
        private readonly SoundSource _soundSource;
        private readonly AngleVector _orientation;

        public OrientationInput(AngleVector orientation, SoundSource soundSource)
        {
            _orientation = orientation;
            _soundSource = soundSource;
        }
        public void Apply()
        {
            _soundSource.Levels = _orientation;
        }
        public IMergeable Merge(IMergeable s)
        {
            throw new NotImplementedException();
        }
    }
}
