/*
 * Holds one loudspeaker balloon and converts it to and from several file formats and to and from
 * an exported speaker model. Each band of Frequencies has a level grid and a phase grid, and each
 * band also has sensitivity, maximum power, impedance and input voltage values. A separate axial
 * spectrum sits on fixed third-octave bands, and descriptive text rides along with the data.
 * LoadFile and FromExport build a new object through the public constructor, which sizes every
 * array from the frequencies and the angle grid, and then fill it. SaveToFile, ToSpecFile and
 * ToSpeakerModel read those arrays back, indexing grids with the same row and column order and
 * treating phases as radians. MapHorizontalIndex reorders grid rows between the stored order and
 * each file format's order, on both load and save.
 */
namespace BrivaTia
{
    using System;
    using System.Linq;

    using S3.Acoustic.LoudspeakerBalloon;

    // Provides balloon data I/O methods and other properties and methods needed for a balloon data object.
    public class BalloonData
    {
        #region Enumerations

        /// <summary>
        /// Possible formats for saving or loading balloon files.
        /// </summary>
        public enum FileFormat
        {
            /// <summary>
            /// EASE 4.x SPK.
            /// </summary>
            EaseSpk,

            /// <summary>
            /// EASE XHN.
            /// </summary>
            EaseXhn,

            /// <summary>
            /// CADP2 GDF.
            /// </summary>
            Cadp2Gdf,

            /// <summary>
            /// Ulysses UNF.
            /// </summary>
            UlyssesUnf,

            /// <summary>
            /// CLF text tables.
            /// </summary>
            ClfText,

            /// <summary>
            /// EASE GSS.
            /// </summary>
            EaseGss
        }

        /// <summary>
        /// Level and phase values of one frequency band.
        /// </summary>
        public struct BalloonGrid
        {
            /// <summary>
            /// Level grid of one band, sized [ThetaCount, PhiCount] by the constructor, with the
            /// first index taken from the grid's azimuth node indices. FromExport stores each node
            /// as the negated difference from the on-axis curve, so a node 6 dB below the axis
            /// holds +6.
            /// </summary>
            public double[,] Real;
            /// <summary>
            /// Phase grid matching Real cell for cell, in radians. LoadFile converts XHN degrees
            /// and SPK hundredths of a degree to radians, and FromExport stores radians.
            /// </summary>
            public double[,] Phase;
        }

        #endregion
        #region Constant

        // balloon file frequencies (1/3 octaves)
        private static readonly Spectrum BalloonFrequencies = new Spectrum(25d, 3, 30);

        #endregion
        #region Private variables

        /// <summary>
        /// One value per band of frequencies, in the same order. ToSpecFile and SaveToFile write it
        /// rounded to 0.1.
        /// </summary>
        private double[] sensitivity;

        /// <summary>
        /// Sized from BalloonFrequencies rather than frequencies. Only the CLF text format writes
        /// it out.
        /// </summary>
        private double[] axialSpectrum;

        /// <summary>
        /// Per-band maximum power. FromExport gives every band the same value, computed from the
        /// export's maximum voltage and rated impedance.
        /// </summary>
        private double[] maxPower;

        /// <summary>
        /// Per-band impedance magnitude. ToSpeakerModel writes it with zero phase.
        /// </summary>
        private double[] impedance;

        /// <summary>
        /// Per-band measurement voltage. LoadFile sets the same constant for every band, while
        /// FromExport copies the export's Bandwidth value.
        /// </summary>
        private double[] measInputVoltage;

        // data structure with the balloon data
        private BalloonGrid[] balloons;

        private bool isValidated;

        private bool includesOmega;

        /// <summary>
        /// Decides the shape of every band's grids through ThetaCount and PhiCount. Its Symmetry
        /// also picks the row mapping in SaveToFile.
        /// </summary>
        private SphericalMath.SymmetryGrid angleGrid;

        /// <summary>
        /// Band i of every per-band array belongs to BandFrequency(i) of this spectrum.
        /// </summary>
        private Spectrum frequencies;

        #endregion
        #region Public properties

        /// <summary>
        /// The setter swaps the array without checking its length. The conversion methods index it
        /// up to Frequencies.Count, so a replacement must be at least that long.
        /// </summary>
        public double[] Sensitivity
        {
            get { return this.sensitivity; }
            set { this.sensitivity = value; }
        }

        public double[] AxialSpectrum
        {
            get { return this.axialSpectrum; }
            set { this.axialSpectrum = value; }
        }

        public double[] MaxPower
        {
            get { return this.maxPower; }
            set { this.maxPower = value; }
        }

        public double[] Impedance
        {
            get { return this.impedance; }
            set { this.impedance = value; }
        }

        public double[] MeasInputVoltage
        {
            get { return this.measInputVoltage; }
            set { this.measInputVoltage = value; }
        }

        /// <summary>
        /// The setter does not check the band count or the grid sizes. Callers index it by band and
        /// by the angle grid's node indices.
        /// </summary>
        public BalloonGrid[] Balloons
        {
            get { return this.balloons; }
            set { this.balloons = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Designer
        {
            get { return this.designer; }
            set { this.designer = value; }
        }

        public string Origin
        {
            get { return this.origin; }
            set { this.origin = value; }
        }

        public string Notes
        {
            get { return this.notes; }
            set { this.notes = value; }
        }

        public CabinetSpecs Specs
        {
            get { return this.specs; }
            set { this.specs = value; }
        }

        public string Manufacturer
        {
            get { return this.manufacturer; }
            set { this.manufacturer = value; }
        }

        public string Copyright
        {
            get { return this.copyright; }
            set { this.copyright = value; }
        }

        public string Distributor
        {
            get { return this.distributor; }
            set { this.distributor = value; }
        }

        public string Remarks
        {
            get { return this.remarks; }
            set { this.remarks = value; }
        }

        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        /// <summary>
        /// LoadFile sets this to the format name for FileImEx files and to a track tag for SPK
        /// files. ToSpeakerModel copies it into the model's Version.
        /// </summary>
        public string ImportSource
        {
            get { return this.importSource; }
            set { this.importSource = value; }
        }

        /// <summary>
        /// LoadFile takes this from the file's date text when it parses, and otherwise keeps the
        /// time of loading.
        /// </summary>
        public DateTime ImportDate
        {
            get { return this.importDate; }
            set { this.importDate = value; }
        }

        /// <summary>
        /// Saved as the text of the Fs field and read back with double.TryParse. LoadFile falls
        /// back to 1 when parsing fails.
        /// </summary>
        public double RatedPower
        {
            get { return this.ratedPower; }
            set { this.ratedPower = value; }
        }

        /// <summary>
        /// Replacing the spectrum does not resize the per-band arrays, so it must keep the same
        /// band count.
        /// </summary>
        public Spectrum Frequencies
        {
            get { return this.frequencies; }
            set { this.frequencies = value; }
        }

        /// <summary>
        /// Replacing the grid does not reallocate Balloons, so its ThetaCount and PhiCount must
        /// match the existing grid arrays.
        /// </summary>
        public SphericalMath.SymmetryGrid AngleGrid
        {
            get { return this.angleGrid; }
            set { this.angleGrid = value; }
        }

        #endregion
        #region Auxiliary methods

        /// <summary>
        /// Returns the stored row that corresponds to file row index. SaveToFile reads stored row
        /// map(r) into file row r, and LoadFile writes file row r into stored row map(r). SPK and
        /// XHN rows, any symmetry other than None and Horizontal, and EaseGss all keep their index.
        /// </summary>
        private static int MapHorizontalIndex(BalloonData.FileFormat format, int index, int count, SphericalMath.SymmetryKind symmetry)
        {
            // apply horizontal symmetry
            switch (format)
            {
                case BalloonData.FileFormat.EaseSpk:
                case BalloonData.FileFormat.EaseXhn:
                    return index;
                case BalloonData.FileFormat.Cadp2Gdf:
                case BalloonData.FileFormat.UlyssesUnf:
                    switch (symmetry)
                    {
                        case SphericalMath.SymmetryKind.None:
                            // Rotates rows by half the count. With 72 rows, index 0 maps to 36 and
                            // index 40 maps to (40 + 36) % 72 = 4.
                            return (index + count / 2) % count;
                        case SphericalMath.SymmetryKind.Horizontal:
                            // Reverses the row order. With 36 rows, 0 maps to 35 and 35 maps to 0.
                            return count - index - 1;
                        default:
                            return index;
                    }
                case BalloonData.FileFormat.ClfText:
                    switch (symmetry)
                    {
                        case SphericalMath.SymmetryKind.None:
                            // Rotates rows by a quarter of the count. With 72 rows, index 0 maps
                            // to 18 and index 60 maps to (60 + 18) % 72 = 6.
                            return (index + count / 4) % count;
                        case SphericalMath.SymmetryKind.Horizontal:
                            return count - index - 1;
                        default:
                            return index;
                    }
                default:
                    return index;
            }
        }

        #endregion
        #region Static methods

        /// <summary>
        /// Display names used by GetFileFilter and in LoadFile's ImportSource text. Any value
        /// outside the enumeration yields "Unknown".
        /// </summary>
        public static string GetFormatName(BalloonData.FileFormat format)
        {
            switch (format)
            {
                case BalloonData.FileFormat.EaseSpk:
                    return "EASE 4.x SPK File";
                case BalloonData.FileFormat.EaseXhn:
                    return "EASE XHN File";
                case BalloonData.FileFormat.Cadp2Gdf:
                    return "CADP2 GDF File";
                case BalloonData.FileFormat.UlyssesUnf:
                    return "Ulysses UNF File";
                case BalloonData.FileFormat.ClfText:
                    return "CLF Text File";
                case BalloonData.FileFormat.EaseGss:
                    return "EASE GSS File";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Returns the extension in lower case and without a dot. LoadFile compares these against
        /// the lowercased path extension, and SaveToFile forces the output path to it.
        /// </summary>
        public static string GetFileExtension(BalloonData.FileFormat format)
        {
            BalloonData.FileFormat selected;
            selected = format;
            switch (selected)
            {
                case BalloonData.FileFormat.EaseSpk:
                    return "spk";
                case BalloonData.FileFormat.EaseXhn:
                    return "xhn";
                case BalloonData.FileFormat.Cadp2Gdf:
                    return "gdf";
                case BalloonData.FileFormat.UlyssesUnf:
                    return "unf";
                case BalloonData.FileFormat.ClfText:
                    return "tab";
                case BalloonData.FileFormat.EaseGss:
                    return "gss";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// The match is case-sensitive and expects no dot. Any other string, null included, falls
        /// to the default and yields EaseSpk. LoadFile screens extensions before calling this.
        /// </summary>
        public static BalloonData.FileFormat GetFormatFromExtension(string extension)
        {
            switch (extension)
            {
                case "spk":
                    return BalloonData.FileFormat.EaseSpk;
                case "xhn":
                    return BalloonData.FileFormat.EaseXhn;
                case "gdf":
                    return BalloonData.FileFormat.Cadp2Gdf;
                case "unf":
                    return BalloonData.FileFormat.UlyssesUnf;
                case "tab":
                    return BalloonData.FileFormat.ClfText;
                case "gss":
                    return BalloonData.FileFormat.EaseGss;
                default:
                    return BalloonData.FileFormat.EaseSpk;
            }
        }

        /// <summary>
        /// Builds a file dialog filter entry of the form name, extension in brackets, a bar, then
        /// the wildcard. For EaseSpk this gives "EASE 4.x SPK File (*.spk)|*.spk".
        /// </summary>
        public static string GetFileFilter(BalloonData.FileFormat format)
        {
            string[] parts;
            parts = new string[5];
            parts[0] = GetFormatName(format);
            parts[1] = " (*.";
            parts[2] = GetFileExtension(format);
            parts[3] = ")|*.";
            parts[4] = GetFileExtension(format);

            return string.Concat(parts);
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Constructs an empty balloon data object.
        /// </summary>
        private BalloonData()
        {
        }

        /// <summary>
        /// Constructs balloon data for the given angle grid and frequencies.
        /// </summary>
        public BalloonData(SphericalMath.SymmetryGrid angleGrid, bool isValidated, Spectrum frequencies, bool includesOmega, bool isEnabled)
        {
            // The grid and frequencies are required before allocation, because every array below
            // takes its size from them. A null frequencies argument would fail at the first Count.
            this.angleGrid = angleGrid;
            this.frequencies = frequencies;
            this.isValidated = isValidated;
            this.includesOmega = includesOmega;
            this.isEnabled = isEnabled;
            // All per-band arrays share the band count of frequencies and start at zero.
            this.sensitivity = new double[this.frequencies.Count];
            this.maxPower = new double[this.frequencies.Count];
            this.impedance = new double[this.frequencies.Count];
            this.measInputVoltage = new double[this.frequencies.Count];
            // The axial spectrum follows the fixed BalloonFrequencies instead of the band count
            // passed in.
            this.axialSpectrum = new double[BalloonData.BalloonFrequencies.Count];
            this.balloons = new BalloonData.BalloonGrid[this.frequencies.Count];
            // Allocates a level grid and a phase grid for every band. The loop returns once band
            // reaches the array length, so zero bands leave Balloons empty.
            int band = 0;
            while (true)
            {
                if (band >= this.balloons.Length)
                {
                    return;
                }
                // Every band gets a grid of the same size, ThetaCount by PhiCount of the current
                // angle grid.
                this.balloons[band].Real = new double[this.angleGrid.ThetaCount(), this.angleGrid.PhiCount()];
                this.balloons[band].Phase = new double[this.angleGrid.ThetaCount(), this.angleGrid.PhiCount()];
                band++;
            }
        }

        #endregion
        #region Conversion methods

        /// <summary>
        /// Converts an exported speaker model into a balloon data object.
        /// </summary>
        public static void FromExport(ArrayFile2 export, CabinetSpecs specs, SphericalMath.SymmetryGrid grid, Spectrum frequencies, out BalloonData balloon)
        {
            // Every curve built from the export is sampled on this catalog spectrum. Each curve is
            // then resampled onto the target bands with FromSamples.
            Spectrum catalogFrequencies = Catalog.Get(Catalog.CatalogKind.Hann);
            Spectrum resultFrequencies = null;

            // The new balloon uses the caller's grid and frequencies. Every metadata field is
            // copied one to one from an export field, and ToSpeakerModel maps them back the same
            // way.
            balloon = new BalloonData(grid, true, frequencies, false, true);
            balloon.Name = export.Title;
            balloon.Designer = export.Operator;
            balloon.Origin = export.Comment;
            balloon.Notes = export.Source + Environment.NewLine + "(Exported from EASE SpeakerLab)";
            balloon.Specs = specs;
            balloon.Manufacturer = export.Label;
            balloon.Copyright = export.Reference;
            balloon.Distributor = export.Location;
            balloon.Remarks = export.Channel;
            balloon.Version = export.Tag;
            balloon.ImportSource = export.Version;
            balloon.ImportDate = export.Timestamp;
            balloon.RatedPower = export.Scale;

            // The sensitivity levels are resampled onto frequencies, so index band lines up with
            // the balloon's bands.
            Waveform sensitivityCurve = export.BuildSpectrum().FromSamples(frequencies);
            double[] sensitivityLevels;
            double[] sensitivityPhases;
            double sensitivityDelay;
            sensitivityCurve.Unpack(out resultFrequencies, out sensitivityLevels, out sensitivityPhases, out sensitivityDelay);

            ImpedanceModel impedanceCurve = export.Band.WithSettings(frequencies);
            bool hasImpedance = false;
            double[] impedanceValues;
            double[] impedancePhases;
            double impedanceDelay;
            // The impedance curve counts only if at least one band is non-zero. If every band is
            // zero, each band takes the export's rated impedance, Spacing, instead.
            impedanceCurve.UnpackAlt(out resultFrequencies, out impedanceValues, out impedancePhases, out impedanceDelay);
            for (int band = 0; band < frequencies.Count; band++)
            {
                if (impedanceValues[band] != 0)
                {
                    hasImpedance = true;
                    break;
                }
            }
            for (int band = 0; band < frequencies.Count; band++)
            {
                // Adds 10·log10(Spacing / 8) to the export's sensitivity. With Spacing 4 this adds
                // about -3.01 dB, with 8 it adds 0, and ToSpeakerModel subtracts the same term.
                balloon.Sensitivity[band] = sensitivityLevels[band] + (10 * Math.Log10(export.Spacing / 8));
                // Every band gets the same power, MaxVoltage² / Spacing. For example, 40 V into 8
                // gives 200. ToSpeakerModel sets MaxVoltage to √(power·impedance), which undoes
                // this.
                balloon.MaxPower[band] = export.Level.MaxVoltage * export.Level.MaxVoltage / export.Spacing;
                if (hasImpedance)
                {
                    balloon.Impedance[band] = impedanceValues[band];
                }
                else
                {
                    balloon.Impedance[band] = export.Spacing;
                }
                balloon.MeasInputVoltage[band] = export.Bandwidth;
            }

            Waveform axialCurve;
            // The on-axis curve at polar and azimuth 0 is resampled onto BalloonFrequencies so
            // that it fills the fixed-length AxialSpectrum.
            export.BuildCurve(0d, 0d, catalogFrequencies, out axialCurve);
            axialCurve = axialCurve.FromSamples(BalloonData.BalloonFrequencies);
            double[] axialLevels;
            double[] axialPhases;
            double axialDelay;
            axialCurve.Unpack(out resultFrequencies, out axialLevels, out axialPhases, out axialDelay);
            for (int band = 0; band < BalloonData.BalloonFrequencies.Count; band++)
            {
                balloon.AxialSpectrum[band] = axialLevels[band];
            }

            Waveform referenceCurve;
            // Builds the same on-axis curve again, this time resampled onto frequencies. Its
            // levels are the reference that every node level below is measured against.
            export.BuildCurve(0d, 0d, catalogFrequencies, out referenceCurve);
            referenceCurve = referenceCurve.FromSamples(frequencies);
            double[] referenceLevels;
            double[] referencePhases;
            double referenceDelay;
            referenceCurve.Unpack(out resultFrequencies, out referenceLevels, out referencePhases, out referenceDelay);

            Waveform nodeCurve = null;
            double[] nodeLevels;
            double[] nodePhases;
            double nodeDelay;
            double[] polarAngles;
            double[] azimuthAngles;
            short[] polarIndices;
            short[] azimuthIndices;
            // Both calls return arrays that run in parallel by node. Node i lies at polarAngles[i]
            // and azimuthAngles[i] and is stored at grid cell [azimuthIndices[i],
            // polarIndices[i]].
            grid.GetNodeAngles(out polarAngles, out azimuthAngles);
            grid.GetNodeIndices(out polarIndices, out azimuthIndices);
            // Each node gets its own curve at its angles, resampled onto frequencies like the
            // reference.
            for (int node = 0; node < polarAngles.Length; node++)
            {
                export.BuildCurve(polarAngles[node], azimuthAngles[node], catalogFrequencies, out nodeCurve);
                nodeCurve = nodeCurve.FromSamples(frequencies);
                nodeCurve.Unpack(out resultFrequencies, out nodeLevels, out nodePhases, out nodeDelay);
                for (int band = 0; band < frequencies.Count; band++)
                {
                    // Stores the level as the negated difference from the axis, so a node at 84 dB
                    // against an axis at 90 dB holds +6. ToSpeakerModel negates it back.
                    balloon.Balloons[band].Real[azimuthIndices[node], polarIndices[node]] = -(nodeLevels[band] - referenceLevels[band]);
                    // The linear phase of the node delay (2πf·delay) is removed first. The result
                    // is then wrapped into the range given by the π argument and kept in radians,
                    // the unit LoadFile and ToSpeakerModel use.
                    double phase = TrigHelpers.WrapAngle(nodePhases[band] - frequencies.BandFrequency(band) * 2 * Math.PI * nodeDelay, Math.PI);
                    balloon.Balloons[band].Phase[azimuthIndices[node], polarIndices[node]] = phase;
                    // At polar angle 0 or π every azimuth describes the same direction. The node's
                    // level and phase are therefore copied into every row of that polar column, so
                    // the whole pole column agrees.
                    if (polarAngles[node] == 0 || polarAngles[node] == Math.PI)
                    {
                        for (int row = 0; row < balloon.Balloons[band].Real.GetLength(0); row++)
                        {
                            balloon.Balloons[band].Real[row, polarIndices[node]] = balloon.Balloons[band].Real[azimuthIndices[node], polarIndices[node]];
                            balloon.Balloons[band].Phase[row, polarIndices[node]] = balloon.Balloons[band].Phase[azimuthIndices[node], polarIndices[node]];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts balloon data into an SPK file structure.
        /// </summary>
        private static void ToSpecFile(BalloonData balloon, out SpecFile specFile)
        {
            // The SPK band set is fixed by the catalog. Each SPK band looks up its source band by
            // frequency, so the balloon needs a band at every SPK band frequency it is asked for.
            Spectrum fileFrequencies = Catalog.SpkBands();
            specFile = new SpecFile();
            specFile.Header.data.Title = balloon.Name;
            specFile.Header.data.Description = balloon.Designer;
            specFile.Header.data.Kind = 14;
            specFile.Header.data.Note = "EASE SpeakerLab Export";
            specFile.Header.data.StartFrame = 15;
            int band;
            int source;
            for (band = 0; band < fileFrequencies.Count; band++)
            {
                source = balloon.Frequencies.IndexOfFrequency(fileFrequencies.BandFrequency(band));
                // Minimum and Value both hold the sensitivity rounded to 0.1 dB. LoadFile reads
                // sensitivity back from Value, maximum power from Bias and impedance from Gain.
                specFile.Header.data.Tracks[band].Minimum = (float)Math.Round(balloon.Sensitivity[source], 1);
                specFile.Header.data.Tracks[band].Maximum = 0;
                specFile.Header.data.Tracks[band].Value = (float)Math.Round(balloon.Sensitivity[source], 1);
                specFile.Header.data.Tracks[band].Weight = 0;
                specFile.Header.data.Tracks[band].Bias = (float)Math.Round(balloon.MaxPower[source], 1);
                specFile.Header.data.Tracks[band].Gain = (float)Math.Round(balloon.Impedance[source], 1);
                // Every track carries ImportSource, and LoadFile reads it back from track 10.
                specFile.Header.data.Tracks[band].Tag = balloon.ImportSource;
                specFile.Header.data.Tracks[band].Index = 0;
                // Index becomes 1 only when the SPK band centre falls between the lower edge of
                // the balloon's first band and the upper edge of its last band. Every other band
                // keeps 0.
                if (fileFrequencies.BandFrequency(band) >= balloon.Frequencies.LowerEdge(0) && fileFrequencies.BandFrequency(band) <= balloon.Frequencies.UpperEdge(balloon.Frequencies.Count - 1))
                {
                    specFile.Header.data.Tracks[band].Index = 1;
                }
            }
            short[] polarIndices;
            short[] azimuthIndices;
            balloon.AngleGrid.GetNodeIndices(out polarIndices, out azimuthIndices);
            // Walks the SPK sphere in 5° steps, with 72 rows covering 0° to 355° and 37 columns
            // covering 0° to 180°.
            for (int row = 0; row < 72; row++)
            {
                for (int column = 0; column < 37; column++)
                {
                    // Each 5° SPK node is read from the balloon's own grid, so a 10° or symmetric
                    // balloon is unfolded and interpolated onto the full 72x37 sphere.
                    int[] nodes;
                    double[] weights;
                    // Converts the row and column to radians. Row 10 and column 6 give 50° and
                    // 30°, about 0.873 and 0.524. The call returns four node numbers and their
                    // weights.
                    balloon.AngleGrid.Interpolate(row * 5 * (Math.PI / 180d), column * 5 * (Math.PI / 180d), out nodes, out weights);
                    for (int fileBand = 0; fileBand < fileFrequencies.Count; fileBand++)
                    {
                        int sourceBand = balloon.Frequencies.IndexOfFrequency(fileFrequencies.BandFrequency(fileBand));
                        double level = 0;
                        double phase = 0;
                        // Takes a weighted sum of the four surrounding grid nodes for level and
                        // for phase. The phases are blended in radians before conversion.
                        for (int corner = 0; corner < 4; corner++)
                        {
                            level += weights[corner] * balloon.Balloons[sourceBand].Real[azimuthIndices[nodes[corner]], polarIndices[nodes[corner]]];
                            phase += weights[corner] * balloon.Balloons[sourceBand].Phase[azimuthIndices[nodes[corner]], polarIndices[nodes[corner]]];
                        }
                        // SPK stores levels in hundredths of a dB and phases in hundredths of a
                        // degree, as shorts transposed to column-major order. Values beyond
                        // ±327.67 overflow the short cast.
                        specFile.Boxes[fileBand].header.Grid[column, row] = (short)(level * 100);
                        // The phase goes from radians to degrees and then to hundredths, so π/2 is
                        // stored as 9000.
                        specFile.Phases[fileBand].header.Grid[column, row] = (short)(phase * (180d / Math.PI) * 100);
                    }
                }
            }
        }

        /// <summary>
        /// Exports this object to a new balloon data file.
        /// </summary>
        public static bool SaveToFile(BalloonData balloon, BalloonData.FileFormat format, string path, out string error, out string warnings)
        {
            // SaveFile fills this only on failure, and its Message becomes the error text.
            LoadDetails details = default(LoadDetails);
            string extension = GetFileExtension(format);
            // The extension is always replaced with the one for the chosen format, whatever the
            // caller passed.
            path = FileStore2.ChangeExtension(path, extension);
            warnings = "";
            error = "";
            // SPK skips FileImEx entirely. ToSpecFile resamples onto the SPK sphere and
            // SpecFile.TrySave reports any error, and warnings stay empty on this path.
            if (format == BalloonData.FileFormat.EaseSpk)
            {
                SpecFile specFile;
                ToSpecFile(balloon, out specFile);
                if (SpecFile.TrySave(path, specFile, out error))
                {
                    return true;
                }
                return false;
            }
            // Every other format, EaseGss included, goes through FileImEx. Text fields are set
            // first, then the per-band arrays, then one grid pair per band, and SaveFile writes
            // them together at the end.
            FileImEx fileIo = new FileImEx();
            fileIo.SetText(FileImEx.TextType.DeviceType, balloon.Name);
            fileIo.SetText(FileImEx.TextType.Version, balloon.Designer);
            string description = balloon.Notes;
            // CLF descriptions must sit on one line and hold at most 255 characters. Each change
            // adds a warning that starts with a line break, so a non-empty warnings string begins
            // with a newline.
            if (format == BalloonData.FileFormat.ClfText)
            {
                if (description.Contains(Environment.NewLine))
                {
                    description = description.Replace(Environment.NewLine, "  ");
                    warnings = warnings + Environment.NewLine;
                    warnings = warnings + "Line breaks in the description have been replaced by spaces.";
                }
                // Truncation runs after line breaks have been replaced, so the limit applies to
                // the final single-line text.
                if (description.Length > 255)
                {
                    description = description.Substring(0, 255);
                    warnings = warnings + Environment.NewLine;
                    warnings = warnings + "The description was shortened to 255 characters.";
                }
            }
            fileIo.SetText(FileImEx.TextType.Notes, description);
            // Other formats use the culture's short date. CLF uses year, three-letter month and
            // day, with the month in upper case.
            string date = balloon.ImportDate.ToShortDateString();
            if (format == BalloonData.FileFormat.ClfText)
            {
                date = balloon.ImportDate.ToString("yyyy-MMM-dd").ToUpper();
            }
            fileIo.SetText(FileImEx.TextType.DateOrId, date);
            // Only CLF and XHN receive cabinet dimensions, manufacturer, rated power and the other
            // extended fields. GDF, UNF and GSS get just the name, designer, notes and date.
            if (format == BalloonData.FileFormat.ClfText || format == BalloonData.FileFormat.EaseXhn)
            {
                fileIo.SetText(FileImEx.TextType.Manufacturer, balloon.Origin);
                fileIo.SetText(FileImEx.TextType.Height, balloon.Specs.Height);
                fileIo.SetText(FileImEx.TextType.Width, balloon.Specs.Width);
                fileIo.SetText(FileImEx.TextType.Depth, balloon.Specs.Depth);
                fileIo.SetText(FileImEx.TextType.Volume, balloon.Specs.Volume);
                fileIo.SetText(FileImEx.TextType.Cabinet, balloon.Specs.Cabinet);
                fileIo.SetText(FileImEx.TextType.Weight, balloon.Specs.Weight);
                fileIo.SetText(FileImEx.TextType.DataType, balloon.Manufacturer);
                fileIo.SetText(FileImEx.TextType.Phase, balloon.Copyright);
                // Written with the current culture's number format. LoadFile parses it back with
                // double.TryParse, which also uses the current culture.
                fileIo.SetText(FileImEx.TextType.Fs, balloon.RatedPower.ToString());
                fileIo.SetText(FileImEx.TextType.CrossOver, balloon.Distributor);
                string comments = balloon.Remarks;
                if (format == BalloonData.FileFormat.ClfText)
                {
                    // CLF comments turn line breaks into "<BR>", and LoadFile turns them back into
                    // line breaks.
                    comments = comments.Replace(Environment.NewLine, "<BR>");
                }
                fileIo.SetText(FileImEx.TextType.Comments, comments);
            }
            // Values are rounded to 0.1 in new arrays, so the balloon's own arrays stay unrounded.
            double[] roundedSensitivity = new double[balloon.Sensitivity.Length];
            int index;
            for (index = 0; index < balloon.Sensitivity.Length; index++)
            {
                roundedSensitivity[index] = Math.Round(balloon.Sensitivity[index], 1);
            }
            fileIo.SetSensitivity(roundedSensitivity);
            double[] roundedAxial;
            // Only CLF carries the axial spectrum.
            if (format == BalloonData.FileFormat.ClfText)
            {
                roundedAxial = new double[balloon.AxialSpectrum.Length];
                for (index = 0; index < balloon.AxialSpectrum.Length; index++)
                {
                    roundedAxial[index] = Math.Round(balloon.AxialSpectrum[index], 1);
                }
                fileIo.SetAxialSpectrum(roundedAxial);
            }
            double[] roundedMaxPower = new double[balloon.MaxPower.Length];
            for (index = 0; index < balloon.MaxPower.Length; index++)
            {
                roundedMaxPower[index] = Math.Round(balloon.MaxPower[index], 1);
            }
            fileIo.SetMaxPower(roundedMaxPower);
            double[] roundedImpedance = new double[balloon.Impedance.Length];
            for (index = 0; index < balloon.Impedance.Length; index++)
            {
                roundedImpedance[index] = Math.Round(balloon.Impedance[index], 1);
            }
            fileIo.SetImpedance(roundedImpedance);
            // Input voltages are copied without rounding.
            double[] inputVoltage = new double[balloon.MeasInputVoltage.Length];
            for (index = 0; index < balloon.MeasInputVoltage.Length; index++)
            {
                inputVoltage[index] = balloon.MeasInputVoltage[index];
            }
            fileIo.SetMeasInputVoltage(inputVoltage);
            // By default levels keep their sign and are written relative to the axis. CLF negates
            // every level, and UNF writes absolute levels, each band's sensitivity minus the
            // relative level.
            bool extraFlag = false;
            bool absoluteLevels = false;
            bool keepSign = true;
            bool hasPhase = false;
            switch (format)
            {
                case BalloonData.FileFormat.ClfText:
                    keepSign = false;
                    break;
                case BalloonData.FileFormat.UlyssesUnf:
                    absoluteLevels = true;
                    break;
            }
            // Each file grid keeps the stored grid's size. File row r takes stored row
            // MapHorizontalIndex(r) in every column.
            for (int band = 0; band < balloon.Balloons.Length; band++)
            {
                int rows = balloon.Balloons[band].Real.GetLength(0);
                int columns = balloon.Balloons[band].Real.GetLength(1);
                double[,] levels = new double[rows, columns];
                double[,] phases = new double[rows, columns];
                for (int row = 0; row < rows; row++)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        int source = MapHorizontalIndex(format, row, rows, balloon.AngleGrid.Symmetry);
                        levels[row, column] = balloon.Balloons[band].Real[source, column];
                        phases[row, column] = balloon.Balloons[band].Phase[source, column];
                        if (format == BalloonData.FileFormat.EaseXhn)
                        {
                            // XHN holds degrees, which LoadFile turns back into radians.
                            phases[row, column] = phases[row, column] * (180d / Math.PI);
                        }
                        if (!keepSign)
                        {
                            // Runs for CLF only. For example, a stored +6 is written as -6.
                            levels[row, column] = -levels[row, column];
                        }
                        if (absoluteLevels)
                        {
                            // Runs for UNF only. With sensitivity 95 and a relative level of 6 the
                            // file holds 89, and LoadFile reverses this against the first cell of
                            // each band.
                            levels[row, column] = balloon.Sensitivity[band] - levels[row, column];
                        }
                        // The flag becomes true if any phase in any band is non-zero. SaveFile
                        // receives the flag once for the whole file.
                        if (phases[row, column] != 0)
                        {
                            hasPhase = true;
                        }
                    }
                }
                fileIo.SetBalloonData(band, levels, phases);
            }
            // Direction.Down is how SaveFile reports failure here.
            if (fileIo.SaveFile(path, balloon.angleGrid, hasPhase, balloon.frequencies, absoluteLevels, keepSign, extraFlag, ref details) == Direction.Down)
            {
                error = details.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the entries outside a valid range with the value at its edge. With edge 3 and
        /// lower set, entries 0 to 2 take values[3]. With edge 10 and lower clear on 15 entries,
        /// entries 11 to 14 take values[10].
        /// </summary>
        private static void ExtendEdges(int edge, bool lower, double[] values)
        {
            int index;
            if (lower)
            {
                for (int lowerIndex = 0; lowerIndex < edge; lowerIndex++)
                {
                    values[lowerIndex] = values[edge];
                }
            }
            else
            {
                for (index = edge + 1; index < values.Length; index++)
                {
                    values[index] = values[edge];
                }
            }
        }

        public static bool ToSpeakerModel(BalloonData balloon, double ratedPower, double ratedImpedance, string fileName, out ArrayFile2 model)
        {
            Spectrum modelFrequencies;
            ArrayFile2.ResolutionMode resolution;
            model = null;
            // Only third-octave (3) and octave (1) balloons map onto a catalog spectrum. Any other
            // resolution returns false and leaves model null.
            if (((Scaling)balloon.Frequencies).Resolution == 3)
            {
                modelFrequencies = Catalog.Get(Catalog.CatalogKind.b);
                resolution = ArrayFile2.ResolutionMode.ThirdOctave;
            }
            else if (((Scaling)balloon.Frequencies).Resolution == 1)
            {
                modelFrequencies = Catalog.Get(Catalog.CatalogKind.c);
                resolution = ArrayFile2.ResolutionMode.OctaveOne;
            }
            else
            {
                return false;
            }
            // The model receives a clone, so later changes to its grid do not reach this balloon.
            SphericalMath.SymmetryGrid grid = balloon.AngleGrid.Clone();
            double lowestFrequency = balloon.Frequencies.BandFrequency(0);
            double highestFrequency = balloon.Frequencies.BandFrequency(balloon.Frequencies.Count - 1);
            // These indices place the balloon's first and last bands within the catalog spectrum.
            // ExtendEdges pads every catalog band outside them.
            int lowerEdge = modelFrequencies.IndexOfFrequency(lowestFrequency);
            int upperEdge = modelFrequencies.IndexOfFrequency(highestFrequency);
            // Both buffers are reused for every node and for the sensitivity and impedance curves.
            // Each pass overwrites the bands from lowerEdge to upperEdge and then pads the rest,
            // so each curve is fully rewritten when the balloon's bands are contiguous in the
            // catalog.
            double[] levels = new double[modelFrequencies.Count];
            double[] phases = new double[modelFrequencies.Count];
            model = new ArrayFile2(balloon.Name, balloon.Designer, resolution);
            model.Comment = balloon.Origin;
            model.Filter = new SpeakerArray2(grid, modelFrequencies);
            // The model's valid range runs from the lower edge of the first band to the upper edge
            // of the last band. The bandwidth line in Source rounds both edges to whole hertz.
            model.LowFrequency = balloon.Frequencies.LowerEdge(0);
            model.HighFrequency = balloon.Frequencies.UpperEdge(balloon.Frequencies.Count - 1);
            DateTime importTime = DateTime.UtcNow;
            model.Source = "Imported File: " + fileName + Environment.NewLine + "Import Date: " + importTime.ToLocalTime() + Environment.NewLine + "Valid bandwidth found: " + Math.Round(model.LowFrequency).ToString() + " Hz - " + Math.Round(model.HighFrequency).ToString() + " Hz";
            short[] polarIndices;
            short[] azimuthIndices;
            grid.GetNodeIndices(out polarIndices, out azimuthIndices);
            for (int node = 0; node < polarIndices.Length; node++)
            {
                for (int band = 0; band < balloon.Frequencies.Count; band++)
                {
                    int target = modelFrequencies.IndexOfFrequency(balloon.Frequencies.BandFrequency(band));
                    // Negation undoes FromExport, turning an attenuation of +6 back into a level
                    // of -6 relative to the axis.
                    levels[target] = -balloon.Balloons[band].Real[azimuthIndices[node], polarIndices[node]];
                    // Node phases are taken relative to cell [0, 0] of the same band. That cell's
                    // phase goes into the sensitivity curve below, so the two add back to the
                    // stored phase.
                    phases[target] = balloon.Balloons[band].Phase[azimuthIndices[node], polarIndices[node]] - balloon.Balloons[band].Phase[0, 0];
                }
                // Both edges are padded for levels and phases before the node is handed to
                // UpdateSpeaker.
                ExtendEdges(lowerEdge, true, levels);
                ExtendEdges(lowerEdge, true, phases);
                ExtendEdges(upperEdge, false, levels);
                ExtendEdges(upperEdge, false, phases);
                model.Filter.UpdateSpeaker(azimuthIndices[node], polarIndices[node], modelFrequencies, levels, phases, 0);
            }
            // Voltage² = power × impedance, so 100 W and 8 Ω give 800 and √800 ≈ 28.28 V. All
            // three level fields get the same voltage.
            double voltageSquared = ratedPower * ratedImpedance;
            model.Level.a = Math.Sqrt(voltageSquared);
            model.Level.MaxVoltage = Math.Sqrt(voltageSquared);
            model.Level.c = Math.Sqrt(voltageSquared);
            float referenceImpedance = 8f;
            for (int band = 0; band < balloon.Frequencies.Count; band++)
            {
                int target = modelFrequencies.IndexOfFrequency(balloon.Frequencies.BandFrequency(band));
                // Subtracts 10·log10(impedance / 8), which undoes the term added in FromExport. A
                // 4 Ω rating raises the stored sensitivity by about 3.01 dB.
                levels[target] = balloon.Sensitivity[band] - (10 * Math.Log10(ratedImpedance / referenceImpedance));
                // The sensitivity curve carries the phase of cell [0, 0], the same reference the
                // node phases were made relative to above.
                phases[target] = balloon.Balloons[band].Phase[0, 0];
            }
            ExtendEdges(lowerEdge, true, levels);
            ExtendEdges(lowerEdge, true, phases);
            ExtendEdges(upperEdge, false, levels);
            ExtendEdges(upperEdge, false, phases);
            Waveform sensitivityCurve = new Waveform(modelFrequencies.Clone());
            sensitivityCurve.Store(modelFrequencies.Clone(), levels, phases, 0);
            model.SetSpectrum(sensitivityCurve);
            for (int band = 0; band < balloon.Frequencies.Count; band++)
            {
                int target = modelFrequencies.IndexOfFrequency(balloon.Frequencies.BandFrequency(band));
                // The impedance magnitude goes into the model with zero phase in every band.
                levels[target] = balloon.Impedance[band];
                phases[target] = 0;
            }
            ExtendEdges(lowerEdge, true, levels);
            ExtendEdges(lowerEdge, true, phases);
            ExtendEdges(upperEdge, false, levels);
            ExtendEdges(upperEdge, false, phases);
            ImpedanceModel impedanceCurve = new ImpedanceModel(modelFrequencies.Clone());
            impedanceCurve.Assign(modelFrequencies.Clone(), levels, phases, 0);
            model.Band = impedanceCurve;
            // FromExport reads Spacing as the rated impedance, for the sensitivity correction and
            // for the impedance used when the curve is all zero.
            model.Spacing = ratedImpedance;
            ArrayFile2 noteTarget = model;
            // Appends the rated impedance and power behind the voltage and sensitivity figures,
            // with two decimals each.
            noteTarget.Source = noteTarget.Source + Environment.NewLine
                + "Note: Maximum Voltage, Rated Sensitivity and Rated Impedance are based on: " + Environment.NewLine
                + "Rated Impedance: " + ratedImpedance.ToString("0.00") + " Ohm" + Environment.NewLine
                + "Rated Max. Power: " + ratedPower.ToString("0.00") + " W" + Environment.NewLine;
            ArrayFile2 notesTarget = model;
            // The balloon's notes go after the import text, so the Source text grows with each
            // round trip through FromExport.
            notesTarget.Source = notesTarget.Source + Environment.NewLine + balloon.Notes;
            // These fields mirror the assignments in FromExport, so a model made here and read
            // back restores the same balloon text.
            model.Label = balloon.Manufacturer;
            model.Version = balloon.ImportSource;
            model.Timestamp = balloon.ImportDate;
            model.Reference = balloon.Copyright;
            model.Location = balloon.Distributor;
            model.Channel = balloon.Remarks;
            model.Tag = balloon.Version;
            return true;
        }

        public static bool LoadFile(string path, out BalloonData balloon, out string error)
        {
            LoadDetails details = default(LoadDetails);
            double[] maxPowerValues = null;
            double[] sensitivityValues = null;
            double[] impedanceValues = null;
            double[,] levelValues = null;
            double[,] phaseValues = null;
            balloon = null;
            error = "";
            // The extension is lowercased and checked against five formats before anything is
            // opened. GSS files are rejected here even though SaveToFile can write them.
            string extension = FileStore2.GetExtension(path, false).ToLower();
            if (extension != GetFileExtension(BalloonData.FileFormat.EaseSpk) && extension != GetFileExtension(BalloonData.FileFormat.EaseXhn) && extension != GetFileExtension(BalloonData.FileFormat.Cadp2Gdf) && extension != GetFileExtension(BalloonData.FileFormat.UlyssesUnf) && extension != GetFileExtension(BalloonData.FileFormat.ClfText))
            {
                error = "Unknown file format!";
                return false;
            }

            // These defaults match the fixed SPK layout of 72 × 37 cells and 21 tracks. The
            // FileImEx branch replaces them with arrays sized from the file.
            float[,,] levels = new float[72, 37, 21];
            float[,,] phases = new float[72, 37, 21];
            float[] maxPower = new float[21];
            float[] sensitivity = new float[21];
            float[] impedance = new float[21];
            string name = "";
            string designer = "";
            string origin = "";
            string notes = "";
            // This default matches the field default and is kept when the file's rated power text
            // does not parse.
            double ratedPower = 1;
            string manufacturer = "";
            string copyright = "";
            string distributor = "";
            string remarks = "";
            string version = "";
            string importSource = "";
            DateTime importDate = DateTime.Now;
            CabinetSpecs specs = new CabinetSpecs();
            Spectrum frequencies = null;
            // OpenFile fills this grid for FileImEx formats. The SPK branch sets its steps and
            // symmetry at the end.
            SphericalMath.SymmetryGrid grid = new SphericalMath.SymmetryGrid();

            BalloonData.FileFormat format = GetFormatFromExtension(extension);
            switch (format)
            {
                case BalloonData.FileFormat.EaseXhn:
                case BalloonData.FileFormat.Cadp2Gdf:
                case BalloonData.FileFormat.UlyssesUnf:
                case BalloonData.FileFormat.ClfText:
                    {
                        FileImEx fileIo = new FileImEx();
                        bool hasPhase = true;
                        bool absoluteLevels = false;
                        bool positiveLevels = true;
                        bool mirrored = false;
                        // OpenFile reports the grid, the frequencies and how the levels are
                        // stored: with phase, absolute, sign and mirrored rows. The code after it
                        // relies on all of these.
                        if (fileIo.OpenFile(path, ref grid, ref hasPhase, ref frequencies, ref absoluteLevels, ref positiveLevels, ref mirrored, ref details) == Direction.Down)
                        {
                            error = "Import error:" + details.Message;
                            return false;
                        }
                        // Any symmetry outside these five stops the load.
                        switch (grid.Symmetry)
                        {
                            case SphericalMath.SymmetryKind.None:
                            case SphericalMath.SymmetryKind.Vertical:
                            case SphericalMath.SymmetryKind.Horizontal:
                            case SphericalMath.SymmetryKind.Quarter:
                            case SphericalMath.SymmetryKind.Axial:
                                break;
                            default:
                                error = "Unknown balloon symmetry!";
                                return false;
                        }
                        // Rejects mismatched steps unless the angular step is 90. For example,
                        // radial 5 with angular 10 fails, while radial 10 with angular 90 passes.
                        if (grid.RadialStep != grid.AngularStep && grid.AngularStep != 90)
                        {
                            error = "Horizontal and vertical angular resolution do not match!";
                            return false;
                        }
                        // Only 5° and 10° radial steps are accepted.
                        if (grid.RadialStep != 5 && grid.RadialStep != 10)
                        {
                            error = "Unknown angular resolution!";
                            return false;
                        }
                        // Accepts only octave or third-octave data with at least one band and a
                        // start frequency between 5 and 22000.
                        if (((Scaling)frequencies).Resolution != 1 && ((Scaling)frequencies).Resolution != 3 || (frequencies.Count < 1 || ((Scaling)frequencies).StartFrequency < 5 || ((Scaling)frequencies).StartFrequency > 22000))
                        {
                            error = "Unknown spectral resolution!";
                            return false;
                        }
                        name = fileIo.GetText(FileImEx.TextType.DeviceType);
                        designer = fileIo.GetText(FileImEx.TextType.Version);
                        origin = fileIo.GetText(FileImEx.TextType.Manufacturer);
                        // Marks the file's notes as original and adds the file's date text on a
                        // new line.
                        notes = "Original Notes: " + fileIo.GetText(FileImEx.TextType.Notes);
                        if (format == BalloonData.FileFormat.ClfText)
                        {
                            notes = notes.Replace("<BR>", Environment.NewLine);
                        }
                        notes = notes + Environment.NewLine + "Original Date: " + fileIo.GetText(FileImEx.TextType.DateOrId);
                        // TryParse leaves 0 on failure, so the value is reset to 1.
                        if (!double.TryParse(fileIo.GetText(FileImEx.TextType.Fs), out ratedPower))
                        {
                            ratedPower = 1;
                        }
                        version = "";
                        manufacturer = fileIo.GetText(FileImEx.TextType.DataType);
                        copyright = fileIo.GetText(FileImEx.TextType.Phase);
                        distributor = fileIo.GetText(FileImEx.TextType.CrossOver);
                        remarks = fileIo.GetText(FileImEx.TextType.Comments);
                        if (format == BalloonData.FileFormat.ClfText)
                        {
                            remarks = remarks.Replace("<BR>", Environment.NewLine);
                        }
                        importSource = "Imported from " + GetFormatName(format);
                        DateTime originalDate;
                        // Parses with the current culture. On failure importDate keeps the time of
                        // loading.
                        if (DateTime.TryParse(fileIo.GetText(FileImEx.TextType.DateOrId), out originalDate))
                        {
                            importDate = originalDate;
                        }
                        specs.Height = fileIo.GetText(FileImEx.TextType.Height);
                        specs.Depth = fileIo.GetText(FileImEx.TextType.Depth);
                        specs.Width = fileIo.GetText(FileImEx.TextType.Width);
                        specs.Volume = fileIo.GetText(FileImEx.TextType.Volume);
                        specs.Cabinet = fileIo.GetText(FileImEx.TextType.Cabinet);
                        specs.Weight = fileIo.GetText(FileImEx.TextType.Weight);
                        // These arrays are indexed by band up to frequencies.Count below, so
                        // FileImEx must return at least that many values.
                        fileIo.GetMaxPower(ref maxPowerValues);
                        fileIo.GetSensitivity(ref sensitivityValues);
                        fileIo.GetImpedance(ref impedanceValues);
                        // Arrays are resized to the file's grid and band count, replacing the
                        // SPK-sized defaults.
                        int rows = grid.ThetaCount();
                        int columns = grid.PhiCount();
                        levels = new float[rows, columns, frequencies.Count];
                        phases = new float[rows, columns, frequencies.Count];
                        maxPower = new float[frequencies.Count];
                        sensitivity = new float[frequencies.Count];
                        impedance = new float[frequencies.Count];
                        for (int band = 0; band < frequencies.Count; band++)
                        {
                            maxPower[band] = (float)maxPowerValues[band];
                            sensitivity[band] = (float)sensitivityValues[band];
                            impedance[band] = (float)impedanceValues[band];
                            fileIo.GetBalloonData(band, ref levelValues, ref phaseValues);
                            if (absoluteLevels)
                            {
                                // With absolute levels, the first cell is used as the band's
                                // sensitivity, the levels are taken relative to it and their sign
                                // is flipped.
                                positiveLevels = false;
                                sensitivity[band] = (float)levelValues[0, 0];
                            }
                            // Mirrored files store rows in reverse and are swapped back before
                            // mapping. With no symmetry and 72 rows, row 0 stays, 1 swaps with 71,
                            // 35 with 37, and 36 stays. With 36 rows and another symmetry, 0 swaps
                            // with 35 and 17 with 18.
                            if (mirrored)
                            {
                                for (int column = 0; column < columns; column++)
                                {
                                    int start = 0;
                                    if (grid.Symmetry == SphericalMath.SymmetryKind.None)
                                    {
                                        start = 1;
                                    }
                                    for (int row = start; row < Math.Floor(rows / 2d); row++)
                                    {
                                        int opposite = rows - (1 - start) - row;
                                        double level = levelValues[row, column];
                                        levelValues[row, column] = levelValues[opposite, column];
                                        levelValues[opposite, column] = level;
                                        double phase = phaseValues[row, column];
                                        phaseValues[row, column] = phaseValues[opposite, column];
                                        phaseValues[opposite, column] = phase;
                                    }
                                }
                            }
                            for (int row = 0; row < rows; row++)
                            {
                                for (int column = 0; column < columns; column++)
                                {
                                    // File row r lands in stored row MapHorizontalIndex(r), the
                                    // same mapping SaveToFile applies.
                                    int target = MapHorizontalIndex(format, row, rows, grid.Symmetry);
                                    // With absolute levels, a cell of 89 against a sensitivity of
                                    // 95 gives (89 - 95) × -1 = 6. Otherwise positiveLevels alone
                                    // decides the sign.
                                    levels[target, column, band] = (float)(levelValues[row, column] - (absoluteLevels ? sensitivity[band] : 0)) * (positiveLevels ? 1 : -1);
                                    if (format == BalloonData.FileFormat.EaseXhn)
                                    {
                                        // XHN phases are in degrees and are converted to radians
                                        // here.
                                        phases[target, column, band] = (float)(phaseValues[row, column] * (Math.PI / 180d));
                                    }
                                    else
                                    {
                                        phases[target, column, band] = (float)phaseValues[row, column];
                                    }
                                    if (!hasPhase)
                                    {
                                        phases[row, column, band] = 0f;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case BalloonData.FileFormat.EaseSpk:
                    {
                        SpecFile spec;
                        // Any error from TryLoad is passed on after the explanatory prefix.
                        if (!SpecFile.TryLoad(path, out spec, out error))
                        {
                            error = "The file could not be imported, the format is probably incompatible. Error: " + error;
                            return false;
                        }
                        name = spec.Header.data.Title;
                        designer = spec.Header.data.Description;
                        origin = "";
                        notes = "Original Data:";
                        string powerAverage = "";
                        // Speed codes 0, 1 and 2 name the power average, and any other code shows
                        // as Unknown.
                        switch (spec.Header.data.Speed)
                        {
                            case 0:
                                powerAverage = "RMS";
                                break;
                            case 1:
                                powerAverage = "Program";
                                break;
                            case 2:
                                powerAverage = "Peak";
                                break;
                            default:
                                powerAverage = "Unknown";
                                break;
                        }
                        notes = notes + Environment.NewLine + "Power Average: " + powerAverage;
                        notes = notes + Environment.NewLine + "Import Notes: " + spec.Header.data.Note;
                        // Bit 128 of Flags decides whether the data is reported as checked.
                        notes = notes + Environment.NewLine + "Data Checked: " + ((spec.Header.data.Flags & 128) != 0 ? "Yes" : "No");
                        // ToSpecFile writes the same tag to every track, so track 10 is enough.
                        importSource = spec.Header.data.Tracks[10].Tag;
                        int firstBand = -1;
                        int lastBand = -1;
                        // Reads all 21 tracks. Grids are stored transposed as [column, row],
                        // levels in hundredths of a dB and phases in hundredths of a degree, so
                        // 9000 becomes π/2.
                        for (int band = 0; band < 21; band++)
                        {
                            sensitivity[band] = spec.Header.data.Tracks[band].Value;
                            maxPower[band] = spec.Header.data.Tracks[band].Bias;
                            impedance[band] = spec.Header.data.Tracks[band].Gain;
                            for (int row = 0; row < 72; row++)
                            {
                                for (int column = 0; column < 37; column++)
                                {
                                    levels[row, column, band] = (float)(spec.Boxes[band].header.Grid[column, row] * 0.01);
                                    phases[row, column, band] = (float)(spec.Phases[band].header.Grid[column, row] * 0.01 * (Math.PI / 180d));
                                }
                            }
                            // The first and last enabled tracks limit the band range kept below.
                            if (spec.Header.IsItemEnabled(band))
                            {
                                if (firstBand == -1)
                                {
                                    firstBand = band;
                                }
                                lastBand = band;
                            }
                        }

                        // Checks whether the 21 third-octave sensitivities are only octave values
                        // spread out. Bands 0 and 20 must equal their neighbours, and bands 2, 3,
                        // 5, 6 and so on must match the 1/3 and 2/3 blend of the octave bands 1,
                        // 4, 7… around them, to 0.1 dB. Any mismatch keeps third-octave
                        // resolution.
                        bool hasThirdOctaveDetail = false;
                        for (int band = 0; band < 21; band++)
                        {
                            if (band == 0)
                            {
                                if (Math.Round((double)(sensitivity[band] - sensitivity[band + 1]), 1) == 0)
                                {
                                    continue;
                                }
                                hasThirdOctaveDetail = true;
                                break;
                            }
                            if (band == 20)
                            {
                                if (Math.Round((double)(sensitivity[band] - sensitivity[band - 1]), 1) == 0)
                                {
                                    continue;
                                }
                                hasThirdOctaveDetail = true;
                                break;
                            }
                            if (band % 3 == 0)
                            {
                                // With band 1 at 90 and band 4 at 93, band 3 must be 90/3 + 93·2/3
                                // = 92.
                                if (Math.Round((double)(sensitivity[band] - (sensitivity[band - 2] * 1f / 3f + sensitivity[band + 1] * 2f / 3f)), 1) == 0)
                                {
                                    continue;
                                }
                                hasThirdOctaveDetail = true;
                                break;
                            }
                            // In the same example band 2 must be 90·2/3 + 93/3 = 91.
                            if (band % 3 == 2 && Math.Round((double)(sensitivity[band] - (sensitivity[band - 1] * 2f / 3f + sensitivity[band + 2] * 1f / 3f)), 1) != 0)
                            {
                                hasThirdOctaveDetail = true;
                                break;
                            }
                        }

                        frequencies = Catalog.SpkBands();
                        if (!hasThirdOctaveDetail)
                        {
                            // Keeps every third track, track 3k + 1 for octave k, so octave 0
                            // takes track 1 and octave 6 takes track 19.
                            frequencies = new Spectrum(125d, 1, 7);
                            float[,,] octaveLevels = new float[72, 37, 7];
                            float[,,] octavePhases = new float[72, 37, 7];
                            float[] octaveMaxPower = new float[7];
                            float[] octaveSensitivity = new float[7];
                            float[] octaveImpedance = new float[7];
                            for (int octave = 0; octave < 7; octave++)
                            {
                                int band = octave * 3 + 1;
                                octaveMaxPower[octave] = maxPower[band];
                                octaveSensitivity[octave] = sensitivity[band];
                                octaveImpedance[octave] = impedance[band];
                                for (int row = 0; row < 72; row++)
                                {
                                    for (int column = 0; column < 37; column++)
                                    {
                                        octaveLevels[row, column, octave] = levels[row, column, band];
                                        octavePhases[row, column, octave] = phases[row, column, band];
                                    }
                                }
                            }
                            maxPower = octaveMaxPower;
                            sensitivity = octaveSensitivity;
                            impedance = octaveImpedance;
                            levels = octaveLevels;
                            phases = octavePhases;
                        }

                        if (firstBand != -1)
                        {
                            if (!hasThirdOctaveDetail)
                            {
                                // Enabled track numbers become octave numbers by integer division
                                // by 3. Tracks 2 to 17 become octaves 0 to 5.
                                firstBand = (int)Math.Floor(firstBand / 3d);
                                lastBand = (int)Math.Floor(lastBand / 3d);
                            }
                            // The spectrum is rebuilt to start at the first enabled band and hold
                            // only the enabled range. With no enabled track, every band is kept.
                            frequencies = new Spectrum(frequencies.BandFrequency(firstBand), ((Scaling)frequencies).Resolution, lastBand - firstBand + 1);
                            float[,,] validLevels = new float[72, 37, frequencies.Count];
                            float[,,] validPhases = new float[72, 37, frequencies.Count];
                            float[] validMaxPower = new float[frequencies.Count];
                            float[] validSensitivity = new float[frequencies.Count];
                            float[] validImpedance = new float[frequencies.Count];
                            for (int band = 0; band < frequencies.Count; band++)
                            {
                                validMaxPower[band] = maxPower[band + firstBand];
                                validSensitivity[band] = sensitivity[band + firstBand];
                                validImpedance[band] = impedance[band + firstBand];
                                for (int row = 0; row < 72; row++)
                                {
                                    for (int column = 0; column < 37; column++)
                                    {
                                        validLevels[row, column, band] = levels[row, column, band + firstBand];
                                        validPhases[row, column, band] = phases[row, column, band + firstBand];
                                    }
                                }
                            }
                            maxPower = validMaxPower;
                            sensitivity = validSensitivity;
                            impedance = validImpedance;
                            levels = validLevels;
                            phases = validPhases;
                        }

                        // Checks whether the 5° grid holds real detail. Each odd row from 1 to 69
                        // and odd column from 1 to 35 is compared with the mean of its four
                        // diagonal neighbours, and only levels are compared. A difference at 0.1
                        // dB keeps the 5° grid.
                        bool hasFineDetail = false;
                        for (int band = 0; band < levels.GetLength(2); band++)
                        {
                            for (int row = 1; row < 71; row += 2)
                            {
                                for (int column = 1; column < 36; column += 2)
                                {
                                    float interpolated = (float)(0.25 * levels[row - 1, column - 1, band] + 0.25 * levels[row - 1, column + 1, band] + 0.25 * levels[row + 1, column + 1, band] + 0.25 * levels[row + 1, column - 1, band]);
                                    if (Math.Round((double)(interpolated - levels[row, column, band]), 1) != 0)
                                    {
                                        hasFineDetail = true;
                                        break;
                                    }
                                }
                                if (hasFineDetail)
                                {
                                    break;
                                }
                            }
                            if (hasFineDetail)
                            {
                                break;
                            }
                        }

                        if (!hasFineDetail)
                        {
                            // Keeps even rows and columns, turning 72 × 37 into 36 × 19. Coarse
                            // cell [5, 3] takes fine cell [10, 6], which is 50° and 30°.
                            float[,,] coarseLevels = new float[36, 19, levels.GetLength(2)];
                            float[,,] coarsePhases = new float[36, 19, phases.GetLength(2)];
                            for (int band = 0; band < levels.GetLength(2); band++)
                            {
                                for (int row = 0; row < 36; row++)
                                {
                                    for (int column = 0; column < 19; column++)
                                    {
                                        coarseLevels[row, column, band] = levels[2 * row, 2 * column, band];
                                        coarsePhases[row, column, band] = phases[2 * row, 2 * column, band];
                                    }
                                }
                            }
                            levels = coarseLevels;
                            phases = coarsePhases;
                        }
                        // The steps set here make the constructor's ThetaCount and PhiCount match
                        // the level arrays copied into it below.
                        grid.AngularStep = hasFineDetail ? 5 : 10;
                        grid.RadialStep = hasFineDetail ? 5 : 10;
                        grid.Symmetry = SphericalMath.SymmetryKind.None;
                        break;
                    }
                default:
                    error = "Unknown file format!";
                    return false;
            }

            // The constructor sizes every array from the final grid and frequencies. The loop
            // below then copies each band's values and grids.
            balloon = new BalloonData(grid, true, frequencies, false, true);
            balloon.Name = name;
            balloon.Designer = designer;
            balloon.Origin = origin;
            balloon.Notes = notes;
            balloon.Specs = specs;
            balloon.Manufacturer = manufacturer;
            balloon.ImportSource = importSource;
            balloon.ImportDate = importDate;
            balloon.RatedPower = ratedPower;
            balloon.Copyright = copyright;
            balloon.Distributor = distributor;
            balloon.Remarks = remarks;
            balloon.Version = version;
            for (int band = 0; band < frequencies.Count; band++)
            {
                balloon.Sensitivity[band] = sensitivity[band];
                balloon.MaxPower[band] = maxPower[band];
                balloon.Impedance[band] = impedance[band];
                // Every loaded band gets the same 2.83, whatever the file held.
                balloon.MeasInputVoltage[band] = 2.83;
                // Copies each cell at the size of the new grid, so levels and phases must be at
                // least that large in their first two dimensions.
                int rowCount = balloon.Balloons[band].Real.GetLength(0);
                int columnCount = balloon.Balloons[band].Real.GetLength(1);
                for (int row = 0; row < rowCount; row++)
                {
                    for (int column = 0; column < columnCount; column++)
                    {
                        balloon.Balloons[band].Real[row, column] = levels[row, column, band];
                        balloon.Balloons[band].Phase[row, column] = phases[row, column, band];
                    }
                }
            }
            return true;
        }

        #region Private variables

        // informative data
        private string name = "";
        /// <summary>
        /// The text fields start empty rather than null, so SaveToFile's Contains and Replace calls
        /// on the notes and remarks work on a freshly built object.
        /// </summary>
        private string designer = "";
        private string origin = "";
        private string notes = "";
        /// <summary>
        /// A fresh object starts with its own empty cabinet record, which SaveToFile reads for CLF
        /// and XHN.
        /// </summary>
        private CabinetSpecs specs = new CabinetSpecs();
        private string manufacturer = "";
        private string copyright = "";
        private string distributor = "";
        private string remarks = "";
        private string version = "";
        private string importSource = "";
        /// <summary>
        /// Objects not filled from a file or export report the time they were created.
        /// </summary>
        private DateTime importDate = DateTime.Now;
        /// <summary>
        /// This default matches the rated power LoadFile falls back to.
        /// </summary>
        private double ratedPower = 1;

        private bool isEnabled = true;

        #endregion
        #endregion
    }
}
