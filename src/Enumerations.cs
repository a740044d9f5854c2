/*
 * Declares obsolete object-typed delegate aliases, plain enumerations of modes, kinds, levels and
 * states, a 20-bit Options flag set, and four filter enumerations whose members carry Label and
 * Caption attributes for display text. Numeric values are explicit everywhere, so a member's
 * integer stays fixed if members are reordered or inserted.
 */
namespace BrivaTia
{
    using System;

    /// <summary>
    /// Each obsolete delegate triggers a compiler warning at every use, with a message naming the
    /// System.Action form to switch to; the non-generic ones take System.Object, so value-type
    /// arguments are boxed and must be cast back.
    /// </summary>
    [System.ObsoleteAttribute("Use System.Action instead. This will be removed at some point.")]
    public delegate void ActionLegacy ();
    [System.ObsoleteAttribute("Use System.Action<T> instead. This will be removed at some point.")]
    public delegate void ActionLegacy1 (System.Object arg);
    [System.ObsoleteAttribute("Use System.Action<T1, T2> instead. This will be removed at some point.")]
    public delegate void ActionLegacy2 (System.Object arg1, System.Object arg2);
    [System.ObsoleteAttribute("Use System.Action<T1, T2, T3> instead. This will be removed at some point.")]
    public delegate void ActionLegacy3 (System.Object arg1, System.Object arg2, System.Object arg3);
    [System.ObsoleteAttribute("Use System.Action<T1, T2, T3, T4> instead. This will be removed at some point.")]
    public delegate void ActionLegacy4 (System.Object arg1, System.Object arg2, System.Object arg3, System.Object arg4);
    [System.ObsoleteAttribute("Use System.Action<T> instead. This will be removed at some point.")]
    public delegate void ActionLegacyT<T> (T arg);
    [System.ObsoleteAttribute("Use System.Action<T1, T2> instead. This will be removed at some point.")]
    public delegate void ActionLegacyT2<T1, T2> (T1 arg1, T2 arg2);
    [System.ObsoleteAttribute("Use System.Action<T1, T2, T3> instead. This will be removed at some point.")]
    public delegate void ActionLegacyT3<T1, T2, T3> (T1 arg1, T2 arg2, T3 arg3);
    [System.ObsoleteAttribute("Use System.Action<T1, T2, T3, T4> instead. This will be removed at some point.")]
    public delegate void ActionLegacyT4<T1, T2, T3, T4> (T1 arg1, T2 arg2, T3 arg3, T4 arg4);

    /// <summary>
    /// Values rise with priority, from Lowest at 0 to Highest at 5, so priorities compare correctly
    /// as integers.
    /// </summary>
    internal enum Priority
    {
        Lowest = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        Higher = 4,
        Highest = 5,
    }
    /// <summary>
    /// Off is 0, so an unassigned Mode field defaults to Off.
    /// </summary>
    public enum Mode
    {
        Off = 0,
        On = 1,
        Auto = 2,
        Manual = 3,
    }
    public enum Kind
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
    }
    internal enum Style
    {
        None = 0,
        Flat = 1,
        Raised = 2,
        Sunken = 3,
        Outlined = 4,
    }
    public enum Slope
    {
        Flat = 0,
        Steep = 1,
        Gentle = 2,
    }
    public enum Direction
    {
        Up = 0,
        Down = 1,
    }
    /// <summary>
    /// Each member's value equals the number it names, e.g. Dimension.Three is 3, so casting to int
    /// yields that number.
    /// </summary>
    public enum Dimension
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
    }
    public enum Policy
    {
        None = 0,
        Retry = 1,
        Fail = 2,
    }
    /// <summary>
    /// As in Dimension, the integer value matches the member name, Format.Seven being 7.
    /// </summary>
    public enum Format
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
    }
    public enum Alignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }
    public enum Anchor
    {
        Top = 0,
        Bottom = 1,
    }
    /// <summary>
    /// Flags lets members combine with bitwise OR; each FlagN is the single bit 2^(N-1), so Flag1 |
    /// Flag3 is 5.
    /// </summary>
    [System.Flags]
    public enum Options
    {
        Flag1 = 1,
        Flag2 = 2,
        Flag3 = 4,
        Flag4 = 8,
        Flag5 = 16,
        Flag6 = 32,
        Flag7 = 64,
        Flag8 = 128,
        Flag9 = 256,
        Flag10 = 512,
        Flag11 = 1024,
        Flag12 = 2048,
        Flag13 = 4096,
        Flag14 = 8192,
        Flag15 = 16384,
        Flag16 = 32768,
        Flag17 = 65536,
        Flag18 = 131072,
        Flag19 = 262144,
        Flag20 = 524288,
        /// <summary>
        /// AllFlags sets bits 0 through 19: 1 + 2 + ... + 524288 = 2^20 - 1 = 1048575. No member is
        /// 0, so default(Options) matches no named flag and prints as 0.
        /// </summary>
        AllFlags = 1048575,
    }
    public enum State
    {
        Inactive = 0,
        Active = 1,
    }
    public enum Unit
    {
        Pixels = 0,
        Points = 1,
    }
    /// <summary>
    /// Default at 0 is also what an unset Kind2 holds.
    /// </summary>
    public enum Kind2
    {
        Default = 0,
    }
    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }
    public enum Weight
    {
        Light = 0,
        Normal = 1,
        Bold = 2,
    }
    /// <summary>
    /// The type-level Caption gives a heading for the whole choice, while each member's Label and
    /// Caption give that option's text; attribute order on a member carries no meaning, so the
    /// swapped orders below are equivalent.
    /// </summary>
    [Caption ("Kind of Filter")]
    public enum FilterKind
    {
        [Label ("IIR Filter")]
        [Caption ("IIR Filter")]
        IIR = 0,
        [Label ("1/3rd Spectrum")]
        [Caption ("1/3rd Spectrum")]
        ThirdOctaveSpectrum = 1,
        [Label ("FIR Filter")]
        [Caption ("FIR Filter")]
        FIR = 2,
        [Caption ("1/3rd Graphic")]
        [Label ("1/3rd Graphic")]
        ThirdOctaveGraphic = 3,
        [Label ("1/1 Graphic")]
        [Caption ("1/1 Graphic")]
        OctaveGraphic = 4,
    }
    [Caption ("Shape")]
    public enum FilterShape
    {
        [Caption ("Butterworth")]
        [Label ("Butterworth")]
        Butterworth = 0,
        [Label ("Chebyshev I")]
        [Caption ("Chebyshev I")]
        ChebyshevI = 1,
        [Caption ("Chebyshev II")]
        [Label ("Chebyshev II")]
        ChebyshevII = 2,
        [Caption ("Bessel")]
        [Label ("Bessel")]
        Bessel = 3,
        [Label ("Linkwitz-Riley")]
        [Caption ("Linkwitz-Riley")]
        LinkwitzRiley = 4,
        [Caption ("Sallen-Key")]
        [Label ("Sallen-Key")]
        SallenKey = 5,
    }
    [Caption ("Type")]
    public enum FilterType
    {
        [Caption ("Low-Pass")]
        [Label ("Low-Pass")]
        LowPass = 0,
        [Label ("High-Pass")]
        [Caption ("High-Pass")]
        HighPass = 1,
        [Caption ("All-Pass")]
        [Label ("All-Pass")]
        AllPass = 2,
        [Label ("Peak")]
        [Caption ("Peak")]
        Peak = 3,
        [Label ("Peak Sym")]
        [Caption ("Peak Sym")]
        PeakSym = 4,
        [Caption ("Low-Shelf")]
        [Label ("Low-Shelf")]
        LowShelf = 5,
        [Label ("High-Shelf")]
        [Caption ("High-Shelf")]
        HighShelf = 6,
    }
    [Caption ("Alignment")]
    public enum FilterAlignment
    {
        [Caption ("None")]
        [Label ("None")]
        None = 0,
        [Caption ("-3dB")]
        [Label ("-3dB")]
        Minus3dB = 1,
        [Label ("-6dB")]
        [Caption ("-6dB")]
        Minus6dB = 2,
        /// <summary>
        /// Unlike every other labelled member in this file, the two texts differ here: Caption
        /// gives Phase-Matched but Label gives the shorter Phase, so the text shown depends on
        /// which attribute is read.
        /// </summary>
        [Caption ("Phase-Matched")]
        [Label ("Phase")]
        PhaseMatched = 3,
    }
    public enum Channel2
    {
        Left = 0,
        Right = 1,
        Mono = 2,
    }
    public enum Quality
    {
        Low = 0,
        Medium = 1,
        High = 2,
    }
    /// <summary>
    /// Severities rise from Trace at 0 to Error at 3, so a threshold test such as severity &gt;=
    /// Severity.Info keeps Info and Error.
    /// </summary>
    public enum Severity
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Error = 3,
    }
    public enum Toggle
    {
        Off = 0,
        On = 1,
    }
    public enum Step
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Fifth = 4,
    }
    public enum Phase
    {
        Start = 0,
        Middle = 1,
        End = 2,
    }
    public enum Phase2
    {
        Idle = 0,
        Running = 1,
        Paused = 2,
        Done = 3,
    }
    public enum Side
    {
        Input = 0,
        Output = 1,
    }
    /// <summary>
    /// Range2 orders sizes from Zero at 0 to Max at 5; ISample.Kind returns this type.
    /// </summary>
    public enum Range2
    {
        Zero = 0,
        Small = 1,
        Medium = 2,
        Large = 3,
        Huge = 4,
        Max = 5,
    }
    /// <summary>
    /// Level2 is internal, so it is visible only within this assembly, unlike most enumerations
    /// here.
    /// </summary>
    internal enum Level2
    {
        Low = 0,
        Mid = 1,
        High = 2,
        Peak = 3,
    }
}
