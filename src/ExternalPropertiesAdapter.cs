using S4.SoundSources;

namespace BrivaTia
{
    public class ExternalPropertiesAdapter : IExternalPropertiesController
    {
        private readonly GllSoundSource soundSource;

        public ExternalPropertiesAdapter(GllSoundSource soundSource)
        {
            this.soundSource = soundSource;
        }

        public object WinFormsGui
        {
            // Returns the viewport of whatever GetGuiHost() yields, read fresh on every
            // access.
            get { return soundSource.GetGuiHost().Viewport; }
        }
    }
}
