// Stands in for the host program's interface assembly: the message list types and the pin-point mode of
// S4.SoundSources.DllInterfaceTypes, and the undo stack of S4.SoundSources. Only the members the plug-in uses.
namespace S4.SoundSources.DllInterfaceTypes
{
    /// <summary>
    /// One entry of a sound source's message list. A struct with public fields: callers fill the
    /// fields of an unassigned local one by one.
    /// </summary>
    public struct Message
    {
        public string Category;
        public MessageType Type;
        public string Text;
    }

    public enum MessageType
    {
        Error,
        Warning,
        Info
    }

    /// <summary>
    /// How a line array hangs from its frame, as PinPointController uses the values: no pin point,
    /// one pin point with a free tilt, one pin point with the tilt snapped onto it, or two pin
    /// points. The first commit names the same values in other files as: RiggingControl
    /// NoPinPoint / AllSpeakersActive / Primary / Secondary; StaticsCalculator - /
    /// SinglePointTilted / SinglePoint / BoxDirectivity; Primary also as Alternate (plug-in),
    /// Balloon (BoxController) and Both (PinPointPresenter), Secondary also as Vertical
    /// (PinPointPresenter).
    /// </summary>
    public enum PinPointMode
    {
        None = 0,
        Primary = 1,
        Secondary = 2,
        Both = 3
    }
}

namespace S4.SoundSources
{
    /// <summary>
    /// The host's undo history: an edit made through the plug-in's own GUI ends with a checkpoint.
    /// </summary>
    public interface IUndoStack
    {
        void CreateCheckpoint();
    }
}
