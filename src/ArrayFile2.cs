/*
 * Holds one source definition, made of text metadata, a frequency range, a resolution mode, a
 * directional filter grid, a base spectrum with optional calibration and correction readers, and
 * numeric correction parameters, and derives response curves from it. Initialize builds every
 * spectrum-based member from one catalog spectrum picked by the resolution mode. BuildSpectrum
 * applies LevelCorrection and TimeShift to a Clone2 of the stored spectrum. UpdateCache resamples
 * that result for given conditions and keeps it, with a ReverseStage fed from it, until a setter
 * or Process calls InvalidateCache. ApplyAnalysis adds the filter response and, unless filterType
 * is Trace, the analysis source's response. Write and Process serialise all fields as one
 * versioned record.
 */
using System;
using S3;
using ChannelKind = BrivaTia.Channel.ChannelKind;
namespace BrivaTia {
    /// <summary>
    /// Process and Write implement the ISampleProcessor and ISampleWriter roles, and they must keep
    /// exactly the same field order.
    /// </summary>
    public class ArrayFile2 : ISampleProcessor, ISampleWriter {
        /// <summary>
        /// ComputeTotal and the revision-1 branch of Process both divide spacing by 8. A spacing of
        /// 8 adds 10*log10(1) = 0 dB, and 16 adds 10*log10(2) ≈ 3.01 dB.
        /// </summary>
        public const double DefaultSpacing = 8d;
        /// <summary>
        /// Equals the literal in LevelCorrection, so at this bandwidth with scale 1 the log term is
        /// 20*log10(1) = 0 dB and the correction reduces to delay.
        /// </summary>
        public const double DefaultBandwidth = 2.828427;
        public const double DefaultScale = 1d;
        /// <summary>
        /// The constructors, Initialize and Process (below revision 3) assign this same value to
        /// threshold. TimeShift passes threshold to SpeedOfSound as its temperature.
        /// </summary>
        public const double DefaultThreshold = 25d;
        public const double DefaultDuration = 60d;
        /// <summary>
        /// The constructors, Initialize and Process (below revision 3) assign this same value to
        /// pressure. Apart from its property, only CopyTo, Write and Process touch pressure.
        /// </summary>
        public const double DefaultPressure = 101.325;
        private string title;
        private string operatorName;
        private string comment;
        private string source;
        private double lowFrequency;
        private double highFrequency;
        private double levelOffset;
        private double gainOffset;
        private ResolutionMode resolution;
        /// <summary>
        /// Directional grid created in Initialize and refilled in place by Process. ApplyAnalysis
        /// asks it for the response at each angle pair.
        /// </summary>
        private SpeakerArray2 filter;
        /// <summary>
        /// Trace makes ApplyAnalysis skip the analysis member and makes Write emit version 4 with
        /// no analysis block. Any other value gives version 5.
        /// </summary>
        private Severity filterType;
        /// <summary>
        /// Replaced by a new source object in Process according to the stored analysis code. It is
        /// only consulted when filterType is not Trace.
        /// </summary>
        private IComposite analysis;
        private double bandwidth;
        private double scale;
        private double delay;
        private bool weighting;
        private bool showRatio;
        private double threshold;
        private double duration;
        private double pressure;
        /// <summary>
        /// Optional: null means absent. Write marks that case as flag bit 0 clear, and CopyTo skips
        /// it.
        /// </summary>
        private SpectrumReader calibration;
        /// <summary>
        /// Base curve from which BuildSpectrum and UpdateCache derive every output curve. Replace
        /// it through SetSpectrum so that the cache is dropped.
        /// </summary>
        private Waveform spectrum;
        private double spacing;
        /// <summary>
        /// Optional, with the same null handling as calibration.
        /// </summary>
        private SpectrumReader correction;
        private ImpedanceModel band;
        private VoltageRating level;
        private SpeakerArray weighting2;
        /// <summary>
        /// UpdateCache builds cachedCurve and cachedReverse together for the last conditions, and
        /// InvalidateCache nulls them together. A non-null cachedCurve is the test for a usable
        /// cache.
        /// </summary>
        private Waveform cachedCurve;
        private ReverseStage cachedReverse;
        private string label;
        private string reference;
        private string tag;
        private string location;
        private string channel;
        private string versionName;
        /// <summary>
        /// Set to DateTime.Now by Initialize. Write stores it through DateTime.ToBinary, and
        /// Process restores it only from revision 5 on.
        /// </summary>
        private DateTime timestamp;
        /// <summary>
        /// Returns short or long display text for a mode.
        /// </summary>
        public static string ResolutionLabel(ResolutionMode mode, bool shortForm) {
            switch (mode) {
                case ResolutionMode.HighResolution:
                    return shortForm ? "High Res." : "High Resolution (IR/FR Data)";
                case ResolutionMode.ThirdOctave:
                    return shortForm ? "1/3 Octave" : "1/3rd Octave Resolution (Tables)";
                case ResolutionMode.OctaveOne:
                    return shortForm ? "1/1 Octave" : "1/1 Octave Resolution (Tables)";
                // Any value outside the three enum members yields an empty string.
                default: 
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Both constructors set the members that Initialize leaves alone (analysis and the label
        /// strings) and then call Initialize. This one uses an empty title and operator and
        /// third-octave resolution.
        /// </summary>
        public ArrayFile2() {
            analysis = new NullSource();
            bandwidth = 2.828427;
            scale = 1;
            weighting = true;
            threshold = 25;
            duration = 60;
            pressure = 101.325;
            weighting2 = new SpeakerArray();
            label = "";
            reference = "";
            tag = "";
            location = "";
            channel = "";
            versionName = "";
            this.Initialize("", "", ResolutionMode.ThirdOctave);
        }
        /// <summary>
        /// Same as the parameterless constructor but with caller-supplied title, operator and mode.
        /// Neither constructor assigns filterType, so it holds default(Severity) until Process or
        /// the FilterType setter runs.
        /// </summary>
        public ArrayFile2 (string titleText, string operatorText,  ResolutionMode mode) {
            analysis = new NullSource();
            bandwidth = 2.828427;
            scale = 1;
            weighting = true;
            threshold = 25;
            duration = 60;
            pressure = 101.325;
            weighting2 = new SpeakerArray();
            label = "";
            reference = "";
            tag = "";
            location = "";
            channel = "";
            versionName = "";
            this.Initialize(titleText, operatorText, mode);
        }
        /// <summary>
        /// Maps a mode to the catalog kind whose spectrum Initialize uses as its base. An unknown
        /// mode falls back to Hann, like HighResolution. GetReferenceSpectrum and the revision-1
        /// branch of Process use kind b, which is what ThirdOctave maps to.
        /// </summary>
        public static Catalog.CatalogKind ToFilterKind(ResolutionMode mode) {
            switch (mode) {
                case ResolutionMode.HighResolution:
                    return Catalog.CatalogKind.Hann;
                case ResolutionMode.ThirdOctave:
                    return Catalog.CatalogKind.b;
                case ResolutionMode.OctaveOne:
                    return Catalog.CatalogKind.c;
                default: 
                {
                    return Catalog.CatalogKind.Hann;
                }
            }
        }
        /// <summary>
        /// Copies every field into target through its setters, handing over Clone or Clone2
        /// results, and GetValue for Analysis, instead of the members themselves. Spectrum goes
        /// through SetSpectrum and several setters call InvalidateCache, so target's cached curves
        /// are cleared.
        /// </summary>
        public void CopyTo(ArrayFile2 target) {
            target.Title = title;
            target.Operator = operatorName;
            target.Comment = comment;
            target.Source = source;
            target.LowFrequency = lowFrequency;
            target.HighFrequency = highFrequency;
            target.LevelOffset = levelOffset;
            target.GainOffset = gainOffset;
            target.Resolution = resolution;
            target.Filter = filter.Clone();
            target.Bandwidth = bandwidth;
            target.Scale = scale;
            target.Delay = delay;
            target.Weighting = weighting;
            target.ShowRatio = showRatio;
            target.Threshold = threshold;
            target.Duration = duration;
            target.Pressure = pressure;
            // Null optional members are skipped rather than assigned, so target keeps whatever it
            // already held for them.
            if (calibration != null) {
                target.Calibration = calibration.Clone();
            }
            if (spectrum != null) {
                target.SetSpectrum(spectrum.Clone2());
            }
            target.Spacing = spacing;
            if (correction != null) {
                target.Correction = correction.Clone();
            }
            if (band != null) {
                target.Band = band.Clone2();
            }
            if (level != null) {
                target.Level = level.Clone();
            }
            target.Weighting2 = weighting2.Clone();
            target.Label = label;
            target.Version = versionName;
            target.Reference = reference;
            target.Location = location;
            target.Channel = channel;
            target.Tag = tag;
            target.Timestamp = timestamp;
            target.FilterType = filterType;
            // GetValue returns object, so this cast throws InvalidCastException if the analysis
            // member returns anything other than an IComposite.
            target.Analysis = (IComposite)analysis.GetValue();
        }
        /// <summary>
        /// The new instance is fully set up by its constructor before CopyTo runs, so members that
        /// are null here keep the fresh defaults from Initialize.
        /// </summary>
        public ArrayFile2 Duplicate() {
            var copy = new ArrayFile2();
            CopyTo(copy);
            return copy;
        }
        /// <summary>
        /// Resets all core fields to the defaults of a new definition. It does not touch analysis,
        /// filterType or the label strings, which the constructors set.
        /// </summary>
        private void Initialize(string titleText,string operatorText, ResolutionMode mode) {
            title = titleText;
            operatorName = operatorText;
            comment = "";
            source = "";
            lowFrequency = 50;
            highFrequency = 16000;
            levelOffset = 0;
            gainOffset = 0;
            resolution = mode;
            // One catalog spectrum is fetched for the mode's filter kind. The filter, spectrum,
            // band and weighting2 source each receive their own Clone of it.
            Spectrum baseSpectrum = Catalog.Get(ToFilterKind(resolution));
            filter = new SpeakerArray2(new SphericalMath.SymmetryGrid(SphericalMath.SymmetryKind.Axial, false, 5, 5), baseSpectrum.Clone());
            bandwidth = 2.828427;
            scale = 1;
            delay = 0;
            weighting = true;
            showRatio = false;
            threshold = 25;
            duration = 60;
            pressure = 101.325;
            calibration = null;
            spectrum = new Waveform(baseSpectrum.Clone());
            spacing = 8;
            correction = null;
            band = new ImpedanceModel(baseSpectrum.Clone());
            level = new VoltageRating();
            weighting2 = new SpeakerArray();
            weighting2.Source = new MainSection(baseSpectrum.Clone());
            timestamp = DateTime.Now;
        }
        public string Title {
            get {
                return title;
            }
            set {
                title = value;
            }
        }
        public string Operator {
            get {
                return operatorName;
            }
            set {
                operatorName = value;
            }
        }
        public string Comment {
            get {
                return comment;
            }
            set {
                comment = value;
            }
        }
        public string Source {
            get {
                return source;
            }
            set {
                source = value;
            }
        }
        public double LowFrequency {
            get {
                return lowFrequency;
            }
            set {
                lowFrequency = value;
            }
        }
        public double HighFrequency {
            get {
                return highFrequency;
            }
            set {
                highFrequency = value;
            }
        }
        public double LevelOffset {
            get {
                return levelOffset;
            }
            set {
                levelOffset = value;
            }
        }
        public double GainOffset {
            get {
                return gainOffset;
            }
            set {
                gainOffset = value;
            }
        }
        public ResolutionMode Resolution {
            get {
                return resolution;
            }
            set {
                resolution = value;
            }
        }
        /// <summary>
        /// Computed from the current resolution on each call. Changing Resolution rebuilds nothing:
        /// filter, spectrum and band stay on the kind chosen by Initialize or read by Process.
        /// </summary>
        public Catalog.CatalogKind GetFilterKind() {
            return ToFilterKind(resolution);
        }
        public SpeakerArray2 Filter {
            get {
                return filter;
            }
            set {
                filter = value;
            }
        }
        public double Bandwidth {
            get {
                return bandwidth;
            }
            set {
                bandwidth = value;
                // Every setter from Bandwidth through Pressure calls InvalidateCache, so the next
                // SelectCurve rebuilds the curve with the new value.
                this.InvalidateCache();
            }
        }
        public double Scale {
            get {
                return scale;
            }
            set {
                scale = value;
                this.InvalidateCache();
            }
        }
        public double Delay {
            get {
                return delay;
            }
            set {
                delay = value;
                this.InvalidateCache();
            }
        }
        public bool Weighting {
            get {
                return weighting;
            }
            set {
                weighting = value;
                this.InvalidateCache();
            }
        }
        public bool ShowRatio {
            get {
                return showRatio;
            }
            set {
                showRatio = value;
                this.InvalidateCache();
            }
        }
        public double Threshold {
            get {
                return threshold;
            }
            set {
                threshold = value;
                this.InvalidateCache();
            }
        }
        public double Duration {
            get {
                return duration;
            }
            set {
                duration = value;
                this.InvalidateCache();
            }
        }
        public double Pressure {
            get {
                return pressure;
            }
            set {
                pressure = value;
                this.InvalidateCache();
            }
        }
        public SpectrumReader Calibration {
            get {
                return calibration;
            }
            set {
                calibration = value;
            }
        }
        public Waveform GetSpectrum() {
            return spectrum;
        }
        /// <summary>
        /// The setter-style method clears the cache just as the numeric setters do. CopyTo relies
        /// on it for the copied spectrum.
        /// </summary>
        public void SetSpectrum(Waveform value) {
            spectrum = value;
            this.InvalidateCache();
        }
        /// <summary>
        /// Setting spacing leaves the cache alone. Only ComputeTotal and the revision-1 path of
        /// Process read spacing.
        /// </summary>
        public double Spacing {
            get {
                return spacing;
            }
            set {
                spacing = value;
            }
        }
        public SpectrumReader Correction {
            get {
                return correction;
            }
            set {
                correction = value;
            }
        }
        public ImpedanceModel Band {
            get {
                return band;
            }
            set {
                band = value;
            }
        }
        public VoltageRating Level {
            get {
                return level;
            }
            set {
                level = value;
            }
        }
        public SpeakerArray Weighting2 {
            get {
                return weighting2;
            }
            set {
                weighting2 = value;
            }
        }
        public string Label {
            get {
                return label;
            }
            set {
                label = value;
            }
        }
        public string Reference {
            get {
                return reference;
            }
            set {
                reference = value;
            }
        }
        public string Location {
            get {
                return location;
            }
            set {
                location = value;
            }
        }
        public string Channel {
            get {
                return channel;
            }
            set {
                channel = value;
            }
        }
        public string Tag {
            get {
                return tag;
            }
            set {
                tag = value;
            }
        }
        public string Version {
            get {
                return versionName;
            }
            set {
                versionName = value;
            }
        }
        public DateTime Timestamp {
            get {
                return timestamp;
            }
            set {
                timestamp = value;
            }
        }
        public Severity FilterType {
            get {
                return filterType;
            }
            set {
                filterType = value;
            }
        }
        public IComposite Analysis {
            get {
                return analysis;
            }
            set {
                analysis = value;
            }
        }
        /// <summary>
        /// Returns 0 dB when weighting is off. Otherwise it returns delay +
        /// 20*log10(scale*2.828427/bandwidth). With scale 1 and the default bandwidth the log term
        /// is 0, so the result is delay. Halving bandwidth to 1.414214 doubles the ratio and adds
        /// about 6.02 dB. A zero bandwidth makes Math.Log10 return positive infinity, a zero scale
        /// gives negative infinity, and a negative ratio gives NaN.
        /// </summary>
        double LevelCorrection() {
            if (weighting == false) {
                return 0;
            }
            return delay + 20*Math.Log10((scale/1*2.828427)/bandwidth);
        }
        /// <summary>
        /// Linear in temperature. An input of 0 gives 331.4, and 25 gives 331.4*(1 + 25/546.3) ≈
        /// 346.57. At -546.3 the result is 0, which would make TimeShift's division infinite.
        /// </summary>
        public static double SpeedOfSound(double temperature) {
            return 331.4*(1 + temperature/546.3);
        }
        /// <summary>
        /// Zero unless showRatio is set. Otherwise it is -scale divided by SpeedOfSound(threshold).
        /// With scale 1 and threshold 25 that is -1/346.57 ≈ -0.002885.
        /// </summary>
        double TimeShift() {
            if (showRatio == false) {
                return 0;
            }
            return -scale/ArrayFile2.SpeedOfSound(threshold);
        }
        /// <summary>
        /// Works on the Clone2 result, applying LevelCorrection through SetValue and then TimeShift
        /// through Accumulate. The spectrum field itself is passed to neither call. UpdateCache
        /// repeats the same two steps, so the two curves stay consistent only if both places change
        /// together.
        /// </summary>
        public Waveform BuildSpectrum() {
            var curve = spectrum.Clone2();
            curve.SetValue(LevelCorrection());
            curve.Accumulate(TimeShift());
            return curve;
        }
        /// <summary>
        /// Nulls both cached stages together, so UpdateCache never sees one without the other.
        /// </summary>
        void InvalidateCache() {
            cachedCurve = null;
            cachedReverse = null;
        }
        /// <summary>
        /// Rebuilds only when there is no cached curve or IsSameAs reports that its Settings differ
        /// from conditions. Otherwise both cached stages are kept.
        /// </summary>
        void UpdateCache(Spectrum conditions) {
            // cachedCurve is cast to ChannelModel to reach Settings. The cast throws if the stored
            // Waveform is not a ChannelModel.
            if (cachedCurve != null && ((ChannelModel)cachedCurve).Settings.IsSameAs(conditions)) {
                return;
            }
            var curve = spectrum.Clone2();
            curve.SetValue(LevelCorrection());
            curve.Accumulate(TimeShift());
            // The corrected curve is resampled for conditions and then fed into a new ReverseStage
            // built on a clone of conditions. Both fields are assigned only after the whole
            // rebuild has succeeded.
            var converted = curve.FromSamples(conditions);
            var reverse = new ReverseStage(conditions.Clone());
            converted.ApplyTo(reverse);
            cachedReverse = reverse;
            cachedCurve = converted;
        }
        /// <summary>
        /// Secondary returns the resampled curve itself, and every other ChannelKind returns the
        /// ReverseStage built from it. The returned objects are the cached instances, so callers
        /// share them until the next invalidation.
        /// </summary>
        public void SelectCurve(Spectrum conditions, ChannelKind kind, out Stage curve) {
            UpdateCache(conditions);
            if (kind == ChannelKind.Secondary) {
                curve = cachedCurve;
            }
            else {
                curve = this.cachedReverse;
            }
        }
        /// <summary>
        /// Converts lowFrequency and highFrequency with Scaling.ToPosition and asks the corrected
        /// spectrum for its range between those positions. Only the lower bound is returned; upper
        /// is discarded.
        /// </summary>
        public double ComputeLevel() {
            double lower;
            double upper;
            BuildSpectrum().GetRange(Scaling.ToPosition(lowFrequency),Scaling.ToPosition(highFrequency), out lower, out upper);
            return lower;
        }
        /// <summary>
        /// Adds 10*log10(spacing/8) to ComputeLevel. For example, a level of 90 with spacing 16
        /// gives 90 + 3.01 = 93.01, and spacing 8 leaves it at 90.
        /// </summary>
        public double ComputeTotal() {
            return this.ComputeLevel() + 10*Math.Log10(this.spacing/8);
        }
        /// <summary>
        /// Writes the filter's response for the angle pair into target, passing secondAngle before
        /// firstAngle, in the same order used for Compose.
        /// </summary>
        void ApplyAnalysis(double firstAngle, double secondAngle, Spectrum conditions, Stage target) {
            filter.ComputeResponse(secondAngle,firstAngle, conditions, target);
            // Only non-Trace filter types attach the analysis source's response as a second stage.
            // A null from Compose attaches nothing.
            if (filterType != Severity.Trace) {
                var extra = analysis.Compose(secondAngle, firstAngle, conditions);
                if (extra != null) {
                    target.AttachSecond(extra);
                }
            }
        }
        /// <summary>
        /// Returns the cached stage for kind in curve and separately fills target with the
        /// directional part. The two results are not combined here.
        /// </summary>
        public void ResolveCurve(double firstAngle,double secondAngle, Spectrum conditions, ChannelKind kind, Stage target, out Stage curve) {
            SelectCurve(conditions, kind, out curve);
            ApplyAnalysis(firstAngle, secondAngle, conditions, target);
        }
        /// <summary>
        /// Combines both parts into one new Waveform: the directional response from ApplyAnalysis,
        /// with the cached Secondary curve attached as a second stage.
        /// </summary>
        public void BuildCurve(double firstAngle,double secondAngle, Spectrum conditions, out Waveform curve) {
            curve = new Waveform(conditions);
            Stage selected;
            SelectCurve(conditions, ChannelKind.Secondary, out selected);
            // The direct cast relies on the Secondary branch of SelectCurve returning cachedCurve,
            // which is a Waveform.
            var baseCurve = (Waveform)selected;
            ApplyAnalysis(firstAngle, secondAngle, conditions, curve);
            curve.AttachSecond(baseCurve);
        }
        /// <summary>
        /// Builds a new filter grid for conditions and gives each node a Waveform filled through
        /// ApplyAnalysis from that node's angle pair. Only the directional part goes in; the
        /// corrected spectrum is not included.
        /// </summary>
        public SpeakerArray2 CreateFilter(SphericalMath.SymmetryGrid grid, Spectrum conditions) {
            var result = new SpeakerArray2(grid, conditions);
            double[] firstAngles;
            double[] secondAngles;
            result.Geometry.GetNodeAngles(out firstAngles,out secondAngles);
            // The loop runs over firstAngles.Length and indexes secondAngles with the same index,
            // so both arrays from GetNodeAngles need the same length.
            for (var index = 0; index<firstAngles.Length; index++) {
                var speaker = new Waveform(conditions);
                ApplyAnalysis(firstAngles[index], secondAngles[index], conditions, speaker);
                result.SetSpeaker(index, speaker);
            }
            return result;
        }
        /// <summary>
        /// Resamples the corrected spectrum for conditions and writes it as the first part of the
        /// section returned by GetCorrection.
        /// </summary>
        public MainSection ComputeResponse(Spectrum conditions) {
            var curve = BuildSpectrum().FromSamples(conditions);
            var section = GetCorrection(conditions);
            section.WriteFirst(curve);
            // -20*log10(2.828427) is about -9.03 dB.
            section.SetValue(-20*Math.Log10(2.828427));
            return section;
        }
        /// <summary>
        /// Resamples the corrected spectrum onto catalog kind b, the kind that ThirdOctave maps to,
        /// whatever the current resolution.
        /// </summary>
        public Waveform GetReferenceSpectrum() {
            var curve = BuildSpectrum().FromSamples(Catalog.Get(Catalog.CatalogKind.b));
            return curve;
        }
        public FrequencyRange GetRange() {
            return new FrequencyRange(lowFrequency, highFrequency);
        }
        /// <summary>
        /// Converts level.MaxVoltage to decibels as 20*log10. A value of 10 gives 20 dB and 1 gives
        /// 0 dB. Zero gives negative infinity, and a negative value gives NaN.
        /// </summary>
        public MainSection GetCorrection(Spectrum conditions) {
            return weighting2.ComputeForMode(20 * Math.Log10(level.MaxVoltage), conditions);
        }
        /// <summary>
        /// Returns the same MaxVoltage value that GetCorrection converts to decibels.
        /// </summary>
        public double GetPressure() {
            return level.MaxVoltage;
        }
        /// <summary>
        /// The directivity, responses and time shift of a source definition all refer to the
        /// origin of its own coordinates, so that is its acoustic centre.
        /// </summary>
        public Point3 GetAcousticCenter() {
            return new Point3(0, 0, 0);
        }
        /// <summary>
        /// Serialises one record between the scope's Begin and End calls. Process reads an Int64
        /// start and an Int32 size before the version and finally seeks to start + size. The order
        /// below is exactly what Process reads, so any field added here needs a matching read there
        /// and a higher revision.
        /// </summary>
        public void Write(IIntegerWriter writer) {
            var scope = new ByteWriterScope(writer);
            scope.Begin();
            // Version is 4 when filterType is Trace and 5 otherwise. Only version 5 carries the
            // analysis block at the end.
            short version = 4;
            if (filterType != Severity.Trace) {
                version = 5;
            }
            writer.WriteInt16(version);
            // Revision 6 tells Process that every optional block is present: bandwidth, flags,
            // weighting2, the label strings, comment and offsets.
            writer.WriteInt16((short)6);
            writer.WriteString(title);
            writer.WriteString(operatorName);
            writer.WriteString(source);
            writer.WriteDouble(lowFrequency);
            writer.WriteDouble(highFrequency);
            // The value stays -1 for a mode outside the enum, and Process rejects -1 as an unknown
            // resolution code.
            var resolutionCode = -1;
            switch (resolution) {
                case ResolutionMode.HighResolution:
                    resolutionCode = 0;
                    break;
                case ResolutionMode.ThirdOctave:
                    resolutionCode = 1;
                    break;
                case ResolutionMode.OctaveOne:
                    resolutionCode = 2;
                    break;
            }
            writer.WriteInt32(resolutionCode);
            filter.Write(writer);
            // Flag word with bit 0 set when calibration is present. The fixed 94 that follows is
            // read and discarded by Process.
            writer.WriteInt32((calibration == null?0:1) | 0);
            writer.WriteDouble(94);
            if (calibration != null) {
                calibration.Write(writer);
            }
            spectrum.Write(writer);
            // Same flag layout as calibration, but here the double written after the flag is the
            // real spacing value.
            writer.WriteInt32((correction == null?0:1) | 0);
            writer.WriteDouble(spacing);
            if (correction != null) {
                correction.Write(writer);
            }
            band.Write(writer);
            level.Write(writer);
            // Two zeros fill the frequency and level slots that Process reads from revision 1 on.
            // Because revision 6 is written, Process reads them but applies nothing.
            writer.WriteDouble(0);
            writer.WriteDouble(0);
            writer.WriteDouble(bandwidth);
            writer.WriteDouble(scale);
            writer.WriteDouble(delay);
            // Bit 0 holds weighting and bit 1 holds showRatio. Both true gives 3, and only
            // showRatio gives 2.
            var bits = 0;
            bits |= weighting?1:0;
            bits |= showRatio?2:0;
            writer.WriteInt32(bits);
            writer.WriteDouble(threshold);
            writer.WriteDouble(duration);
            writer.WriteDouble(pressure);
            weighting2.Write(writer);
            writer.WriteString(label);
            writer.WriteString(reference);
            writer.WriteString(tag);
            writer.WriteString(location);
            writer.WriteString(channel);
            writer.WriteString(versionName);
            // ToBinary keeps the DateTime Kind, and Process reverses it with DateTime.FromBinary.
            writer.WriteUInt64(timestamp.ToBinary());
            writer.WriteString(comment);
            writer.WriteDouble(levelOffset);
            writer.WriteDouble(gainOffset);
            // The analysis block exists only for version 5, which Write chooses exactly when
            // filterType is not Trace.
            if (version >= 5) {
                var analysisCode = 0;
                // The codes are Trace 0, Debug 1, Info 2 and Error 3, matching the cases in
                // Process. Any other Severity value writes 0.
                switch (filterType) {
                    case Severity.Trace:
                        analysisCode = 0;
                        break;
                    case Severity.Debug:
                        analysisCode = 1;
                        break;
                    case Severity.Info:
                        analysisCode = 2;
                        break;
                    case Severity.Error:
                        analysisCode = 3;
                        break;
                }
                writer.WriteInt32(analysisCode);
                analysis.Write(writer);
            }
            scope.End();
        }
        /// <summary>
        /// Reads one record in Write's layout, accepting versions 0 to 5 and any non-negative
        /// revision, and fills defaults for fields a lower revision lacks. Returns 0 on success, -1
        /// on a malformed part. Each exit after the size check seeks to start + size, so the reader
        /// stays aligned to the next record. Fields assigned before a failure keep their new
        /// values.
        /// </summary>
        public int Process(IIntegerReader reader) {
            var start = reader.ReadInt64();
            var size = reader.ReadInt32();
            // A non-positive size gives no usable end position, so -1 is returned before any seek.
            if (size <= 0) {
                return -1;
            }
            var version = reader.ReadInt16();
            // Versions outside 0 to 5 are skipped as failures.
            if ((version < 0) || (version > 5)) {
                reader.SeekInt64(start + size);
                return -1;
            }
            var revision = reader.ReadInt16();
            // A negative revision skips the body and returns 0, leaving every field unchanged.
            if (revision < 0) {
                reader.SeekInt64(start + size);
                return 0;
            }
            title = reader.ReadString();
            operatorName = reader.ReadString();
            source = reader.ReadString();
            lowFrequency = reader.ReadDouble();
            highFrequency = reader.ReadDouble();
            switch (reader.ReadInt32()) {
                case 0:
                    resolution = ResolutionMode.HighResolution;
                    break;
                case 1:
                    resolution = ResolutionMode.ThirdOctave;
                    break;
                case 2:
                    resolution = ResolutionMode.OctaveOne;
                    break;
                default: 
                {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
            // filter is refilled in place, so the SpeakerArray2 from Initialize or from an earlier
            // read is reused.
            if (filter.Process(reader) != 0) {
                reader.SeekInt64(start + size);
                return -1;
            }
            var calibrationFlags = reader.ReadInt32();
            var hasCalibration = !((calibrationFlags & 1) == 0);
            // Reads and drops the fixed double that Write stores after the calibration flag.
            reader.ReadDouble();
            calibration = null;
            if (hasCalibration) {
                calibration = new SpectrumReader();
                if (calibration.Process(reader) != 0) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
            // Below version 4 the spectrum is stored as a SourceData payload, read on a Hann
            // catalog base and then wrapped in a Waveform. From version 4 on it is read directly
            // as a Waveform.
            if (version < 4) {
                var legacySpectrum = new SourceData(Catalog.Get(Catalog.CatalogKind.Hann));
                if (legacySpectrum.Process(reader) != 0) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
                spectrum = new Waveform(legacySpectrum);
            }
            else {
                spectrum = new Waveform(Catalog.Get(Catalog.CatalogKind.Hann));
                if (spectrum.Process(reader) != 0) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
            // Same flag layout as calibration, but here the double after the flag is kept as
            // spacing.
            var correctionFlags = reader.ReadInt32();
            var hasCorrection = !((correctionFlags & 1) == 0);
            spacing = reader.ReadDouble();
            correction = null;
            if (hasCorrection) {
                correction = new SpectrumReader();
                if (correction.Process(reader) != 0) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
            // Below version 4 the band is stored as a Source payload and wrapped in an
            // ImpedanceModel. From version 4 on the ImpedanceModel is read directly.
            if (version < 4) {
                var legacySource = new Source(Catalog.Get(Catalog.CatalogKind.Hann));
                if (legacySource.Process(reader) != 0) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
                band = new ImpedanceModel(legacySource);
            }
            else {
                band = new ImpedanceModel(Catalog.Get(Catalog.CatalogKind.Hann));
                if (band.Process(reader) != 0) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
            // Version 0 holds an extra Int32 and two counted lists of layer and marker records.
            // They are read only to advance the reader and are then dropped, and level is reset to
            // a fresh VoltageRating.
            if (version == 0) {
                reader.ReadInt32();
                var layerCount = reader.ReadInt32();
                for (var index = 0; index < layerCount; index++) {
                    var layer = new LegacyLayerRecord();
                    if (layer.Process(reader) != 0) {
                        reader.SeekInt64(start + size);
                        return -1;
                    }
                }
                var markerCount = reader.ReadInt32();
                for (var index = 0; index < markerCount; index++) {
                    var marker = new LegacyMarkerRecord();
                    if (marker.Process(reader) != 0) {
                        reader.SeekInt64(start + size);
                        return -1;
                    }
                }
                level = new VoltageRating();
            }
            else {
                // From version 1 on, level is read in place into the existing VoltageRating.
                if (level.Process(reader) != 0) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
            double frequency = 0;
            double levelValue = 0;
            // The frequency and level pair is present from revision 1 on, but only revision 1
            // applies it.
            if (revision >= 1) {
                frequency = reader.ReadDouble();
                levelValue = reader.ReadDouble();
                // SetValue first receives the negated value of the third-octave resampled spectrum
                // at that frequency, then levelValue less 10*log10(spacing/8). For example,
                // spacing 16 and a stored level of 90 give 90 - 3.01 = 86.99.
                if (revision < 2) {
                    var referenceCurve = spectrum.FromSamples(Catalog.Get(Catalog.CatalogKind.b));
                    var position = Scaling.ToPosition(frequency);
                    var offset = -referenceCurve.Value(position);
                    spectrum.SetValue(offset);
                    levelValue -= 10*Math.Log10(spacing / 8);
                    spectrum.SetValue(levelValue);
                }
            }
            // Below revision 2 these take the same defaults as Initialize, so LevelCorrection's
            // log term is 0.
            if (revision < 2) {
                bandwidth = 2.828427;
                scale = 1;
                delay = 0;
            }
            else {
                bandwidth = reader.ReadDouble();
                scale = reader.ReadDouble();
                delay = reader.ReadDouble();
            }
            // Below revision 3 the flags and the three doubles get Initialize's defaults.
            if (revision < 3) {
                weighting = true;
                showRatio = false;
                threshold = 25;
                duration = 60;
                pressure = 101.325;
            }
            else {
                var bits = reader.ReadInt32();
                weighting = !((bits & 1) == 0);
                showRatio = !((bits & 2) == 0);
                threshold = reader.ReadDouble();
                duration = reader.ReadDouble();
                pressure = reader.ReadDouble();
            }
            // Below revision 4 weighting2 is an empty SpeakerArray, without the catalog-based
            // source that Initialize gives it.
            if (revision < 4) {
                weighting2 = new SpeakerArray();
            }
            else {
                weighting2 = new SpeakerArray();
                if (weighting2.Process(reader) != 0) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
            // timestamp is not assigned in this branch, so it keeps its current value.
            if (revision < 5) {
                label = "";
                reference = "";
                tag = "";
                location = "";
                channel = "";
                versionName = "";
            }
            else {
                label = reader.ReadString();
                reference = reader.ReadString();
                tag = reader.ReadString();
                location = reader.ReadString();
                channel = reader.ReadString();
                versionName = reader.ReadString();
                // FromBinary reverses the ToBinary value that Write stores.
                var binaryTime = reader.ReadUInt64();
                timestamp = DateTime.FromBinary(binaryTime);
            }
            // Below revision 6 comment is empty and both offsets are 0.
            if (revision < 6) {
                comment = "";
                levelOffset = 0;
                gainOffset = 0;
            }
            else {
                comment = reader.ReadString();
                levelOffset = reader.ReadDouble();
                gainOffset = reader.ReadDouble();
            }
            // filterType and analysis are reset before the version check, so records below version
            // 5 always end with Trace and a NullSource.
            filterType = Severity.Trace;
            analysis = new NullSource();
            if (version >= 5) {
                var analysisCode = reader.ReadInt32();
                // The codes mirror those in Write. An unknown code fails after filterType and
                // analysis have already been reset.
                switch (analysisCode) {
                    case 0:
                        filterType = Severity.Trace;
                        analysis = new NullSource();
                        break;
                    case 1:
                        filterType = Severity.Debug;
                        analysis = new OmnidirectionalSource();
                        break;
                    case 2:
                        filterType = Severity.Info;
                        analysis = new CircularPistonSource();
                        break;
                    case 3:
                        filterType = Severity.Error;
                        analysis = new RectangularPistonSource();
                        break;
                    default: 
                    {
                        reader.SeekInt64(start + size);
                        return -1;
                    }
                }
                if (analysis.Process(reader) != 0) {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
            // The cached curves were built from the old fields, so they are dropped before
            // returning.
            this.InvalidateCache();
            reader.SeekInt64(start + size);
            return 0;
        }
        /// <summary>
        /// The integer values equal the resolution codes that Write stores and Process reads.
        /// </summary>
        public enum ResolutionMode : int {
            HighResolution = 0,
            ThirdOctave = 1,
            OctaveOne = 2,
        }
    }
}
