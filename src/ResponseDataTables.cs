/*
 * Converts response models to DataTables for display or editing, and converts edited tables back
 * into models. Each table has a caption column filled from the spectrum and one or two value
 * columns whose ExtendedProperties carry Max, Min and Digits. Level-phase tables hold phase in
 * degrees while the models hold radians. The To... methods read rows by the column names the
 * Create... methods set, so both sides must keep the same names.
 */
namespace BrivaTia
{
    public class ResponseDataTables
    {
        
        public static System.Data.DataTable CreateLevelPhaseTable(ChannelModel model)
        {
            System.Data.DataColumn captionColumn = new System.Data.DataColumn("RowCaption", typeof(string));
            captionColumn.Caption = "";
            System.Data.DataColumn levelColumn = new System.Data.DataColumn("Level", typeof(double));
            levelColumn.Caption = "Level [dB]";
            // Max, Min and Digits are stored as column metadata; nothing here enforces them on the
            // values.
            levelColumn.ExtendedProperties.Add("Max", 200d);
            levelColumn.ExtendedProperties.Add("Min", -200d);
            levelColumn.ExtendedProperties.Add("Digits", 1);
            System.Data.DataColumn phaseColumn = new System.Data.DataColumn("Phase", typeof(double));
            phaseColumn.Caption = "Phase [°]";
            phaseColumn.ExtendedProperties.Add("Max", 180d);
            phaseColumn.ExtendedProperties.Add("Min", -180d);
            phaseColumn.ExtendedProperties.Add("Digits", 1);
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add(captionColumn);
            table.Columns.Add(levelColumn);
            table.Columns.Add(phaseColumn);
            Spectrum spectrum;
            double[] levels;
            double[] phases;
            double delay;
            // The row count follows levels.Length; the spectrum is used only for captions, by
            // index.
            model.Unpack(out spectrum, out levels, out phases, out delay);
            int index = 0;
            for (; (index < levels.Length); ++index)
            {
                System.Data.DataRow row = table.NewRow();
                row["RowCaption"] = spectrum.GetCaption(index, true);
                row["Level"] = levels[index];
                // Radians to degrees: a phase of π/2 is shown as 90.
                row["Phase"] = (phases[index] * 57.29577951308232);
                table.Rows.Add(row);
            }
            return table;
        }
        
        public static System.Data.DataTable CreateLevelTable(ResponseModel model)
        {
            System.Data.DataColumn captionColumn = new System.Data.DataColumn("RowCaption", typeof(string));
            captionColumn.Caption = "";
            System.Data.DataColumn levelColumn = new System.Data.DataColumn("Level", typeof(double));
            levelColumn.Caption = "Level [dB]";
            levelColumn.ExtendedProperties.Add("Max", 200d);
            levelColumn.ExtendedProperties.Add("Min", -200d);
            levelColumn.ExtendedProperties.Add("Digits", 1);
            System.Data.DataColumn phaseColumn = new System.Data.DataColumn("Phase", typeof(double));
            phaseColumn.Caption = "Phase [°]";
            phaseColumn.ExtendedProperties.Add("Max", 180d);
            phaseColumn.ExtendedProperties.Add("Min", -180d);
            phaseColumn.ExtendedProperties.Add("Digits", 1);
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add(captionColumn);
            table.Columns.Add(levelColumn);
            table.Columns.Add(phaseColumn);
            Spectrum spectrum;
            double[] levels;
            model.Export(out spectrum, out levels);
            int index = 0;
            for (; (index < levels.Length); ++index)
            {
                System.Data.DataRow row = table.NewRow();
                row["RowCaption"] = spectrum.GetCaption(index, true);
                row["Level"] = levels[index];
                // The level model has no phase, so the column holds 0 and both table kinds share
                // one layout.
                row["Phase"] = 0;
                table.Rows.Add(row);
            }
            return table;
        }
        
        /// <summary>
        /// Array lengths come from the row count, not from the spectrum, and the delay is set to 0
        /// whatever the source model held. Each cell is cast to double, so a DBNull cell throws
        /// InvalidCastException.
        /// </summary>
        public static Waveform ToLevelPhaseModel(System.Data.DataTable table, Spectrum spectrum)
        {
            Waveform result = new Waveform(spectrum);
            double[] levels = new double[table.Rows.Count];
            double[] phases = new double[table.Rows.Count];
            double delay = 0;
            int index = 0;
            for (; (index < levels.Length); ++index)
            {
                levels[index] = ((double)(table.Rows[index]["Level"]));
                // Degrees back to radians, the inverse of the factor in CreateLevelPhaseTable: 90
                // becomes about 1.5708.
                phases[index] = (((double)(table.Rows[index]["Phase"])) * 0.017453292519943295);
            }
            result.Store(spectrum, levels, phases, delay);
            return result;
        }
        
        public static MainSection ToLevelModel(System.Data.DataTable table, Spectrum spectrum)
        {
            // Only the Level column is read; any Phase column in the table is ignored.
            MainSection result = new MainSection(spectrum);
            double[] levels = new double[table.Rows.Count];
            int index = 0;
            for (; (index < levels.Length); ++index)
            {
                levels[index] = ((double)(table.Rows[index]["Level"]));
            }
            result.Import(spectrum, levels);
            return result;
        }
        
        public static System.Data.DataTable CreateImpedanceTable(ImpedanceModel model)
        {
            System.Data.DataColumn captionColumn = new System.Data.DataColumn("RowCaption", typeof(string));
            captionColumn.Caption = "";
            // ToImpedanceModel reads this column by the name "1". Only the values go into the
            // table; the phases and delay from UnpackAlt are left out.
            System.Data.DataColumn impedanceColumn = new System.Data.DataColumn("1", typeof(double));
            impedanceColumn.Caption = "Impedance [Ohm]";
            impedanceColumn.ExtendedProperties.Add("Max", 1000d);
            impedanceColumn.ExtendedProperties.Add("Min", 0d);
            impedanceColumn.ExtendedProperties.Add("Digits", 2);
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add(captionColumn);
            table.Columns.Add(impedanceColumn);
            Spectrum spectrum;
            double[] values;
            double[] phases;
            double delay;
            model.UnpackAlt(out spectrum, out values, out phases, out delay);
            int index = 0;
            for (; (index < values.Length); ++index)
            {
                System.Data.DataRow row = table.NewRow();
                row["RowCaption"] = spectrum.GetCaption(index, true);
                row["1"] = values[index];
                table.Rows.Add(row);
            }
            return table;
        }
        
        /// <summary>
        /// Rebuilds the model from the "1" column with every phase 0 and a delay of 0, so phases in
        /// a source model are not restored by a round trip through the table.
        /// </summary>
        public static ImpedanceModel ToImpedanceModel(System.Data.DataTable table, Spectrum spectrum)
        {
            ImpedanceModel result = new ImpedanceModel(spectrum);
            double[] values = new double[table.Rows.Count];
            double[] phases = new double[table.Rows.Count];
            double delay = 0;
            int index = 0;
            for (; (index < values.Length); ++index)
            {
                values[index] = ((double)(table.Rows[index]["1"]));
                phases[index] = 0;
            }
            result.Assign(spectrum, values, phases, delay);
            return result;
        }
    }
}
