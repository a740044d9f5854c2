namespace BrivaTia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using S4.SoundSources.DllInterfaceTypes;

    /// <summary>
    /// Top control of the embedded panel: system parameters (model and label), position and
    /// orientation with the height-limit button, the rigging panel and the errors and warnings.
    /// Values set from code are only shown; edits made by the user are reported through
    /// PropertyChanged ("Label", "Position", "OrientationHor", "OrientationVer").
    /// </summary>
    public class SoundSourceViewport : UserControl
    {
        #region Fields

        /// <summary>
        /// Height in pixels of one caption-and-field row; the group rows and the minimum scroll
        /// height are both summed from it.
        /// </summary>
        private const int FieldRowHeight = 26;

        /// <summary>
        /// Extra height per group box for its caption and frame, added once to each group row.
        /// </summary>
        private const int GroupFrameHeight = 30;

        /// <summary>
        /// Used only in the minimum scroll height: the rigging row keeps at least this many pixels
        /// before the control starts to scroll.
        /// </summary>
        private const int RiggingRowHeight = 529;

        private const int MessageRowHeight = 140;

        private string label = string.Empty;

        /// <summary>
        /// Position in the controller's axes and in metres; shown multiplied by unitFactor.
        /// </summary>
        private PositionVector position = new PositionVector();

        /// <summary>
        /// Orientation in radians; shown in degrees.
        /// </summary>
        private AngleVector orientation = new AngleVector();

        private IFormatProvider formatProvider = System.Globalization.CultureInfo.CurrentCulture;

        /// <summary>
        /// Metres times this factor gives the shown value; a typed value is divided by it to get
        /// back to metres.
        /// </summary>
        private double unitFactor = 1.0;

        private string unitName = "m";

        /// <summary>
        /// 0 light, 1 dark; only SetDisplayMode writes it, and it accepts no other value.
        /// </summary>
        private int displayMode;

        private BufferedTablePanel tableLayout;

        private GroupBox groupBoxSystem;

        private TableLayoutPanel tableSystem;

        private Label labelModel;

        private TextBox textBoxModel;

        private Label labelLabel;

        private TextBox textBoxLabel;

        private GroupBox groupBoxPosition;

        private TableLayoutPanel tablePosition;

        private Label[] labelsPosition;

        private TextBox[] textBoxesPosition;

        private Label labelHorizontal;

        private TextBox textBoxHorizontal;

        private Label labelVertical;

        private TextBox textBoxVertical;

        private Button buttonHeightLimit;

        private Panel panelRigging;

        private GroupBox groupBoxMessages;

        private ListView listViewMessages;

        private ImageList imageListMessages;

        private event PropertyChangedEventHandler propertyChanged;

        private event ViewChangedHandler viewChanged;

        #endregion Fields

        #region Constructors and Destructors

        public SoundSourceViewport()
            : base()
        {
            // The controls must exist before texts and values are written into them.
            this.InitializeComponent();
            this.ApplyLocalizedTexts();
            // Shows the initial label, position and orientation. Colours stay at the WinForms
            // defaults until SetDisplayMode recolours the tree.
            this.RefreshValues();
        }

        #endregion Constructors and Destructors

        #region Events

        internal delegate void ViewChangedHandler();

        /// <summary>
        /// Raised for edits made by the user, never for values set from code.
        /// </summary>
        internal event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.propertyChanged += value;
            }
            remove
            {
                this.propertyChanged -= value;
            }
        }

        /// <summary>
        /// Raised when the user asks for the height-limit editor.
        /// </summary>
        internal event ViewChangedHandler ViewChanged
        {
            add
            {
                this.viewChanged += value;
            }
            remove
            {
                this.viewChanged -= value;
            }
        }

        #endregion Events

        #region Properties

        /// <summary>
        /// The source label.
        /// </summary>
        internal string SourceLabel
        {
            get
            {
                return this.label;
            }
            set
            {
                // Null becomes empty. Only Leave and Enter commit the text box, so setting it here
                // sends no PropertyChanged, and a later leave finds the text equal to label and
                // sends nothing.
                this.label = value ?? string.Empty;
                this.textBoxLabel.Text = this.label;
            }
        }

        /// <summary>
        /// The position in metres; a copy is stored and handed out, so callers cannot change the
        /// shown value behind the view's back.
        /// </summary>
        internal PositionVector SourcePosition
        {
            get
            {
                return this.position.Clone();
            }
            set
            {
                // Copied in both directions; CommitPosition writes into this private copy only.
                this.position = value.Clone();
                this.RefreshPosition();
            }
        }

        /// <summary>
        /// The orientation in radians: [0] horizontal, [1] vertical, [2] rotation (not editable).
        /// </summary>
        internal AngleVector SourceOrientation
        {
            get
            {
                return this.orientation.Clone();
            }
            set
            {
                this.orientation = value.Clone();
                this.RefreshOrientation();
            }
        }

        /// <summary>
        /// Whether the height limit can be edited for the current frame.
        /// </summary>
        internal bool ae_
        {
            set
            {
                this.buttonHeightLimit.Enabled = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets the number format and shows all values again with it.
        /// </summary>
        internal void SetFormatProvider(IFormatProvider provider)
        {
            // Changes only how values are formatted; the stored values stay as they are.
            this.formatProvider = provider;
            this.RefreshValues();
        }

        /// <summary>
        /// Sets the unit of length: factor from metres to the unit, and its name.
        /// </summary>
        internal void SetUnits(double factor, string unit)
        {
            this.unitFactor = factor;
            this.unitName = unit;
            // Orientation is not in length units, so only the position is shown again.
            this.ApplyUnitLabels();
            this.RefreshPosition();
        }

        /// <summary>
        /// Shows the model of the controller's data file and all of its messages again.
        /// </summary>
        internal void ShowModelAndMessages(PinPointController controller)
        {
            var item = controller.SessionLoader.Gll;
            // Falls back to the name when the model is null or empty.
            this.textBoxModel.Text = string.IsNullOrEmpty(item.Model) ? item.Name : item.Model;

            // Suspends repainting while the list is rebuilt, so a long list draws once.
            this.listViewMessages.BeginUpdate();
            this.listViewMessages.Items.Clear();
            foreach (S4.SoundSources.DllInterfaceTypes.Message message in controller.AllMessages)
            {
                // The category is prefixed only when present: category A and text B show as "A:
                // B".
                var text = string.IsNullOrEmpty(message.Category) ? message.Text : message.Category + ": " + message.Text;
                var entry = new ListViewItem(text);
                switch (message.Type)
                {
                    case MessageType.Error:
                        // Indices follow the order the icons are added to imageListMessages:
                        // error, warning, information. Any other type shows the information icon.
                        entry.ImageIndex = 0;
                        break;
                    case MessageType.Warning:
                        entry.ImageIndex = 1;
                        break;
                    default:
                        entry.ImageIndex = 2;
                        break;
                }

                this.listViewMessages.Items.Add(entry);
            }

            this.listViewMessages.EndUpdate();
            // Adding items does not resize the single column, so it is stretched to the list width
            // again.
            this.ResizeMessageColumn();
        }

        /// <summary>
        /// Places the rigging panel below position and orientation.
        /// </summary>
        internal void SetRigging(RiggingControl rigging)
        {
            // Only one rigging control is kept; the previous one is removed here but not disposed.
            this.panelRigging.Controls.Clear();
            rigging.Dock = DockStyle.Fill;
            this.panelRigging.Controls.Add(rigging);
            // SetDisplayMode only recolours controls present at that time, so the newly added
            // control is coloured for the current mode here.
            this.ApplyDisplayMode(this.panelRigging);
        }

        /// <summary>
        /// Display mode from the host: the index into the themes the plug-in offers, 0 light and
        /// 1 dark. Other values leave the display as it is.
        /// </summary>
        internal void SetDisplayMode(int mode)
        {
            // Keeps displayMode at 0 or 1, the only values ApplyDisplayMode distinguishes.
            if (mode != 0 && mode != 1)
            {
                return;
            }

            this.displayMode = mode;
            this.ApplyDisplayMode(this);
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so a handler removed between the null test and the call cannot
            // leave a null to invoke.
            var handler = this.propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void RaiseViewChanged()
        {
            var handler = this.viewChanged;
            if (handler != null)
            {
                handler();
            }
        }

        private void ApplyLocalizedTexts()
        {
            this.groupBoxSystem.Text = LocalizedText.SystemParametersLabel;
            this.labelModel.Text = LocalizedText.ModelLabel;
            this.labelLabel.Text = LocalizedText.LabelCaption;
            this.groupBoxPosition.Text = LocalizedText.PositionOrientationLabel;
            this.labelHorizontal.Text = LocalizedText.HorizontalAngleLabel;
            this.labelVertical.Text = LocalizedText.VerticalAngleLabel;
            this.buttonHeightLimit.Text = LocalizedText.HeightLimitLabel;
            this.groupBoxMessages.Text = LocalizedText.ErrorsAndWarningsLabel;
            this.ApplyUnitLabels();
        }

        private void ApplyUnitLabels()
        {
            // Same axis order as textBoxesPosition and the indices of the position vector.
            var axes = new[] { "X", "Y", "Z" };
            for (int index = 0; index < axes.Length; index++)
            {
                this.labelsPosition[index].Text = axes[index] + " [" + this.unitName + "]:";
            }
        }

        private void RefreshValues()
        {
            this.textBoxLabel.Text = this.label;
            this.RefreshPosition();
            this.RefreshOrientation();
        }

        private void RefreshPosition()
        {
            for (int index = 0; index < 3; index++)
            {
                // For example, 1.5 m with a factor of 1000 shows as 1500.00.
                this.textBoxesPosition[index].Text = this.FormatNumber(this.position[index] * this.unitFactor);
            }
        }

        private void RefreshOrientation()
        {
            // Radians to degrees: 0.5 rad shows as 28.65.
            this.textBoxHorizontal.Text = this.FormatNumber(this.orientation[0] / Math.PI * 180);
            this.textBoxVertical.Text = this.FormatNumber(this.orientation[1] / Math.PI * 180);
        }

        private string FormatNumber(double value)
        {
            // Two decimals with the current format provider; Differs compares the typed text with
            // exactly this string.
            return value.ToString("0.00", this.formatProvider);
        }

        /// <summary>
        /// A value counts as changed only if it differs from the shown one by more than the
        /// display rounding, so leaving an untouched field sends nothing.
        /// </summary>
        private static bool Differs(string text, string shown, double value, double current)
        {
            // The text check keeps an untouched field from writing its rounded value back: 1.2345
            // shows as "1.23", which parses to 1.23. The value check drops an equal number
            // retyped, such as "1.5" for "1.50". Values are compared in metres or radians.
            return text != shown && Math.Abs(value - current) > 1E-09;
        }

        private void CommitLabel()
        {
            if (this.textBoxLabel.Text != this.label)
            {
                this.label = this.textBoxLabel.Text;
                this.OnPropertyChanged("Label");
            }
        }

        private void CommitPosition(int axis)
        {
            // The shown text and the fallback are both in display units, before parsing.
            var shown = this.FormatNumber(this.position[axis] * this.unitFactor);
            var text = this.textBoxesPosition[axis].Text;
            // The current display value is passed as the fallback; dividing by unitFactor returns
            // the result to metres.
            var value = NumberParser.ParseOrDefault(text, this.position[axis] * this.unitFactor) / this.unitFactor;
            if (Differs(text, shown, value, this.position[axis]))
            {
                this.position[axis] = value;
                // Re-formats the field to two decimals before listeners run.
                this.RefreshPosition();
                this.OnPropertyChanged("Position");
            }
            else
            {
                // Nothing changed: the field is reset to the formatted value, replacing whatever
                // was typed.
                this.RefreshPosition();
            }
        }

        private void CommitOrientation(int axis, TextBox textBox, string propertyName)
        {
            var shown = this.FormatNumber(this.orientation[axis] / Math.PI * 180);
            var text = textBox.Text;
            // Degrees back to radians: 90 typed gives π/2.
            var value = NumberParser.ParseOrDefault(text, this.orientation[axis] / Math.PI * 180) / 180 * Math.PI;
            if (Differs(text, shown, value, this.orientation[axis]))
            {
                // Only index 0 or 1 is ever written here; index 2, the rotation, is never edited.
                this.orientation[axis] = value;
                this.RefreshOrientation();
                this.OnPropertyChanged(propertyName);
            }
            else
            {
                this.RefreshOrientation();
            }
        }

        private void OnLabelLeave(object sender, EventArgs e)
        {
            this.CommitLabel();
        }

        private void OnPositionLeave(object sender, EventArgs e)
        {
            // The sender's index in textBoxesPosition is the axis.
            this.CommitPosition(Array.IndexOf(this.textBoxesPosition, sender));
        }

        private void OnHorizontalLeave(object sender, EventArgs e)
        {
            this.CommitOrientation(0, this.textBoxHorizontal, "OrientationHor");
        }

        private void OnVerticalLeave(object sender, EventArgs e)
        {
            this.CommitOrientation(1, this.textBoxVertical, "OrientationVer");
        }

        /// <summary>
        /// Enter commits a field the same way as leaving it.
        /// </summary>
        private void OnEditKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
            {
                return;
            }

            // Keeps the Enter key press from reaching the single-line text box.
            e.SuppressKeyPress = true;
            if (sender == this.textBoxLabel)
            {
                this.CommitLabel();
            }
            else if (sender == this.textBoxHorizontal)
            {
                this.CommitOrientation(0, this.textBoxHorizontal, "OrientationHor");
            }
            else if (sender == this.textBoxVertical)
            {
                this.CommitOrientation(1, this.textBoxVertical, "OrientationVer");
            }
            else
            {
                // Every other sender wired to this handler is one of the three position boxes.
                this.CommitPosition(Array.IndexOf(this.textBoxesPosition, sender));
            }
        }

        private void OnHeightLimitClick(object sender, EventArgs e)
        {
            this.RaiseViewChanged();
        }

        private void OnMessagesResize(object sender, EventArgs e)
        {
            this.ResizeMessageColumn();
        }

        private void ResizeMessageColumn()
        {
            if (this.listViewMessages.Columns.Count > 0)
            {
                // The header is hidden and there is one column. It takes the client width minus 4
                // pixels, at least 50: a width of 300 gives 296, and 40 gives 50.
                this.listViewMessages.Columns[0].Width = Math.Max(this.listViewMessages.ClientSize.Width - 4, 50);
            }
        }

        /// <summary>
        /// Colours the control and all its children for the current display mode.
        /// </summary>
        private void ApplyDisplayMode(Control control)
        {
            bool dark = this.displayMode == 1;
            // Input controls take the window colours; everything else takes the control colours.
            bool input = control is TextBox || control is ComboBox || control is ListView;
            if (dark)
            {
                control.BackColor = input ? Color.FromArgb(30, 30, 30) : Color.FromArgb(45, 45, 48);
                control.ForeColor = Color.FromArgb(241, 241, 241);
            }
            else
            {
                control.BackColor = input ? SystemColors.Window : SystemColors.Control;
                control.ForeColor = input ? SystemColors.WindowText : SystemColors.ControlText;
            }

            // Recurses through all descendants, so nested group boxes, tables and the rigging
            // control follow.
            foreach (Control child in control.Controls)
            {
                this.ApplyDisplayMode(child);
            }
        }

        private static Bitmap IconBitmap(Icon icon)
        {
            // 16 by 16 to match the ImageSize of imageListMessages; the icon is scaled into it.
            var bitmap = new Bitmap(16, 16);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.DrawIcon(icon, new System.Drawing.Rectangle(0, 0, 16, 16));
            }

            return bitmap;
        }

        private static Label CreateLabel()
        {
            var result = new Label();
            result.Anchor = AnchorStyles.Left;
            result.AutoSize = true;
            return result;
        }

        private TextBox CreateEdit(EventHandler leave)
        {
            var result = new TextBox();
            result.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            result.Leave += leave;
            result.KeyDown += this.OnEditKeyDown;
            return result;
        }

        /// <summary>
        /// A two-column table of caption and field with rows of one fixed height.
        /// </summary>
        private static TableLayoutPanel CreateFieldTable(int rows)
        {
            var result = new TableLayoutPanel();
            result.Dock = DockStyle.Fill;
            result.ColumnCount = 2;
            // An 80-pixel caption column; the field column takes the rest of the width.
            result.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            result.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            result.RowCount = rows;
            for (int index = 0; index < rows; index++)
            {
                result.RowStyles.Add(new RowStyle(SizeType.Absolute, FieldRowHeight));
            }

            return result;
        }

        private static GroupBox CreateGroup(Control content)
        {
            var result = new GroupBox();
            result.Dock = DockStyle.Fill;
            result.Controls.Add(content);
            return result;
        }

        /// <summary>
        /// Row heights are 2×26+30 = 82 for the system group, 6×26+30 = 186 for position, and 140
        /// for messages; rigging takes the rest. The minimum scroll height 208+60+529+140+12 = 949
        /// leaves the rigging row at least 529 pixels, and the initial height is that minimum.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            // System parameters: model (read only) and label
            this.labelModel = CreateLabel();
            this.textBoxModel = new TextBox();
            this.textBoxModel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxModel.ReadOnly = true;
            this.textBoxModel.TabStop = false;
            this.labelLabel = CreateLabel();
            this.textBoxLabel = this.CreateEdit(this.OnLabelLeave);
            this.textBoxLabel.Name = "textBoxLabel";
            this.tableSystem = CreateFieldTable(2);
            this.tableSystem.Controls.Add(this.labelModel, 0, 0);
            this.tableSystem.Controls.Add(this.textBoxModel, 1, 0);
            this.tableSystem.Controls.Add(this.labelLabel, 0, 1);
            this.tableSystem.Controls.Add(this.textBoxLabel, 1, 1);
            this.groupBoxSystem = CreateGroup(this.tableSystem);

            // Position and orientation with the height-limit button
            this.tablePosition = CreateFieldTable(6);
            this.labelsPosition = new Label[3];
            this.textBoxesPosition = new TextBox[3];
            var axes = new[] { "X", "Y", "Z" };
            for (int index = 0; index < 3; index++)
            {
                this.labelsPosition[index] = CreateLabel();
                this.textBoxesPosition[index] = this.CreateEdit(this.OnPositionLeave);
                this.textBoxesPosition[index].Name = "textBoxPosition" + axes[index];
                this.tablePosition.Controls.Add(this.labelsPosition[index], 0, index);
                this.tablePosition.Controls.Add(this.textBoxesPosition[index], 1, index);
            }

            this.labelHorizontal = CreateLabel();
            this.textBoxHorizontal = this.CreateEdit(this.OnHorizontalLeave);
            this.textBoxHorizontal.Name = "textBoxHorizontal";
            this.labelVertical = CreateLabel();
            this.textBoxVertical = this.CreateEdit(this.OnVerticalLeave);
            this.textBoxVertical.Name = "textBoxVertical";
            this.tablePosition.Controls.Add(this.labelHorizontal, 0, 3);
            this.tablePosition.Controls.Add(this.textBoxHorizontal, 1, 3);
            this.tablePosition.Controls.Add(this.labelVertical, 0, 4);
            this.tablePosition.Controls.Add(this.textBoxVertical, 1, 4);

            this.buttonHeightLimit = new Button();
            this.buttonHeightLimit.Name = "buttonHeightLimit";
            this.buttonHeightLimit.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.buttonHeightLimit.Click += this.OnHeightLimitClick;
            this.tablePosition.Controls.Add(this.buttonHeightLimit, 0, 5);
            this.tablePosition.SetColumnSpan(this.buttonHeightLimit, 2);
            this.groupBoxPosition = CreateGroup(this.tablePosition);

            // Rigging panel, handed in later through r
            this.panelRigging = new Panel();
            this.panelRigging.Dock = DockStyle.Fill;
            this.panelRigging.Margin = new Padding(0);

            // Errors and warnings
            this.imageListMessages = new ImageList();
            this.imageListMessages.ImageSize = new Size(16, 16);
            this.imageListMessages.Images.Add(IconBitmap(SystemIcons.Error));
            this.imageListMessages.Images.Add(IconBitmap(SystemIcons.Warning));
            this.imageListMessages.Images.Add(IconBitmap(SystemIcons.Information));
            this.listViewMessages = new ListView();
            this.listViewMessages.Name = "listViewMessages";
            this.listViewMessages.Dock = DockStyle.Fill;
            this.listViewMessages.View = View.Details;
            this.listViewMessages.HeaderStyle = ColumnHeaderStyle.None;
            this.listViewMessages.FullRowSelect = true;
            this.listViewMessages.ShowItemToolTips = true;
            this.listViewMessages.SmallImageList = this.imageListMessages;
            this.listViewMessages.Columns.Add(string.Empty, 200);
            this.listViewMessages.Resize += this.OnMessagesResize;
            this.groupBoxMessages = new GroupBox();
            this.groupBoxMessages.Dock = DockStyle.Fill;
            this.groupBoxMessages.Controls.Add(this.listViewMessages);

            // One column, top to bottom
            this.tableLayout = new BufferedTablePanel();
            this.tableLayout.Dock = DockStyle.Fill;
            this.tableLayout.ColumnCount = 1;
            this.tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayout.RowCount = 4;
            this.tableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, (2 * FieldRowHeight) + GroupFrameHeight));
            this.tableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, (6 * FieldRowHeight) + GroupFrameHeight));
            this.tableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, MessageRowHeight));
            this.tableLayout.Controls.Add(this.groupBoxSystem, 0, 0);
            this.tableLayout.Controls.Add(this.groupBoxPosition, 0, 1);
            this.tableLayout.Controls.Add(this.panelRigging, 0, 2);
            this.tableLayout.Controls.Add(this.groupBoxMessages, 0, 3);

            // SoundSourceViewport
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new Size(260, (8 * FieldRowHeight) + (2 * GroupFrameHeight) + RiggingRowHeight + MessageRowHeight + 12);
            this.Controls.Add(this.tableLayout);
            this.DoubleBuffered = true;
            this.Name = "SoundSourceViewport";
            this.Size = new Size(270, this.AutoScrollMinSize.Height);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Methods
    }
}
