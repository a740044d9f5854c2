using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace BrivaTia
{
    /// <summary>
    /// Balloon file import and export: texts, per-band arrays (sensitivity, maximum power,
    /// impedance, axial spectrum, measurement input voltage) and one level and phase table per
    /// band on a symmetry grid. Files are written as UTF-8 text in the plug-in's own layout (the
    /// same for every balloon extension) and read back by OpenFile:
    /// a first line "FileImEx balloon 1", then "key=value" lines (texts with \n and \\ escaped),
    /// the grid, the band layout and the flags, the arrays as invariant-culture numbers separated
    /// by spaces, and per band "band=i" followed by its rows of levels and, when phase is present,
    /// its rows of phases.
    /// </summary>
    public class FileImEx
    {
        /// <summary>
        /// The member names are written as keys, so renaming a member changes the file layout, and
        /// older files lose that text on reading.
        /// </summary>
        public enum TextType
        {
            DeviceType,
            Version,
            Notes,
            DateOrId,
            Manufacturer,
            Height,
            Width,
            Depth,
            Volume,
            Cabinet,
            Weight,
            DataType,
            Phase,
            Fs,
            CrossOver,
            Comments
        }

        /// <summary>
        /// This is the first line of every file; OpenFile refuses a file whose first line differs.
        /// </summary>
        private const string Signature = "FileImEx balloon 1";

        private readonly Dictionary<TextType, string> texts = new Dictionary<TextType, string>();
        private double[] sensitivity = new double[0];
        private double[] maxPower = new double[0];
        private double[] impedance = new double[0];
        private double[] axialSpectrum = new double[0];
        private double[] measInputVoltage = new double[0];
        private readonly Dictionary<int, double[,]> levels = new Dictionary<int, double[,]>();
        private readonly Dictionary<int, double[,]> phases = new Dictionary<int, double[,]>();

        public void SetText(TextType type, string text)
        {
            // Null is stored as "", so GetText never returns null.
            this.texts[type] = text ?? "";
        }

        public string GetText(TextType type)
        {
            string text;
            return this.texts.TryGetValue(type, out text) ? text : "";
        }

        public void SetSensitivity(double[] values)
        {
            // The setters and getters copy the arrays, so callers can change theirs without
            // touching the stored values.
            this.sensitivity = (double[])values.Clone();
        }

        public void GetSensitivity(ref double[] values)
        {
            values = (double[])this.sensitivity.Clone();
        }

        public void SetMaxPower(double[] values)
        {
            this.maxPower = (double[])values.Clone();
        }

        public void GetMaxPower(ref double[] values)
        {
            values = (double[])this.maxPower.Clone();
        }

        public void SetImpedance(double[] values)
        {
            this.impedance = (double[])values.Clone();
        }

        public void GetImpedance(ref double[] values)
        {
            values = (double[])this.impedance.Clone();
        }

        public void SetAxialSpectrum(double[] values)
        {
            this.axialSpectrum = (double[])values.Clone();
        }

        public void SetMeasInputVoltage(double[] values)
        {
            this.measInputVoltage = (double[])values.Clone();
        }

        /// <summary>
        /// Level and phase table of a band, indexed [row, column].
        /// </summary>
        public void SetBalloonData(int band, double[,] levelValues, double[,] phaseValues)
        {
            // Both tables are stored together, so every band in levels also has an entry in
            // phases, which SaveFile relies on.
            this.levels[band] = (double[,])levelValues.Clone();
            this.phases[band] = (double[,])phaseValues.Clone();
        }

        /// <summary>
        /// The tables of a band; an unknown band gives empty tables.
        /// </summary>
        public void GetBalloonData(int band, ref double[,] levelValues, ref double[,] phaseValues)
        {
            double[,] table;
            levelValues = this.levels.TryGetValue(band, out table) ? (double[,])table.Clone() : new double[0, 0];
            phaseValues = this.phases.TryGetValue(band, out table) ? (double[,])table.Clone() : new double[0, 0];
        }

        public Direction SaveFile(string path, SphericalMath.SymmetryGrid grid, bool hasPhase, Spectrum frequencies, bool absoluteLevels, bool positiveLevels, bool mirrored, ref LoadDetails details)
        {
            try
            {
                StringBuilder text = new StringBuilder();
                text.Append(Signature).Append('\n');
                // Every text type is written, even empty ones, as "Name=value" on a single line.
                foreach (TextType type in Enum.GetValues(typeof(TextType)))
                {
                    text.Append(type.ToString()).Append('=').Append(Escape(this.GetText(type))).Append('\n');
                }
                text.Append("Symmetry=").Append(((int)grid.Symmetry).ToString(CultureInfo.InvariantCulture)).Append('\n');
                text.Append("HalfSphere=").Append(grid.HalfSphere ? "1" : "0").Append('\n');
                // "R" round-trips the double, so the value read back equals the one written.
                text.Append("RadialStep=").Append(Format(grid.RadialStep)).Append('\n');
                text.Append("AngularStep=").Append(Format(grid.AngularStep)).Append('\n');
                text.Append("StartFrequency=").Append(Format(frequencies.StartFrequency)).Append('\n');
                text.Append("Resolution=").Append(Format(frequencies.Resolution)).Append('\n');
                text.Append("Bands=").Append(frequencies.Count.ToString(CultureInfo.InvariantCulture)).Append('\n');
                text.Append("HasPhase=").Append(hasPhase ? "1" : "0").Append('\n');
                text.Append("AbsoluteLevels=").Append(absoluteLevels ? "1" : "0").Append('\n');
                text.Append("PositiveLevels=").Append(positiveLevels ? "1" : "0").Append('\n');
                text.Append("Mirrored=").Append(mirrored ? "1" : "0").Append('\n');
                text.Append("Sensitivity=").Append(FormatRow(this.sensitivity)).Append('\n');
                text.Append("MaxPower=").Append(FormatRow(this.maxPower)).Append('\n');
                text.Append("Impedance=").Append(FormatRow(this.impedance)).Append('\n');
                text.Append("AxialSpectrum=").Append(FormatRow(this.axialSpectrum)).Append('\n');
                text.Append("MeasInputVoltage=").Append(FormatRow(this.measInputVoltage)).Append('\n');
                // Only bands below frequencies.Count that have a level table are written. Any
                // other band is left out and reads back as empty tables.
                for (int band = 0; band < frequencies.Count; band++)
                {
                    double[,] levelTable;
                    if (!this.levels.TryGetValue(band, out levelTable))
                    {
                        continue;
                    }
                    int rows = levelTable.GetLength(0);
                    int columns = levelTable.GetLength(1);
                    // A header such as "band=3 2 4" means band 3 with 2 rows of 4 values. The
                    // level rows follow, then the phase rows when hasPhase is set.
                    text.Append("band=").Append(band.ToString(CultureInfo.InvariantCulture)).Append(' ')
                        .Append(rows.ToString(CultureInfo.InvariantCulture)).Append(' ')
                        .Append(columns.ToString(CultureInfo.InvariantCulture)).Append('\n');
                    AppendTable(text, levelTable);
                    if (hasPhase)
                    {
                        AppendTable(text, this.phases[band]);
                    }
                }
                // The file is written only after the whole text is built, so a failure while
                // building leaves an existing file untouched. No byte order mark is written.
                File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
            }
            catch (Exception exception)
            {
                // Every failure comes back as a LoadDetails failure with the exception's message;
                // nothing is thrown to the caller.
                details = LoadDetails.Failure(exception.Message);
                return details.Result;
            }
            details = LoadDetails.Success();
            return details.Result;
        }

        public Direction OpenFile(string path, ref SphericalMath.SymmetryGrid grid, ref bool hasPhase, ref Spectrum frequencies, ref bool absoluteLevels, ref bool positiveLevels, ref bool mirrored, ref LoadDetails details)
        {
            try
            {
                if (!File.Exists(path))
                {
                    details = LoadDetails.Failure("Could not find file!");
                    return details.Result;
                }
                // Splitting on '\n' leaves a '\r' on each line of a file with CRLF endings, hence
                // the TrimEnd calls. A final newline gives a last, empty element.
                string[] lines = File.ReadAllText(path, Encoding.UTF8).Split('\n');
                if (lines.Length == 0 || lines[0].TrimEnd('\r') != Signature)
                {
                    details = LoadDetails.Failure("Unknown balloon file layout.");
                    return details.Result;
                }
                Dictionary<string, string> values = new Dictionary<string, string>();
                int index = 1;
                for (; index < lines.Length; index++)
                {
                    string line = lines[index].TrimEnd('\r');
                    // The header ends at the first band line or the first empty line. index stays
                    // on that line, so the band loop below starts there.
                    if (line.StartsWith("band=", StringComparison.Ordinal) || line.Length == 0)
                    {
                        break;
                    }
                    int split = line.IndexOf('=');
                    // Lines without '=', or starting with '=', are ignored; a repeated key keeps
                    // its last value.
                    if (split > 0)
                    {
                        values[line.Substring(0, split)] = line.Substring(split + 1);
                    }
                }
                // Cleared first, so a text missing from the file reads back as "".
                this.texts.Clear();
                foreach (TextType type in Enum.GetValues(typeof(TextType)))
                {
                    string text;
                    if (values.TryGetValue(type.ToString(), out text))
                    {
                        this.texts[type] = Unescape(text);
                    }
                }
                // Every header key below is required. A missing key throws KeyNotFoundException,
                // and the load fails.
                SphericalMath.SymmetryKind symmetry = (SphericalMath.SymmetryKind)int.Parse(values["Symmetry"], CultureInfo.InvariantCulture);
                grid = new SphericalMath.SymmetryGrid(symmetry, values["HalfSphere"] == "1", Parse(values["RadialStep"]), Parse(values["AngularStep"]));
                frequencies = new Spectrum(Parse(values["StartFrequency"]), Parse(values["Resolution"]), int.Parse(values["Bands"], CultureInfo.InvariantCulture));
                hasPhase = values["HasPhase"] == "1";
                absoluteLevels = values["AbsoluteLevels"] == "1";
                positiveLevels = values["PositiveLevels"] == "1";
                mirrored = values["Mirrored"] == "1";
                this.sensitivity = ParseRow(values["Sensitivity"]);
                this.maxPower = ParseRow(values["MaxPower"]);
                this.impedance = ParseRow(values["Impedance"]);
                this.axialSpectrum = ParseRow(values["AxialSpectrum"]);
                this.measInputVoltage = ParseRow(values["MeasInputVoltage"]);
                // The tables are cleared only once the whole header has been read.
                this.levels.Clear();
                this.phases.Clear();
                for (; index < lines.Length; index++)
                {
                    string line = lines[index].TrimEnd('\r');
                    // Lines outside a table, such as the empty last element, are skipped.
                    if (!line.StartsWith("band=", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    string[] header = line.Substring(5).Split(' ');
                    int band = int.Parse(header[0], CultureInfo.InvariantCulture);
                    int rows = int.Parse(header[1], CultureInfo.InvariantCulture);
                    int columns = int.Parse(header[2], CultureInfo.InvariantCulture);
                    this.levels[band] = ReadTable(lines, ref index, rows, columns);
                    // Without phase, each band gets a zero table the size of its level table.
                    this.phases[band] = hasPhase ? ReadTable(lines, ref index, rows, columns) : new double[rows, columns];
                }
            }
            catch (Exception exception)
            {
                details = LoadDetails.Failure(exception.Message);
                return details.Result;
            }
            details = LoadDetails.Success();
            return details.Result;
        }

        private static void AppendTable(StringBuilder text, double[,] table)
        {
            int columns = table.GetLength(1);
            // One row buffer is reused for every row of the table.
            double[] row = new double[columns];
            for (int r = 0; r < table.GetLength(0); r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    row[c] = table[r, c];
                }
                text.Append(FormatRow(row)).Append('\n');
            }
        }

        // Reads rows lines after lines[index] into a table; index ends on the last line read.
        private static double[,] ReadTable(string[] lines, ref int index, int rows, int columns)
        {
            double[,] table = new double[rows, columns];
            for (int r = 0; r < rows; r++)
            {
                // Too few lines throw IndexOutOfRangeException, which OpenFile reports as a
                // failure.
                index++;
                double[] row = ParseRow(lines[index].TrimEnd('\r'));
                if (row.Length != columns)
                {
                    throw new FormatException("A balloon row has the wrong number of values.");
                }
                for (int c = 0; c < columns; c++)
                {
                    table[r, c] = row[c];
                }
            }
            return table;
        }

        private static string Format(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static double Parse(string text)
        {
            // The Float style accepts exponents such as "1E-05", which "R" writes for small
            // values.
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string FormatRow(double[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                parts[i] = Format(values[i]);
            }
            return string.Join(" ", parts);
        }

        private static double[] ParseRow(string text)
        {
            // An empty or blank row becomes an empty array, matching FormatRow of an empty array.
            if (text.Trim().Length == 0)
            {
                return new double[0];
            }
            // Values are separated by single spaces. Two spaces in a row give an empty part, which
            // Parse rejects.
            string[] parts = text.Trim().Split(' ');
            double[] values = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                values[i] = Parse(parts[i]);
            }
            return values;
        }

        private static string Escape(string text)
        {
            // Backslashes are escaped first; otherwise the backslashes added for \r and \n would
            // be doubled. A line break becomes the two characters backslash and n.
            return text.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string text)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // A backslash before any other character yields that character, so two backslashes
                // give one, and a backslash at the very end is kept.
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    result.Append(text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i]);
                }
                else
                {
                    result.Append(text[i]);
                }
            }
            return result.ToString();
        }
    }
}
