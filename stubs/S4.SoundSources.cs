// Stands in for the host program's interface assembly (namespace S4.SoundSources): the interfaces a sound-source
// plug-in implements and the host calls, with their event delegates. Only the members the plug-in uses.
using System;
using System.Collections.Generic;
using S4.SoundSources.DllInterfaceTypes;

namespace S4.SoundSources
{
    public delegate void SourceLabelChangedEvent(object sender, SourceLabelChangedEventArgs e);

    public delegate void SourcePositionChangedEvent(object sender, SourcePositionChangedEventArgs e);

    public delegate void SourceOrientationChangedEvent(object sender, SourceOrientationChangedEventArgs e);

    public delegate void GllConfigurationChangedEvent(object sender, GllConfigurationChangedEventArgs e);

    public delegate void MouseHandlesChangedEvent(object sender, MouseHandlesChangedEventArgs e);

    public delegate void AutoSplayRequestedEvent();

    public delegate void SpawnInternalHeightLimitEditorEvent();

    public delegate void MessageListChangedEvent();

    /// <summary>A sound source whose data comes from a GLL file and whose array layout the host can store.</summary>
    public interface IFocusSoundSource
    {
        event GllConfigurationChangedEvent GllConfigurationChanged;

        string GetGllFileName();

        bool GetGllConfiguration(out byte[] laData, out int iEncoding);

        void LoadGllData(byte[] data);

        bool GetGllConfigurationChanged(bool resetFlag);
    }

    /// <summary>A plug-in that shows its own panel inside the host's window.</summary>
    public interface IEmbeddedGui
    {
        IntPtr GetGuiHandle();

        void SendKey(int keys);

        IList<string> Themes { get; }

        void AttachCommonConfiguration(ICommonGuiConfiguration configuration);

        void DetachCommonConfiguration();
    }

    /// <summary>Label, placement and environment of a sound source, in the host's axes and units.</summary>
    public interface ISourceProperties
    {
        event SourceLabelChangedEvent LabelChanged;

        event SourcePositionChangedEvent PositionChanged;

        event SourceOrientationChangedEvent OrientationChanged;

        string Label { get; set; }

        void SetOrigin(double ox, double oy, double oz);

        void GetPosition(out double x, out double y, out double z);

        void SetPosition(double x, double y, double z);

        void GetOrientation(out double horRadians, out double verRadians, out double rotRadians);

        void SetOrientation(double horRadians, double verRadians, double rotRadians);

        void SetAirProperties(double tempCelsius, double pressurePa, double humidity, double speedOfSound);

        void SetUnitOfLength(double toCurrentUnit, string unitLabel);
    }

    /// <summary>Pin points (suspension points) of a line array's frame.</summary>
    public interface ILinearrayPinPoints
    {
        event PinPointModeChangedEvent PinPointModeChanged;

        event PinPointsChangedEvent PinPointsChanged;

        Tuple<PinPointMode, int, int> PinPointModusAndIndicees { get; set; }
    }

    /// <summary>Handles the host draws in its views and the user can drag.</summary>
    public interface IMouseHandles
    {
        event MouseHandlesChangedEvent MouseHandlesChanged;

        int GetMouseHandleCount();

        MouseHandleProperties GetMouseHandleProperties(int handleNum);

        bool SetMouseHandleProperties(int handleNum, MouseHandleProperties properties, bool finished);
    }

    /// <summary>The plug-in asks the host to run its automatic splay.</summary>
    public interface IAutoSplay
    {
        event AutoSplayRequestedEvent AutoSplayRequested;
    }

    /// <summary>The plug-in asks the host to open its height-limit editor.</summary>
    public interface IHeightLimitEditor
    {
        event SpawnInternalHeightLimitEditorEvent SpawnInternalHeightLimitEditor;
    }

    /// <summary>Errors and warnings the host lists for the source.</summary>
    public interface IMessages
    {
        event MessageListChangedEvent MessageListChanged;

        IList<Message> CompleteMessageList { get; }

        IList<Message> ExternalMessages { set; }
    }

    /// <summary>Parts the host puts into its printed report.</summary>
    public interface IReportProvider
    {
        List<TableRow> CreateReportTable();

        IList<IReportGraphics> AdditionalRiggingInfo { get; }
    }

    /// <summary>The plug-in's own state, stored by the host in its project.</summary>
    public interface IConfiguration
    {
        byte[] GetConfiguration();

        void SetConfiguration(byte[] b);
    }

    /// <summary>Gives the host the plug-in's Windows Forms panel for its property window.</summary>
    public interface IExternalPropertiesController
    {
        object WinFormsGui { get; }
    }
}
