/*
 * Declares contracts only, with no behaviour: lifecycle (IStartable, IToggleable), change
 * reporting (IDescribable), load and save pairs (IFilterSink and IFilterSource), and settings and
 * filter-bank queries built on Point2D and Point3D values. Many interfaces combine INamed,
 * IFilterSink, IFilterSource and IDeserializable, so one object can be named, restored, stored and
 * rebuilt through the same reference.
 */
namespace BrivaTia
{
    using System;
    using System.Collections.Generic;

    public interface IRefreshable
    {
        void Refresh ();
    }
    public interface IStartable
    {
        void Start ();
        void Start (System.Action action);
        void Stop ();
        /// <summary>
        /// StopRequested and IsStarted are read-only here, so callers observe state only through
        /// them and the Completed event.
        /// </summary>
        bool StopRequested { get; }
        bool IsStarted { get; }
        event System.Action Completed;
    }
    public interface IMergeable
    {
        /// <summary>
        /// Merge takes and returns IMergeable, so calls chain as a.Merge(b).Merge(c); Apply is a
        /// separate call.
        /// </summary>
        IMergeable Merge (IMergeable other);
        void Apply ();
    }
    public interface IToggleable
    {
        bool IsEnabled { get; set; }
        void Open ();
        void Close ();
        /// <summary>
        /// Serialize takes a map keyed by CloneContext, the same type IFilterSource exposes as its
        /// Metadata identity token.
        /// </summary>
        object Serialize (System.Collections.Generic.IDictionary<CloneContext, object> context);
    }
    public interface IDescribable
    {
        System.Collections.Generic.IEnumerable<System.Type> GetTypes ();
        System.Collections.Generic.IEnumerable<IDescribable> GetChildren ();
        /// <summary>
        /// Add and remove events both use ChildrenHandler, which passes the parent with the
        /// affected children; a property change on one item goes through SetChanged with its Type.
        /// </summary>
        event ChildrenHandler RecordsAdded;
        event ChildrenHandler RecordsRemoved;
        event ChangeHandler SetChanged;
    }
    public interface IProcessor
    {
        Agent Input { get; }
        DataObject Self { get; }
        Kind Status { get; }
        void Attach (Agent agent);
        void Detach (Agent agent);
        bool IsReady ();
        bool Accept (float value);
        void Begin ();
        void End ();
    }
    public interface INamed
    {
        string Title { get; }
        Version Owner { get; }
    }
    /// <summary>
    /// IFilterSink and IFilterSource mirror each other: Apply takes an ILoadContext and Attach an
    /// ISaveContext, both against an IArchive under a ConfigKey.
    /// </summary>
    public interface IFilterSink : INamed
    {
        void Apply (IArchive archive, ConfigKey key, ILoadContext context);
    }
    public interface IFilterSource : INamed
    {
        /// <summary>
        /// The object's identity token: an object met again in one save pass is written as a
        /// reference to its first key.
        /// </summary>
        CloneContext Metadata { get; }
        void Attach (IArchive archive, ConfigKey key, ISaveContext context);
    }
    public interface IBinaryCodec
    {
        byte[] ToBytes ();
        IBinaryCodec FromBytes (byte[] data);
        string Encode ();
    }
    /// <summary>
    /// Writer, reader and editor interfaces share the same four bases, so code handling INamed or
    /// IFilterSource can treat all of them alike.
    /// </summary>
    public interface IPresetWriter : INamed, IFilterSink, IFilterSource, IDeserializable
    {
        Point2D WritePreset (Point2D point);
        Point2D WriteDefaults (Point2D point);
    }
    public interface IPresetReader : INamed, IFilterSink, IFilterSource, IDeserializable
    {
        Point2D Source { get; }
        Point2D Target { get; }
        event System.Action Loaded;
        bool Matches (Point2D point);
        bool Compare (IPresetReader other);
    }
    /// <summary>
    /// Internal, unlike its public siblings, so only this assembly can name it.
    /// </summary>
    internal interface IPresetEditor : INamed, IFilterSink, IFilterSource, IDeserializable
    {
        event System.Action Changed;
        Point2D Update (Point2D point);
        Point2D Replace (Point2D point);
    }
    public interface IChannelReader
    {
        Point3D ReadChannel (Point3D point);
        Point3D ReadAll (Point3D point);
    }
    /// <summary>
    /// Settings expose their gain and tone parts as IEqSettings and IBandSettings while inheriting
    /// the channel read methods.
    /// </summary>
    public interface IChannelSettings : IChannelReader
    {
        IEqSettings Gain { get; }
        IBandSettings Tone { get; }
    }
    public interface IBandSettings
    {
        Point3D Band { get; }
        double Frequency { get; }
        Point3D SetBand (Point3D point);
        Point3D ResetBand (Point3D point);
    }
    public interface IEqSettings
    {
        double Bass { get; }
        double Mid { get; }
        double Treble { get; }
        Point3D Level { get; }
        event System.Action Changed;
        Point3D Apply (Point3D point);
        Point3D Revert (Point3D point);
    }
    public interface IBandWriter : INamed, IFilterSink, IFilterSource, IDeserializable
    {
        Point3D Apply (Point3D point);
        Point3D Revert (Point3D point);
    }
    public interface IResponseCurve : INamed, IFilterSink, IFilterSource, IDeserializable
    {
        /// <summary>
        /// Range is a Tuple of two doubles read through Item1 and Item2; IsInRange, Evaluate and
        /// Sample each take one double.
        /// </summary>
        System.Tuple<double, double> Range { get; }
        bool IsInRange (double value);
        double Evaluate (double value);
        Point3D Sample (double value);
    }
    public interface IFilterBank : INamed, IFilterSink, IFilterSource, IDeserializable
    {
        Rectangle Input { get; }
        Box3D Output { get; }
        bool Contains (Point2D point);
        Point3D GetBand (Point2D point);
        /// <summary>
        /// GetCurves returns an IList, so callers can index the curves found for a given Plane.
        /// </summary>
        System.Collections.Generic.IList<IResponseCurve> GetCurves (Plane plane);
        double GetGain (Point2D point);
        double GetFrequency (Point2D point);
    }
    public interface IGainControls
    {
        double LowGain { get; set; }
        double MidGain { get; set; }
        double HighGain { get; set; }
        double GetGainAt (int index);
    }
    public interface IToneControls
    {
        double LowTone { get; set; }
        double MidTone { get; set; }
        double HighTone { get; set; }
        double GetToneAt (double value);
    }
    /// <summary>
    /// Adds a read-only MasterGain on top of the three settable band gains.
    /// </summary>
    public interface IExtendedGainControls : IGainControls
    {
        double MasterGain { get; }
    }
    public interface ISampleProcessor
    {
        int Process (IIntegerReader reader);
    }
    public interface ISampleWriter
    {
        void Write (IIntegerWriter writer);
    }
    public interface IMessageHandler
    {
        void Handle (AngleVector direction);
    }
    public interface IPairHandler
    {
        void HandlePair (IGraphics graphics, PairTarget target);
    }
    public interface IBoxed
    {
        object GetValue ();
    }
    public interface ISpectrumInfo
    {
        int Count { get; }
        double[] Frequencies { get; }
        double[] Magnitudes { get; }
    }
    public interface ISpectrumTransform
    {
        double[] Transform (double[] values);
    }
    public interface IScalar
    {
        double Scale (double value);
    }
    public interface IDispatcher
    {
        void Dispatch (PositionVector position);
    }
    public interface IHasArea
    {
        Channel2 Area { get; }
    }
    public interface ISignalProcessor
    {
        /// <summary>
        /// Split and Combine return through out parameters, so every path of an implementation must
        /// assign each one before returning.
        /// </summary>
        void Split (double[] input, out double[] first, out double[] second);
        void Combine (double[] first, double[] second, bool flag, out double[] output);
    }
    public interface INamedValue
    {
        string Name { get; set; }
    }
    public interface IIndexedList
    {
        IEditable this[int index] { get; set; }
        int Count { get; }
        void Reset ();
    }
    public interface IFactory
    {
        VertexBuffer Create ();
    }
    public interface IIndexedTable : IIndexedList
    {
        int IndexOf (string name);
        /// <summary>
        /// The new modifier hides the inherited indexer: through IIndexedTable it yields
        /// IDisplayable, through IIndexedList it yields IEditable, and an implementer must supply
        /// both.
        /// </summary>
        new IDisplayable this[int index] { get; set; }
    }
    public interface ISized
    {
        int Size { get; set; }
    }
    /// <summary>
    /// Combines sample reading, sample writing, boxed value access and editing in one type, and
    /// adds Compose over a start, an end and a Spectrum.
    /// </summary>
    public interface IComposite : ISampleProcessor, ISampleWriter, IBoxed, IEditable
    {
        Waveform Compose (double start, double end, Spectrum spectrum);
    }
}
