// Stands in for the host program's interface assembly (namespace S4.SoundSources.DllInterfaceTypes): the data types
// exchanged through the sound-source interfaces. Only the members the plug-in uses, plus the getters a host reads.
using System;
using System.Drawing;
using System.IO;

namespace S4.SoundSources.DllInterfaceTypes
{
    public delegate void PinPointModeChangedEvent(PinPointMode mode);

    public delegate void PinPointsChangedEvent(int primaryIndex, int secondaryIndex);

    public delegate void ActiveUnitSystemChangedEvent();

    public class SourceLabelChangedEventArgs : EventArgs
    {
        public SourceLabelChangedEventArgs(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }
    }

    public class SourcePositionChangedEventArgs : EventArgs
    {
        public SourcePositionChangedEventArgs(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }
    }

    public class SourceOrientationChangedEventArgs : EventArgs
    {
        public SourceOrientationChangedEventArgs(double horRadians, double verRadians, double rotRadians)
        {
            HorRadians = horRadians;
            VerRadians = verRadians;
            RotRadians = rotRadians;
        }

        public double HorRadians { get; private set; }

        public double VerRadians { get; private set; }

        public double RotRadians { get; private set; }
    }

    public class GllConfigurationChangedEventArgs : EventArgs
    {
        public GllConfigurationChangedEventArgs(bool changed, byte[] data, int encoding)
        {
            Changed = changed;
            Data = data;
            Encoding = encoding;
        }

        public bool Changed { get; private set; }

        public byte[] Data { get; private set; }

        public int Encoding { get; private set; }
    }

    public class MouseHandlesChangedEventArgs : EventArgs
    {
        /// <param name="handleIndex">the handle that changed, -1 for all handles</param>
        public MouseHandlesChangedEventArgs(int handleIndex)
        {
            HandleIndex = handleIndex;
        }

        public int HandleIndex { get; private set; }
    }

    /// <summary>A handle without a shape of its own; the plug-in returns it for an unknown handle.</summary>
    public class MouseHandleProperties
    {
    }

    /// <summary>A handle drawn as a line through a point at an angle.</summary>
    public class MouseHandlePropertiesLine : MouseHandleProperties
    {
        public MouseHandlePropertiesLine(double x, double z, double angleDegrees)
        {
            X = x;
            Z = z;
            AngleDegrees = angleDegrees;
        }

        public double X { get; private set; }

        public double Z { get; private set; }

        public double AngleDegrees { get; private set; }
    }

    /// <summary>A line handle of limited length; the user turns it about its point.</summary>
    public class MouseHandlePropertiesLineSegment : MouseHandlePropertiesLine
    {
        public MouseHandlePropertiesLineSegment(double x, double z, double angleDegrees, bool positionEditable, int length, bool lengthEditable)
            : base(x, z, angleDegrees)
        {
            PositionEditable = positionEditable;
            Length = length;
            LengthEditable = lengthEditable;
        }

        public bool PositionEditable { get; private set; }

        public int Length { get; private set; }

        public bool LengthEditable { get; private set; }
    }

    /// <summary>A row of the host's report table.</summary>
    [Serializable]
    public class TableRow
    {
    }

    /// <summary>A picture the host can keep in its project and print; it holds the picture as PNG bytes.</summary>
    [Serializable]
    public class SerializableImage
    {
        private readonly byte[] data;

        public SerializableImage(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                data = stream.ToArray();
            }
        }

        public Image Image
        {
            get { return Image.FromStream(new MemoryStream(data)); }
        }
    }

    public enum UnitSystem
    {
        SI,
        Imperial
    }

    /// <summary>GUI settings the host shares with every embedded panel.</summary>
    public interface ICommonGuiConfiguration
    {
        UnitSystem ActiveUnitSystem { get; }

        event ActiveUnitSystemChangedEvent ActiveUnitSystemChanged;
    }

    /// <summary>A captioned picture for the report.</summary>
    public interface IReportGraphics
    {
        string Description { get; }

        SerializableImage Image { get; }
    }
}
