/*
 * Declares further contracts with no behaviour: a host control surface, drawing with
 * System.Drawing pens, brushes and fonts, binary read and write primitives, and a family of
 * filter, analysis and stream engines with their result, band, snapshot and grouping types.
 * Engines hand results back through out parameters and nested lists, and most Add methods return
 * IMergeable so their results can be passed on through Merge and Apply.
 */
namespace BrivaTia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Colour can be given three ways, as float RGB, double RGB or float HSV, plus a raw float
    /// array through SetValues.
    /// </summary>
    public interface IProcessorHost
    {
        void SetMode (Dimension mode);
        void Reset ();
        void SetRgb (float red, float green, float blue);
        void SetRgbDouble (double red, double green, double blue);
        void SetHsv (float hue, float saturation, float value);
        void SetValues (float[] values);
        void SetLevel (float level);
        /// <summary>
        /// Position is a pointer-sized System.IntPtr that can be both read and assigned.
        /// </summary>
        System.IntPtr Position { get; set; }
        void Start ();
        void Stop ();
        bool IsActive ();
        void SetPolicy (Policy policy);
        void Flush ();
        void SetBounds (int x, int y, int width, int height);
        void SetMatrix (double m11, double m12, double m21, double m22, double dx, double dy);
        void SetMatrixAlt (double m11, double m12, double m21, double m22, double dx, double dy);
        void SetQuad (float left, float top, float right, float bottom);
        void SetVector (double x, double y, double z);
        void SetQuadAlt (float left, float top, float right, float bottom);
        void SetOptions (Options options);
        void SetState (State state);
        int GetIndex (int index);
        void SetIndexMode (int index, Unit unit);
        void Clear ();
        void SetCount (int count);
        void SetKind (Kind2 kind);
        /// <summary>
        /// Close and Dispose are plain members; the interface does not extend IDisposable, so a
        /// using statement cannot be applied to an IProcessorHost reference.
        /// </summary>
        void Close ();
        void Dispose ();
        void Refresh ();
        /// <summary>
        /// All four parameters are ref, so the caller must initialise them and the implementation
        /// may both read and overwrite them.
        /// </summary>
        void ReadColor (ref string name, ref float red, ref float green, ref float blue);
        void SetFormat (Format format, Alignment alignment);
        void SetAlignment (Anchor anchor);
        void SetEnabled (bool enabled);
        void SetSize (int width, int height);
    }
    /// <summary>
    /// Most shapes come in a Surface form and a Pen form; DrawCircle has only the Surface form,
    /// FillRect takes a Brush, and all coordinates and sizes are doubles.
    /// </summary>
    public interface IGraphics
    {
        void DrawLine (LinePoint start, LinePoint end);
        bool IsAntialiased { get; }
        bool IsClipped { get; }
        void DrawPoint (Surface surface, double x, double y);
        void DrawPointPen (System.Drawing.Pen pen, double x, double y);
        void DrawRect (Surface surface, double x, double y, double width, double height);
        void DrawRectPen (System.Drawing.Pen pen, double x, double y, double width, double height);
        void DrawCircle (Surface surface, double x, double y, double radius);
        void DrawEllipse (Surface surface, double x, double y, double width, double height);
        void DrawEllipsePen (System.Drawing.Pen pen, double x, double y, double width, double height);
        void FillRect (System.Drawing.Brush brush, double x, double y, double width, double height);
        void DrawText (Surface surface, double x, double y, System.String text, System.Drawing.Font font);
        void DrawTextAligned (Surface surface, double x, double y, System.String text, System.Drawing.Font font, TextAlignment alignment, Weight weight);
        void DrawTextPen (System.Drawing.Pen pen, double x, double y, System.String text, System.Drawing.Font font, TextAlignment alignment, Weight weight);
        /// <summary>
        /// Measuring takes the same text and Font arguments as the text draw calls.
        /// </summary>
        double MeasureWidth (System.String text, System.Drawing.Font font);
        double MeasureHeight (System.String text, System.Drawing.Font font);
    }
    /// <summary>
    /// Covers integers of one, two, four and eight bytes, single and double floats, and two string
    /// forms; WriteTextCount adds an int count to the string.
    /// </summary>
    public interface IIntegerWriter
    {
        long ReadInt64 ();
        void WriteInt64 (long value);
        void WriteByte (byte value);
        void WriteInt16 (short value);
        void WriteInt32 (int value);
        void WriteUInt64 (long value);
        void WriteSingle (float value);
        void WriteDouble (double value);
        void WriteString (string value);
        void WriteText (string value);
        void WriteTextCount (string value, int count);
    }
    public interface IIntegerReader
    {
        long ReadInt64 ();
        void SeekInt64 (long value);
        byte ReadByte ();
        /// <summary>
        /// ReadBytes and ReadInt16s take a count and return a whole array rather than filling a
        /// caller's buffer.
        /// </summary>
        byte[] ReadBytes (int count);
        short ReadInt16 ();
        short[] ReadInt16s (int count);
        int ReadInt32 ();
        long ReadUInt64 ();
        float ReadSingle ();
        double ReadDouble ();
        string ReadString ();
        /// <summary>
        /// The length is a short, so at most 32767 can be requested.
        /// </summary>
        string ReadStringLength (short length);
    }
    public interface IAnalysisResult
    {
        int Count { get; }
        PositionVector Peak { get; }
        AngleVector Levels { get; }
        PositionVector Minimum { get; }
        System.Tuple<string, double> Summary { get; }
        System.Collections.Generic.IEnumerable<System.Tuple<string, double>> Series { get; }
        /// <summary>
        /// Bands gives one IBand while BandMap looks bands up by string key.
        /// </summary>
        IBand Bands { get; }
        System.Collections.Generic.Dictionary<string, IBand> BandMap { get; }
        double Average { get; }
        double Deviation { get; }
        IProfile Spectrum { get; }
        /// <summary>
        /// Every Add method returns IMergeable, so its result can be combined through Merge and
        /// acted on through Apply.
        /// </summary>
        IMergeable AddSummary (System.Tuple<string, double> summary);
        IMergeable AddPeak (PositionVector peak);
        IMergeable AddLevel (AngleVector level);
        IMergeable AddBand (IBand band);
        IMergeable AddAverage (double average);
        IMergeable AddDeviation (double deviation);
    }
    public interface IBand
    {
        string Name { get; }
        Skeleton Curve { get; }
        /// <summary>
        /// Each point is a six-double tuple, read through Item1 to Item6.
        /// </summary>
        System.Collections.Generic.IEnumerable<System.Tuple<double, double, double, double, double, double>> Points { get; }
        PositionVector Center { get; }
        double Low { get; }
        double High { get; }
        string Label { get; }
        PositionVector Start { get; }
        PositionVector End { get; }
        bool IsActive { get; }
        double Width { get; }
        int Order { get; }
        System.Collections.Generic.IDictionary<string, Entry> Properties { get; }
        System.Collections.Generic.IEnumerable<Entry> Items { get; }
        System.Collections.Generic.IDictionary<string, ILabelSet> Tags { get; }
    }
    /// <summary>
    /// Process works on one index and ProcessBlock on a start and count; both report a Waveform and
    /// a level through out parameters, so an implementation must assign both on every return.
    /// </summary>
    public interface IFilterEngine
    {
        ChangeTracker Settings { get; }
        byte[] Data { get; set; }
        event System.Action Changed;
        void Process (int index, PositionVector position, Environment2 environment, bool flag, Spectrum spectrum, out Waveform result, out double level);
        void ProcessBlock (int start, int count, PositionVector position, Environment2 environment, bool flag, Spectrum spectrum, out Waveform result, out double level);
        void Filter (PositionVector position, Environment2 environment, bool flag, Spectrum spectrum, out Waveform result);
        /// <summary>
        /// Analyze yields two MainSection results with a level each, all through out parameters;
        /// AnalyzeBlock adds an index and an array of indices.
        /// </summary>
        void Analyze (bool flag, Spectrum spectrum, SpeakerArray array, out MainSection first, out MainSection second, out double firstLevel, out double secondLevel);
        void AnalyzeBlock (int index, int[] indices, bool flag, Spectrum spectrum, SpeakerArray array, out MainSection first, out MainSection second, out double firstLevel, out double secondLevel);
        System.Collections.Generic.IList<System.Collections.Generic.IList<IGroup>> GetLayers ();
        /// <summary>
        /// Clone returns the interface type, so a copy is usable wherever the original was.
        /// </summary>
        IFilterEngine Clone ();
        /// <summary>
        /// Three levels of IList nesting, so a value is reached as matrix[i][j][k]; GetTensor nests
        /// PositionVector the same way.
        /// </summary>
        System.Collections.Generic.IList<System.Collections.Generic.IList<System.Collections.Generic.IList<double>>> GetMatrix ();
        System.Collections.Generic.IList<System.Collections.Generic.IList<System.Collections.Generic.IList<PositionVector>>> GetTensor ();
        System.Collections.Generic.IList<double> GetVector ();
    }
    /// <summary>
    /// IAnalysisEngine, IStreamEngine and IStreamCurves each declare GetSpectrum and GetCurves with
    /// the same signatures; a class implementing several can satisfy them all with one public
    /// method of each.
    /// </summary>
    public interface IAnalysisEngine : IFilterEngine
    {
        IResultSet State { get; }
        System.Collections.Generic.IList<System.Collections.Generic.IList<double>> GetSpectrum (int index);
        System.Collections.Generic.IList<System.Collections.Generic.IList<PositionVector>> GetCurves (int index);
        IAnalysisResult Analyze (int index);
    }
    /// <summary>
    /// Shared by IResultSet, IStreamSource, IStreamBands and IStreamLevels, so code needing only
    /// the curve and response can take any of them.
    /// </summary>
    public interface IHasCurve
    {
        PositionVector Curve { get; }
        AngleVector Response { get; }
    }
    public interface IResultSet : IHasCurve
    {
        IMetaData Meta { get; }
        int Count { get; }
        System.Collections.Generic.IList<IAnalysisResult> Results { get; }
        byte[] Raw { get; }
        double Scale { get; }
        IMergeable AddPeak (PositionVector peak);
        IMergeable AddLevel (AngleVector level);
        IMergeable AddMeta (IMetaData meta);
        IMergeable AddIndex (int index);
        IMergeable AddEntry (string name, IBand band, PositionVector position, AngleVector direction);
        IMergeable AddRaw (byte[] data);
    }
    public interface IMetaData
    {
        string Title { get; }
        string Description { get; }
        System.Collections.Generic.IEnumerable<string> Keys { get; }
        System.Collections.Generic.IEnumerable<IBand> Bands { get; }
        System.Collections.Generic.IEnumerable<PositionVector> Peaks { get; }
        System.Collections.Generic.IEnumerable<AngleVector> Levels { get; }
        Curve Info { get; }
    }
    public interface IPublisher
    {
        ParameterSet Source { get; }
        event ChangeHandler Updated;
    }
    /// <summary>
    /// Each visit method takes a SpeakerItem and returns a different session type.
    /// </summary>
    public interface IVisitor
    {
        SessionReader VisitFirst (SpeakerItem item);
        SessionLoader VisitSecond (SpeakerItem item);
        SessionWriter VisitThird (SpeakerItem item);
    }
    /// <summary>
    /// This non-generic IObservable is a different type from System.IObservable&lt;T&gt;, since
    /// generic arity is part of a type's identity.
    /// </summary>
    public interface IObservable
    {
        ISnapshot Snapshot { get; }
        event ChangeHandler Notified;
        IMergeable Observe (ISnapshot snapshot);
    }
    public interface ISnapshot
    {
        Skeleton Data { get; }
        PositionVector Key { get; }
        string Name { get; }
        string Label { get; }
        bool IsValid { get; }
        System.Collections.Generic.IEnumerable<LoadPoint> Entries { get; }
        PositionVector Value { get; }
        double Weight { get; }
        AngleLimit Left { get; }
        AngleLimit Right { get; }
        AngleLimit Top { get; }
        AngleLimit Bottom { get; }
        AngleLimit Center { get; }
        System.Collections.Generic.IDictionary<string, AngleLimit> Lookup { get; }
        /// <summary>
        /// Declaring ToString here adds no burden: the public ToString every class inherits from
        /// System.Object satisfies it.
        /// </summary>
        string ToString ();
        int Version { get; }
    }
    public interface IGroup
    {
        ISection Header { get; }
        IModule Footer { get; }
        IPublisher Source { get; }
        string Title { get; }
    }
    public interface ILabelSet
    {
        string Short { get; }
        string Title { get; }
        System.Collections.Generic.IEnumerable<ISection> Tokens { get; }
    }
    public interface IModule
    {
        Side Input { get; }
        IItem Output { get; }
        /// <summary>
        /// Slots is keyed by int, and each ISlot also carries its own Index.
        /// </summary>
        System.Collections.Generic.Dictionary<int, ISlot> Slots { get; }
        IMergeable Connect (Side side);
        IMergeable Disconnect (IItem item);
        event ChangeHandler Changed;
    }
    public interface ISlot
    {
        int Index { get; }
        string Name { get; }
        ParameterSet Payload { get; }
        event ChangeHandler Changed;
    }
    public interface ISection
    {
        System.Collections.Generic.Dictionary<string, IItem> Items { get; }
        string Title { get; }
        int[] Indexes { get; }
        bool Visible { get; }
        string[] Names { get; }
    }
    public interface IItem
    {
        string Key { get; }
        string Text { get; }
    }
    public interface ISample
    {
        Range2 Kind { get; }
        double Value { get; }
        bool IsValid { get; }
        string Unit { get; }
        string Label { get; }
        double Time { get; }
        bool Check (double value);
        string Describe ();
    }
    public interface IStreamEngine : IFilterEngine
    {
        IStreamSource Stream { get; }
        IAnalysisResult Analyze (int index);
        System.Collections.Generic.IList<System.Collections.Generic.IList<double>> GetSpectrum (int index);
        System.Collections.Generic.IList<System.Collections.Generic.IList<PositionVector>> GetCurves (int index);
    }
    public interface IStreamSource : IHasCurve
    {
        byte[] Raw { get; }
        PositionVector Samples { get; }
        IStreamState Buffer { get; }
        double GetSample (int index);
        int FindIndex (double value);
        PositionVector GetBlock (int index);
        IMergeable AddPeak (PositionVector peak);
        IMergeable AddLevel (AngleVector level);
        IMergeable AddRaw (byte[] data);
    }
    public interface IStreamState
    {
        int Count { get; }
        IObservable Sink { get; }
        System.Collections.Generic.IList<IAnalysisResult> Results { get; }
        System.Collections.Generic.IList<System.Tuple<double, ISample>> Pairs { get; }
        /// <summary>
        /// Pairs and Tail share one type, a list of (double, ISample) tuples.
        /// </summary>
        System.Collections.Generic.IList<System.Tuple<double, ISample>> Tail { get; }
        double Scale { get; }
        PositionVector Peak { get; }
        /// <summary>
        /// Advance takes a count and returns IMergeable like the Add methods.
        /// </summary>
        IMergeable Advance (int count);
    }
    public interface IStreamAnalyzer : IFilterEngine
    {
        IStreamLevels Output { get; }
        IAnalysisResult Analyze (int index);
    }
    public interface IStreamCurves : IFilterEngine
    {
        IStreamBands Curves { get; }
        System.Collections.Generic.IList<System.Collections.Generic.IList<double>> GetSpectrum (int index);
        System.Collections.Generic.IList<System.Collections.Generic.IList<PositionVector>> GetCurves (int index);
    }
    public interface IStreamBands : IHasCurve
    {
        int Count { get; }
        System.Collections.Generic.IList<SoundSource> Bands { get; }
        double Scale { get; }
        IMergeable AddPeak (PositionVector peak);
        IMergeable AddLevel (AngleVector level);
        IMergeable AddIndex (int index);
        /// <summary>
        /// start and end default to 0; defaults are fixed at each call site from this declaration,
        /// so changing them affects only callers compiled afterwards.
        /// </summary>
        IMergeable AddBand (string name, PositionVector position, AngleVector direction, double start = 0d, double end = 0d);
    }
    public interface IStreamLevels : IHasCurve
    {
        IAnalysisResult Levels { get; }
        byte[] Raw { get; }
        double Scale { get; }
        IMergeable AddPeak (PositionVector peak);
        IMergeable AddLevel (AngleVector level);
        IMergeable AddRaw (byte[] data);
    }
    /// <summary>
    /// A profile is a header ILabelSet plus a list of IGroup entries, and AddLabel returns
    /// IMergeable.
    /// </summary>
    public interface IProfile
    {
        ILabelSet Header { get; }
        System.Collections.Generic.IList<IGroup> Groups { get; }
        IMergeable AddLabel (ILabelSet label);
    }
}
