/*
 * Builds a rigging editor from WinForms controls. It holds a setup (frame) choice, a box count, a
 * read-only weight, PinPoint label choices with a read-only splay-angle display, and four
 * side-by-side panels of per-box rows for cabinet, gain, splay angle and filter setting. The host
 * pushes values in through the constructor and internal setters, which write fields and refresh
 * the controls. User edits in the combo boxes and check boxes write the same fields and raise
 * PropertyChanged with a property name, while the Auto-Splay button raises ChangeNotified instead.
 * Per-box rows are added and removed in sets of four through AttachControls and
 * RemoveLastControls, which keeps the panels' row counts in step and their heights equal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using S4.SoundSources.DllInterfaceTypes;
using System.Drawing;
using System.Linq;

namespace BrivaTia {
    /// <summary>
    /// Keeps its own copies of the host's lists and selections in fields; the combo boxes only
    /// display them, and indices are translated between the two, with the secondary PinPoint combo
    /// shifted by one for its leading "n/a" entry.
    /// </summary>
    public class RiggingControl : System.Windows.Forms.UserControl {
        private readonly bool userSpecifiedSetup; // Whether the setup is user-specified
        /// <summary>
        /// Leading row of panelBoxTypes showing the frame label; OnFrameSelected and
        /// UpdateSelectedFrame keep its text in step with the frame combo.
        /// </summary>
        private readonly FrameLabelControl frameLabelControl;
        private readonly System.Windows.Forms.TextBox gainsPlaceholder; // Placeholder row in the gains panel
        private readonly System.Windows.Forms.TextBox filterSettingsPlaceholder; // Placeholder row in the filter setting panel
        private IFormatProvider formatProvider; // Needed for number formatting only
        private int selectedNumberOfBoxes; // The selected number of boxes; always within the range of "boxCounts"
        private List<int> boxCounts; // The list holding the integer selction of available box counts
        private string selectedFrameLabel; // The label of the selected box
        private bool dockToBottom; // Shows the frame-specific controls on the bottom of the container
        private double weight; // Weight of the source
        private int primaryPinPointIndex; // The index of the selected PinPoint speaker label primarily to fire
        private int secondaryPinPointIndex; // The index of the selected PinPoint speaker label secondarily to fire
        private PinPointMode pinPointMode; // Determines the control visibility
        private List<string> pinPointLabels; // The list including all box-type labels
        private double splayAngle; // The delta parameter of the PinPoint design in radians
        private bool useLowCutFilters; // Whether to use filters in rigging or not
        /// <summary>
        /// Read once from the designer layout after InitializeComponent; every later move of
        /// panelSplayAngles is computed from this value rather than the current position, so
        /// repeated dock switches never drift.
        /// </summary>
        private readonly int splayAnglesPanelTop; // Position of the controls panel
        /// <summary>
        /// Pixel offset added to the splay-angle panel when rows dock to the top; with the
        /// designer's Y of 14 the panel moves to 38.
        /// </summary>
        private readonly int rowHeight; // Height of the controls panel
        /// <summary>
        /// Mirrors the checkbox state as last set by code; OnPinPointCheckedChanged compares
        /// against it to ignore CheckedChanged events caused by SetPinPointChecked.
        /// </summary>
        private bool pinPointChecked; // Whether Pinpoint is turned on or not
        internal delegate void ChangeHandler();
        private System.ComponentModel.IContainer components;
        private CabinetTypeComboBox comboBoxNumberOfBoxes;
        private System.Windows.Forms.Label labelNumberOfBoxes;
        private System.Windows.Forms.Panel panelBoxTypes;
        private CabinetTypeComboBox comboBoxFrame;
        private System.Windows.Forms.Label labelFrame;
        private System.Windows.Forms.GroupBox groupBoxRigging;
        private System.Windows.Forms.Panel panelFrame;
        private System.Windows.Forms.Panel panel1;
        private CabinetTypeComboBox comboBoxSecondaryPinPointLabels;
        private CabinetTypeComboBox comboBoxPrimaryPinPointLabels;
        private System.Windows.Forms.TextBox textBoxDisplayOfWeight;
        private System.Windows.Forms.Label labelWeight;
        private System.Windows.Forms.CheckBox checkBoxPinPoint;
        private System.Windows.Forms.TextBox textBoxDelta;
        private System.Windows.Forms.Label labelDelta;
        private System.Windows.Forms.Label labelBoxType;
        private System.Windows.Forms.Panel panelGains;
        private System.Windows.Forms.Panel panelSplayAngles;
        private System.Windows.Forms.Button buttonAutoSplay;
        private System.Windows.Forms.CheckBox checkBoxFilterSettings;
        private System.Windows.Forms.Panel panelFilterSettings;
        private System.Windows.Forms.CheckBox checkBoxLowCutFilters;
        private System.Windows.Forms.Label labelUsedLowShelfFilters;
        private System.Windows.Forms.Label labelAngle;
        private System.Windows.Forms.Label labelGain;
        private System.Windows.Forms.Label labelStraight;
        private System.Windows.Forms.Label labelHighBoost;
        private System.Windows.Forms.Panel panelContainer;
        /// <summary>
        /// Order matters here: InitializeComponent must create the controls before the splay panel
        /// position is read and texts are localized, and formatProvider must be stored before
        /// FormatWeight and FormatAngle run. The box counts and PinPoint labels are copied, so
        /// later changes to the caller's lists are not seen.
        /// </summary>
        public RiggingControl(IFormatProvider formatProvider, List<int> boxCounts, int selectedNumberOfBoxes, List<string> frameLabels, string selectedFrameLabel, bool dockToBottom, double weight, List<string> pinPointLabels, int primaryPinPointIndex, int secondaryPinPointIndex, PinPointMode pinPointMode, double splayAngle, string usedFiltersText, bool useLowCutFilters, bool userSpecifiedSetup) {
            // Created first so PinPointLabels and UpdatePinPointSelection can read Count even for
            // user-specified setups, where the caller's labels are never copied in.
            this.pinPointLabels = new List<string>();

            this.rowHeight = 24;

            this.InitializeComponent();
            
            this.splayAnglesPanelTop = this.panelSplayAngles.Location.Y;
            
            // Repaints the whole control on every resize instead of only the newly exposed area.
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.ApplyLocalizedTexts();

            this.dockToBottom = dockToBottom;
            this.formatProvider = formatProvider;
            // The box-type, gain and filter panels each get one leading row before any box rows
            // are attached; the splay-angle panel gets none, which is why it is shifted by
            // rowHeight below.
            this.frameLabelControl = new FrameLabelControl(selectedFrameLabel);
            this.gainsPlaceholder = new TextBox();
            this.filterSettingsPlaceholder = new TextBox();
            
            // Placeholders are disabled and hidden yet still count as controls in their panels,
            // which keeps the gain and filter panels at the same control count as panelBoxTypes.
            this.gainsPlaceholder.Enabled = false;
            this.filterSettingsPlaceholder.Enabled = false;
            this.gainsPlaceholder.Visible = false;
            this.filterSettingsPlaceholder.Visible = false;

            // Frame specific containers all as children of the bottom or top panels, depending on the rigging mode
            if (this.dockToBottom) {
                this.frameLabelControl.Dock = DockStyle.Bottom;
                this.gainsPlaceholder.Dock = DockStyle.Bottom;
                this.filterSettingsPlaceholder.Dock = DockStyle.Bottom;
            }
            else {
                this.frameLabelControl.Dock = DockStyle.Top;
                this.gainsPlaceholder.Dock = DockStyle.Top;
                this.filterSettingsPlaceholder.Dock = DockStyle.Top;
            }
            this.panelBoxTypes.Controls.Add(this.frameLabelControl);
            this.panelGains.Controls.Add(this.gainsPlaceholder);
            this.panelFilterSettings.Controls.Add(this.filterSettingsPlaceholder);

            // Always position the first controls relative to the size of the panel container
            if (this.dockToBottom) {
                this.panelSplayAngles.Location = new System.Drawing.Point(this.panelSplayAngles.Location.X, this.splayAnglesPanelTop);
            } else {
                // Docking to the top pushes the splay panel one row lower, from Y 14 to 38 with
                // the designer layout, since it lacks a leading row of its own.
                this.panelSplayAngles.Location = new System.Drawing.Point(this.panelSplayAngles.Location.X, this.splayAnglesPanelTop + this.rowHeight);
            }
            
            // Copies the counts, fills the combo and selects the entry equal to
            // selectedNumberOfBoxes; with no match the combo stays unselected while the field
            // still holds the passed value.
            this.PopulateBoxCounts(boxCounts, selectedNumberOfBoxes);

            // Populate the frame selection
            this.selectedFrameLabel = selectedFrameLabel;
            // Stays -1 when no label matches; with duplicate labels the last match wins because
            // the loop keeps overwriting the index.
            this.comboBoxFrame.SelectedIndex = -1;
            for (int index = 0; index < frameLabels.Count; index++) {
                this.comboBoxFrame.Items.Add(frameLabels[index]);

                if (frameLabels[index] == this.selectedFrameLabel) {
                    this.comboBoxFrame.SelectedIndex = index;
                }
            }
            
            this.weight = weight;
            this.textBoxDisplayOfWeight.Text = this.FormatWeight(this.weight);
            
            this.userSpecifiedSetup = userSpecifiedSetup;
            // For user-specified setups the PinPoint indices, mode, labels and splay angle are not
            // taken from the arguments and keep their default values, and the PinPoint combos are
            // never filled.
            if (!this.userSpecifiedSetup) {
                this.primaryPinPointIndex = primaryPinPointIndex;
                this.secondaryPinPointIndex = secondaryPinPointIndex;
                this.pinPointMode = pinPointMode;

                for (int index = 0; index < pinPointLabels.Count; index++) {
                    this.pinPointLabels.Add(pinPointLabels[index]);
                }
                this.PopulatePinPointLabels();

                // Convert the radians to degrees
                this.splayAngle = splayAngle;
                // Example: a splay angle of Math.PI / 18 radians becomes 10 degrees and shows as
                // "10.00" or "10,00", depending on the format provider.
                this.textBoxDelta.Text = this.FormatAngle(this.splayAngle / Math.PI * 180);
                this.UpdatePinPointControls();
            } else {
                // User-specified setups hide the PinPoint and auto-splay controls
                this.buttonAutoSplay.Visible = false;
                this.checkBoxPinPoint.Visible = false;
                this.comboBoxPrimaryPinPointLabels.Visible = false;
                this.comboBoxSecondaryPinPointLabels.Visible = false;
                this.textBoxDelta.Visible = false;
                // With the auto-splay button hidden, the box-count combo is widened to the weight
                // box's width, 159 instead of 64 in the designer layout.
                this.comboBoxNumberOfBoxes.Width = this.textBoxDisplayOfWeight.Width;
            }

            this.labelUsedLowShelfFilters.Text = usedFiltersText;
            // When useLowCutFilters is true this fires OnLowCutFiltersCheckedChanged, which sets
            // the field; when false the checkbox is already unchecked, no event fires and the
            // field keeps its default of false.
            this.checkBoxLowCutFilters.Checked = useLowCutFilters;
        }
        
        internal int SelectedNumberOfBoxes {
            get { return this.selectedNumberOfBoxes; }
        }

        internal string SelectedFrameLabel {
            get { return this.selectedFrameLabel; }
            // Only a different label triggers UpdateSelectedFrame, which reselects the combo entry
            // and updates the frame label row.
            set {
                if (this.selectedFrameLabel != value) {
                    this.selectedFrameLabel = value;
                    this.UpdateSelectedFrame();
                }
            }
        }

        /// <summary>
        /// Re-docks every existing row. The first loop indexes panelGains and panelFilterSettings
        /// with panelBoxTypes' count, which relies on all three holding one leading row plus one
        /// row per AttachControls call. The splay panel holds one control fewer, so it gets its own
        /// loop and is then repositioned from the stored top.
        /// </summary>
        internal bool DockToBottom {
            set {
                if (this.dockToBottom != value) {
                    this.dockToBottom = value;
                    if (this.dockToBottom) {
                        for (int index = 0; index < this.panelBoxTypes.Controls.Count; index++) {
                            this.panelBoxTypes.Controls[index].Dock = DockStyle.Bottom;
                            this.panelGains.Controls[index].Dock = DockStyle.Bottom;
                            this.panelFilterSettings.Controls[index].Dock = DockStyle.Bottom;
                        }
                    }
                    else {
                        for (int index = 0; index < this.panelBoxTypes.Controls.Count; index++) {
                            this.panelBoxTypes.Controls[index].Dock = DockStyle.Top;
                            this.panelGains.Controls[index].Dock = DockStyle.Top;
                            this.panelFilterSettings.Controls[index].Dock = DockStyle.Top;
                        }
                    }

                    for (int index = 0; index < this.panelSplayAngles.Controls.Count; index++) {
                        if (this.dockToBottom) {
                            this.panelSplayAngles.Controls[index].Dock = DockStyle.Bottom;
                        } else {
                            this.panelSplayAngles.Controls[index].Dock = DockStyle.Top;
                        }
                    }

                    if (this.dockToBottom) {
                        this.panelSplayAngles.Location = new System.Drawing.Point(this.panelSplayAngles.Location.X, this.splayAnglesPanelTop);
                    } else {
                        this.panelSplayAngles.Location = new System.Drawing.Point(this.panelSplayAngles.Location.X, this.splayAnglesPanelTop + this.rowHeight);
                    }
                }
            }
        }

        internal double Weight {
            set {
                this.weight = value;
                this.textBoxDisplayOfWeight.Text = this.FormatWeight(this.weight);
            }
        }

        internal int PrimaryPinPointIndex {
            get { return this.primaryPinPointIndex; }
        }

        internal int SecondaryPinPointIndex {
            get { return this.secondaryPinPointIndex; }
        }

        /// <summary>
        /// Replaces the label list only when the new one differs in length or in any element at the
        /// same position; an equal list leaves the combos and their selections untouched. A copy is
        /// stored, so the caller may reuse its list.
        /// </summary>
        internal List<string> PinPointLabels {
            set {
                bool changed = false;

                // Check if both lists are different in length
                if (value.Count != this.pinPointLabels.Count) {
                    changed = true;
                }

                else if (value.Count == this.pinPointLabels.Count) {
                    // If they are of the same length, they'd be different, if one value of the other list isn't the
                    // same as one in the setter list
                    for (int index = 0; index < Math.Min(value.Count, this.pinPointLabels.Count); index++) {
                        if (this.pinPointLabels[index] != value[index]) {
                            changed = true;
                            break;
                        }
                    }
                }

                // Otherwise renew the internal list and update the displayed combo boxes
                if (changed) {
                    // Repopulating clears both combos and then restores the selection from the
                    // stored indices, if they are still in range for the new list.
                    this.pinPointLabels = new List<string>();
                    for (int index = 0; index < value.Count; index++) {
                        this.pinPointLabels.Add(value[index]);
                    }
                    this.PopulatePinPointLabels();
                }
            }
        }

        internal PinPointMode PinPointMode {
            get { return this.pinPointMode; }
            set {
                // Only an actual mode change refreshes the controls; the refresh calls
                // SetPinPointChecked, whose guard keeps OnPinPointCheckedChanged from changing the
                // mode again or raising PropertyChanged.
                if (this.pinPointMode != value) {
                    this.pinPointMode = value;
                    this.UpdatePinPointControls();
                }
            }
        }

        internal double SplayAngle {
            set {
                // Takes radians and displays degrees, the same conversion the constructor and
                // SetFormatProvider use.
                this.splayAngle = value;
                this.textBoxDelta.Text = this.FormatAngle(this.splayAngle / Math.PI * 180);
            }
        }
        
        internal bool UseLowCutFilters {
            get { return this.useLowCutFilters; }
            set {
                if (this.useLowCutFilters != value) {
                    this.useLowCutFilters = value;
                    // Changing Checked fires OnLowCutFiltersCheckedChanged, which writes the same
                    // value back and raises PropertyChanged("UseLowCutFilters").
                    this.checkBoxLowCutFilters.Checked = this.useLowCutFilters;
                }
            }
        }

        internal string UsedFiltersText {
            set {
                this.labelUsedLowShelfFilters.Text = value;
            }
        }

        internal bool PinPointEnabled {
            set {
                // This dynamic variable allows to disable this element for user-specified setups
                this.checkBoxPinPoint.Enabled = value && !userSpecifiedSetup;
            }
        }

        internal bool AutoSplayEnabled {
            set {
                // This dynamic variable allows to disable this element for user-specified setups
                this.buttonAutoSplay.Enabled = value && !userSpecifiedSetup;
            }
        }
        internal Panel ContainerPanel {
            get {
                return this.panelContainer;
            }
        }
        // Internal Frame specific methods
        #region Methods

        private void ApplyLocalizedTexts() {
            // Overwrites the designer's English defaults; the gain, angle-independent headings
            // Straight and High-Boost, the delta label and the auto-splay button keep their
            // designer texts.
            this.groupBoxRigging.Text = LocalizedText.RiggingLabel;
            this.labelFrame.Text = LocalizedText.SetupLabel;
            this.labelNumberOfBoxes.Text = LocalizedText.BoxCountLabel;
            this.labelWeight.Text = LocalizedText.WeightLabel;
            this.checkBoxPinPoint.Text = LocalizedText.PinpointLabel;
            this.checkBoxFilterSettings.Text = LocalizedText.FilterSettingsLabel;
            this.labelBoxType.Text = LocalizedText.CabinetLabel;
            this.labelAngle.Text = LocalizedText.AngleLabel;
            this.checkBoxLowCutFilters.Text = LocalizedText.UseLowCutFiltersLabel;
        }

        private string FormatAngle(double angle) {
            // Two fixed decimals under the current provider, e.g. 5.5 becomes "5.50"; FormatWeight
            // uses the same pattern.
            return angle.ToString("0.00", this.formatProvider);
        }

        private void UpdateSelectedFrame() {
            // Selects the last combo entry equal to the label; if none matches, the previous
            // selection stays while the label row still shows the new text.
            for (int index = 0; index < this.comboBoxFrame.Items.Count; index++) {
                if ((string) this.comboBoxFrame.Items[index] == this.selectedFrameLabel) {
                    this.comboBoxFrame.SelectedIndex = index;
                }
            }
            this.frameLabelControl.LabelText = this.selectedFrameLabel;
        }

        private void UpdatePanelHeights() {
            // All panels take the summed height of the box type rows
            int height = 0;
            // Sums every row in panelBoxTypes, including the frame label row; four rows of 24
            // pixels give 96. All four panels take that height, including the splay panel, which
            // holds one row fewer.
            for (int index = 0; index < this.panelBoxTypes.Controls.Count; index++) {
                height = height + this.panelBoxTypes.Controls[index].Height;
            }
            this.panelBoxTypes.Height = height;
            this.panelGains.Height = height;
            this.panelSplayAngles.Height = height;
            this.panelFilterSettings.Height = height;
            // Requests a repaint so the resized panels are redrawn.
            this.Invalidate();
        }

        private string FormatWeight(double value) {
            return value.ToString("0.00", this.formatProvider);
        }
        
        private void PopulatePinPointLabels() {
            // Both combos are rebuilt from scratch; the secondary one gets "n/a" at index 0, so
            // every label sits one position later there than in the primary combo.
            this.comboBoxPrimaryPinPointLabels.Items.Clear();
            this.comboBoxSecondaryPinPointLabels.Items.Clear();
            this.comboBoxSecondaryPinPointLabels.Items.Add("n/a");
            for (int index = 0; index < this.pinPointLabels.Count; index++ ) {
                this.comboBoxPrimaryPinPointLabels.Items.Add(this.pinPointLabels[index]);
                this.comboBoxSecondaryPinPointLabels.Items.Add(this.pinPointLabels[index]);
            }
            this.UpdatePinPointSelection();
        }

        private void UpdatePinPointSelection() {
            // Applies the stored indices only when the primary index is a valid label index and
            // the secondary index is below the label count; a secondary index of -1 selects "n/a".
            // Example: labels A and B with indices 0 and 1 select A, and B at secondary combo
            // index 2. Out-of-range indices leave the combos as they are.
            if (this.primaryPinPointIndex >= 0 && this.primaryPinPointIndex < this.pinPointLabels.Count && this.secondaryPinPointIndex < this.pinPointLabels.Count) {
                this.comboBoxPrimaryPinPointLabels.SelectedIndex = this.primaryPinPointIndex;
                this.comboBoxSecondaryPinPointLabels.SelectedIndex = this.secondaryPinPointIndex + 1;
            }
        }
        #endregion
        // Interface to change the calling server object
        #region Triggers

        private event ChangeHandler changeNotified;

        internal event ChangeHandler ChangeNotified {
            add {
                // Explicit accessors forward to the private field, so only code in this class can
                // invoke the event.
                this.changeNotified += value;
            }
            remove {
                this.changeNotified -= value;
            }
        }

        public void RaiseChangeNotified() {
            // Triggers the serialized data object
            if (this.changeNotified != null) {
                // Runs subscribers synchronously; with none attached it does nothing.
                this.changeNotified();
            }
        }
        #endregion
        // Interface to tracking updates
        #region Serialization

        private event System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        internal event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                this.propertyChanged += value;
            }
            remove {
                this.propertyChanged -= value;
            }
        }

        private void OnPropertyChanged(string propertyName) {
            if (this.propertyChanged != null) {
                // The sender is always this control; the name tells the host which property to
                // read back, such as "SelectedFrameLabel", or "PinPointIndicees" for either index
                // change.
                this.propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        // Interface Logic
        private void OnNumberOfBoxesSelected() {
            // Items are strings made from boxCounts, so converting the selected string back yields
            // the integer count; a null selection converts to 0.
            this.selectedNumberOfBoxes = Convert.ToInt32((string)this.comboBoxNumberOfBoxes.SelectedItem);
            this.OnPropertyChanged("SelectedNumberOfBoxes");
        }

        private void OnFrameSelected() {
            // The as cast yields null when nothing is selected, and that null is then passed on to
            // the label row and to the host.
            this.selectedFrameLabel = this.comboBoxFrame.SelectedItem as string;
            this.frameLabelControl.LabelText = this.selectedFrameLabel;

            this.OnPropertyChanged("SelectedFrameLabel");
        }

        internal void SetPinPointIndices(int primaryIndex, int secondaryIndex) {
            // Stores both indices first, then mirrors them into the combos only if they pass the
            // range check in UpdatePinPointSelection, so the fields can hold values the combos do
            // not show.
            this.primaryPinPointIndex = primaryIndex;
            this.secondaryPinPointIndex = secondaryIndex;
            this.UpdatePinPointSelection();
        }
        #endregion
        
        // Internal layout methods
        #region Methods

        public void AttachControls(BoxTypeControl boxTypeControl, GainControl gainControl, SplayAngleControl splayAngleControl, FilterSettingControl filterSettingControl) {
            // One row is added to each of the four panels together; keeping this pairing is what
            // lets DockToBottom and RemoveLastControls index the panels in step. New rows take the
            // current dock side, and the panel heights are recomputed afterwards.
            if (this.dockToBottom) {
                boxTypeControl.Dock = DockStyle.Bottom;
                gainControl.Dock = DockStyle.Bottom;
                splayAngleControl.Dock = DockStyle.Bottom;
                filterSettingControl.Dock = DockStyle.Bottom;
            }
            else {
                boxTypeControl.Dock = DockStyle.Top;
                gainControl.Dock = DockStyle.Top;
                splayAngleControl.Dock = DockStyle.Top;
                filterSettingControl.Dock = DockStyle.Top;
            }
            this.panelBoxTypes.Controls.Add(boxTypeControl);
            this.panelGains.Controls.Add(gainControl);
            this.panelSplayAngles.Controls.Add(splayAngleControl);
            this.panelFilterSettings.Controls.Add(filterSettingControl);
            this.UpdatePanelHeights();
        }

        internal void RemoveLastControls() {
            // Removes the most recently attached row from each panel, so it must only be called
            // while at least one attached row remains; on the splay panel, which has no leading
            // row, an empty collection makes RemoveAt(-1) throw ArgumentOutOfRangeException.
            this.panelBoxTypes.Controls.RemoveAt(this.panelBoxTypes.Controls.Count - 1);
            this.panelGains.Controls.RemoveAt(this.panelGains.Controls.Count - 1);
            this.panelSplayAngles.Controls.RemoveAt(this.panelSplayAngles.Controls.Count - 1);
            this.panelFilterSettings.Controls.RemoveAt(this.panelFilterSettings.Controls.Count - 1);
            this.UpdatePanelHeights();
        }

        // For calling when updating constellation
        internal void SetBoxCounts(List<int> newBoxCounts, int newSelectedNumberOfBoxes) {
            // SequenceEqual compares element by element, so [1, 2, 3] against [1, 2, 3] only
            // reselects, while [1, 2] against [1, 2, 3] rebuilds the combo.
            if (!Enumerable.SequenceEqual(this.boxCounts, newBoxCounts)) {
                this.PopulateBoxCounts(newBoxCounts, newSelectedNumberOfBoxes);
            } else {
                this.SelectNumberOfBoxes(newSelectedNumberOfBoxes);
            }
        }

        private void SelectNumberOfBoxes(int numberOfBoxes) {
            // The field takes the new value even if no entry matches, in which case the combo
            // keeps its previous selection.
            this.selectedNumberOfBoxes = numberOfBoxes;
            for (int index = 0; index < this.boxCounts.Count; index++) {
                if (this.boxCounts[index] == this.selectedNumberOfBoxes) {
                    this.comboBoxNumberOfBoxes.SelectedIndex = index;
                }
            }
        }

        private void PopulateBoxCounts(List<int> newBoxCounts, int numberOfBoxes) {
            // Stored as a copy, so SetBoxCounts compares against the list as it was when shown.
            this.boxCounts = new List<int> (newBoxCounts);
            
            this.selectedNumberOfBoxes = numberOfBoxes;
            this.comboBoxNumberOfBoxes.Items.Clear();
            // Explicitly unselected so the combo stays empty if the new list lacks the count; e.g.
            // counts [2, 4, 6] with 4 select index 1, with 5 select nothing.
            this.comboBoxNumberOfBoxes.SelectedIndex = -1;

            for (int index = 0; index < this.boxCounts.Count; index++) {
                this.comboBoxNumberOfBoxes.Items.Add(this.boxCounts[index].ToString());
                if (this.boxCounts[index] == this.selectedNumberOfBoxes) {
                    this.comboBoxNumberOfBoxes.SelectedIndex = index;
                }
            }
        }

        internal void SetFormatProvider(IFormatProvider provider) {
            // Update the UI elements
            this.formatProvider = provider;
            this.textBoxDisplayOfWeight.Text = this.FormatWeight(this.weight);
            this.textBoxDelta.Text = this.FormatAngle(this.splayAngle / Math.PI * 180);
        }

        private void UpdatePinPointControls() {
            // The PinPoint index selections are only shown while PinPoint is active.
            switch (this.pinPointMode) {
                case PinPointMode.None:
                    this.checkBoxPinPoint.Visible = false;
                    this.SetPinPointChecked(false);
                    this.comboBoxPrimaryPinPointLabels.Enabled = false;
                    this.comboBoxPrimaryPinPointLabels.Visible = false;
                    this.comboBoxSecondaryPinPointLabels.Enabled = false;
                    this.comboBoxSecondaryPinPointLabels.Visible = false;
                    this.labelDelta.Visible = false;
                    this.textBoxDelta.Enabled = false;
                    this.textBoxDelta.Visible = false;
                    break;
                case PinPointMode.Primary:
                    this.checkBoxPinPoint.Visible = !this.userSpecifiedSetup;
                    this.SetPinPointChecked(false);
                    this.comboBoxPrimaryPinPointLabels.Enabled = false;
                    this.comboBoxPrimaryPinPointLabels.Visible = !this.userSpecifiedSetup;
                    this.comboBoxSecondaryPinPointLabels.Enabled = false;
                    this.comboBoxSecondaryPinPointLabels.Visible = false;
                    // In Primary the delta label is always shown, even for a
                    // user-specified setup, while the delta box itself stays read-only and
                    // disabled.
                    this.labelDelta.Visible = true;
                    this.textBoxDelta.Enabled = false;
                    this.textBoxDelta.Visible = !this.userSpecifiedSetup;
                    break;
                case PinPointMode.Secondary:
                    this.checkBoxPinPoint.Visible = !this.userSpecifiedSetup;
                    this.SetPinPointChecked(!this.userSpecifiedSetup);
                    this.comboBoxPrimaryPinPointLabels.Enabled = !this.userSpecifiedSetup;
                    this.comboBoxPrimaryPinPointLabels.Visible = !this.userSpecifiedSetup;
                    this.comboBoxSecondaryPinPointLabels.Enabled = !this.userSpecifiedSetup;
                    this.comboBoxSecondaryPinPointLabels.Visible = !this.userSpecifiedSetup;
                    this.labelDelta.Visible = false;
                    this.textBoxDelta.Enabled = false;
                    this.textBoxDelta.Visible = false;
                    break;
                case PinPointMode.Both:
                    this.checkBoxPinPoint.Visible = !this.userSpecifiedSetup;
                    this.SetPinPointChecked(!this.userSpecifiedSetup);
                    this.comboBoxPrimaryPinPointLabels.Enabled = !this.userSpecifiedSetup;
                    this.comboBoxPrimaryPinPointLabels.Visible = !this.userSpecifiedSetup;
                    this.comboBoxSecondaryPinPointLabels.Enabled = !this.userSpecifiedSetup;
                    this.comboBoxSecondaryPinPointLabels.Visible = !this.userSpecifiedSetup;
                    this.labelDelta.Visible = false;
                    this.textBoxDelta.Enabled = false;
                    this.textBoxDelta.Visible = false;
                    break;
            }
        }

        private void SetPinPointChecked(bool isChecked) {
            // The field is written before Checked so the CheckedChanged handler finds them equal
            // and returns without changing the mode or raising PropertyChanged.
            this.pinPointChecked = isChecked;
            this.checkBoxPinPoint.Checked = isChecked;
        }
        
        // Interface Logic
        private void OnPinPointCheckedChanged(object sender, EventArgs e) {
            // Returns for changes made through SetPinPointChecked; only clicks that differ from
            // the mirrored state go on.
            if (this.checkBoxPinPoint.Checked == this.pinPointChecked) {
                return;
            }

            this.pinPointChecked = this.checkBoxPinPoint.Checked;
            // Checking moves Primary to Secondary, and an existing Secondary or Both
            // choice is kept. Unchecking falls back to Primary, except that None
            // is never left from here.
            if (this.checkBoxPinPoint.Checked) {
                if (this.pinPointMode == PinPointMode.Primary) {
                    this.pinPointMode = PinPointMode.Secondary;
                }
            }
            else {
                if (this.pinPointMode != PinPointMode.None) {
                    this.pinPointMode = PinPointMode.Primary;
                }
            }

            // The refresh may call SetPinPointChecked with the value the checkbox already has,
            // which changes nothing and fires no further event.
            this.UpdatePinPointControls();
            this.OnPropertyChanged("PinPointMode");
        }

        private void OnPrimaryPinPointSelected() {
            // Primary combo indices equal label indices; -1 when nothing is selected.
            this.primaryPinPointIndex = this.comboBoxPrimaryPinPointLabels.SelectedIndex;
            this.OnPropertyChanged("PinPointIndicees");
        }

        private void OnSecondaryPinPointSelected() {
            // Subtracting one undoes the "n/a" offset: combo index 0 gives -1 for no secondary,
            // index 2 gives label 1, and an empty selection gives -2.
            this.secondaryPinPointIndex = this.comboBoxSecondaryPinPointLabels.SelectedIndex - 1;
            this.OnPropertyChanged("PinPointIndicees");
        }

        private void OnAutoSplayClick(object sender, EventArgs e) {
            // Auto-Splay carries no value of its own; it only raises ChangeNotified.
            this.RaiseChangeNotified();
        }

        private void OnFilterSettingsCheckedChanged(object sender, EventArgs e) {
            // Swaps between two views sharing the same space: the gain and angle panels with their
            // headings, or the filter panel with the Straight and High-Boost headings. Each hidden
            // panel is also disabled.
            if (this.checkBoxFilterSettings.Checked) {
                this.panelGains.Enabled = false;
                this.panelSplayAngles.Enabled = false;
                this.panelGains.Visible = false;
                this.panelSplayAngles.Visible = false;
                this.panelFilterSettings.Enabled = true;
                this.panelFilterSettings.Visible = true;
                this.labelGain.Visible = false;
                this.labelAngle.Visible = false;
                this.labelStraight.Visible = true;
                this.labelHighBoost.Visible = true;
            } else {
                this.panelGains.Enabled = true;
                this.panelSplayAngles.Enabled = true;
                this.panelGains.Visible = true;
                this.panelSplayAngles.Visible = true;
                this.panelFilterSettings.Enabled = false;
                this.panelFilterSettings.Visible = false;
                this.labelGain.Visible = true;
                this.labelAngle.Visible = true;
                this.labelStraight.Visible = false;
                this.labelHighBoost.Visible = false;
            }
        }

        private void OnLowCutFiltersCheckedChanged(object sender, EventArgs e) {
            // Only stores the state and notifies the host; nothing else in this control reads it.
            if (this.checkBoxLowCutFilters.Checked) {
                this.useLowCutFilters = true;
            } else {
                this.useLowCutFilters = false;
            }
            this.OnPropertyChanged("UseLowCutFilters");
        }
        #endregion
        
        #region Methods

        protected override void Dispose(bool disposing) {
            // Disposes the component container when disposing explicitly; the base class then
            // disposes the child controls.
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out all controls inside a suspended-layout block and wires their
        /// events, so it must run before anything reads or sets a control. The English texts set
        /// here are partly replaced by ApplyLocalizedTexts. Positions matter to the constructor:
        /// panelSplayAngles starts at Y 14 and the row panels at 26, panelFilterSettings overlaps
        /// panelGains at X 116 and starts hidden and disabled, and textBoxDelta and labelDelta
        /// start hidden.
        /// </summary>
        private void InitializeComponent() {

            this.groupBoxRigging = new GroupBox();
            this.panelContainer = new Panel();
            this.labelUsedLowShelfFilters = new Label();
            this.checkBoxLowCutFilters = new CheckBox();
            this.checkBoxFilterSettings = new CheckBox();
            this.panel1 = new Panel();
            this.labelStraight = new Label();
            this.labelHighBoost = new Label();
            this.labelAngle = new Label();
            this.labelGain = new Label();
            this.panelFilterSettings = new Panel();
            this.panelSplayAngles = new Panel();
            this.panelGains = new Panel();
            this.labelBoxType = new Label();
            this.panelBoxTypes = new Panel();
            this.panelFrame = new Panel();
            this.buttonAutoSplay = new Button();
            this.textBoxDelta = new TextBox();
            this.labelDelta = new Label();
            this.checkBoxPinPoint = new CheckBox();
            this.comboBoxSecondaryPinPointLabels = new CabinetTypeComboBox();
            this.comboBoxPrimaryPinPointLabels = new CabinetTypeComboBox();
            this.textBoxDisplayOfWeight = new TextBox();
            this.labelWeight = new Label();
            this.comboBoxFrame = new CabinetTypeComboBox();
            this.labelFrame = new Label();
            this.comboBoxNumberOfBoxes = new CabinetTypeComboBox();
            this.labelNumberOfBoxes = new Label();
            this.groupBoxRigging.SuspendLayout();
            this.panelContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelFrame.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxRigging
            // 
            this.groupBoxRigging.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.groupBoxRigging.BackColor = SystemColors.Control;
            this.groupBoxRigging.Controls.Add(this.panelContainer);
            this.groupBoxRigging.Dock = DockStyle.Fill;
            this.groupBoxRigging.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBoxRigging.Location = new System.Drawing.Point(0, 0);
            this.groupBoxRigging.Name = "groupBoxRigging";
            this.groupBoxRigging.Size = new System.Drawing.Size(257, 529);
            this.groupBoxRigging.TabIndex = 0;
            this.groupBoxRigging.TabStop = false;
            this.groupBoxRigging.Text = "Rigging";
            // 
            // panelContainer
            // 
            this.panelContainer.AutoSize = true;
            this.panelContainer.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelContainer.BackColor = SystemColors.Control;
            this.panelContainer.Controls.Add(this.labelUsedLowShelfFilters);
            this.panelContainer.Controls.Add(this.checkBoxLowCutFilters);
            this.panelContainer.Controls.Add(this.checkBoxFilterSettings);
            this.panelContainer.Controls.Add(this.panel1);
            this.panelContainer.Controls.Add(this.panelFrame);
            this.panelContainer.Dock = DockStyle.Fill;
            this.panelContainer.ForeColor = SystemColors.ControlText;
            this.panelContainer.Location = new System.Drawing.Point(3, 16);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Size = new System.Drawing.Size(251, 510);
            this.panelContainer.TabIndex = 0;
            this.panelContainer.Text = "Rigging";
            // 
            // labelUsedLowShelfFilters
            // 
            this.labelUsedLowShelfFilters.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.labelUsedLowShelfFilters.AutoSize = true;
            this.labelUsedLowShelfFilters.Location = new System.Drawing.Point(9, 487);
            this.labelUsedLowShelfFilters.Name = "labelUsedLowShelfFilters";
            this.labelUsedLowShelfFilters.Size = new System.Drawing.Size(37, 13);
            this.labelUsedLowShelfFilters.TabIndex = 3;
            this.labelUsedLowShelfFilters.Text = "aaaaa";
            // 
            // checkBoxLowCutFilters
            // 
            this.checkBoxLowCutFilters.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkBoxLowCutFilters.AutoSize = true;
            this.checkBoxLowCutFilters.Location = new System.Drawing.Point(9, 465);
            this.checkBoxLowCutFilters.Name = "checkBoxLowCutFilters";
            this.checkBoxLowCutFilters.Size = new System.Drawing.Size(117, 17);
            this.checkBoxLowCutFilters.TabIndex = 12;
            this.checkBoxLowCutFilters.Text = "Use Low-Cut Filters";
            this.checkBoxLowCutFilters.UseVisualStyleBackColor = true;
            this.checkBoxLowCutFilters.CheckedChanged += new EventHandler(this.OnLowCutFiltersCheckedChanged);
            // 
            // checkBoxFilterSettings
            // 
            this.checkBoxFilterSettings.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.checkBoxFilterSettings.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxFilterSettings.BackColor = System.Drawing.SystemColors.Control;
            this.checkBoxFilterSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxFilterSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkBoxFilterSettings.Location = new System.Drawing.Point(151, 132);
            this.checkBoxFilterSettings.Name = "checkBoxFilterSettings";
            this.checkBoxFilterSettings.Size = new System.Drawing.Size(92, 21);
            this.checkBoxFilterSettings.TabIndex = 1;
            this.checkBoxFilterSettings.Text = "Filter Settings";
            this.checkBoxFilterSettings.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxFilterSettings.UseVisualStyleBackColor = false;
            this.checkBoxFilterSettings.CheckedChanged += new EventHandler(this.OnFilterSettingsCheckedChanged);
            // 
            // panel1
            //
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.labelStraight);
            this.panel1.Controls.Add(this.labelHighBoost);
            this.panel1.Controls.Add(this.labelAngle);
            this.panel1.Controls.Add(this.labelGain);
            this.panel1.Controls.Add(this.panelFilterSettings);
            this.panel1.Controls.Add(this.panelSplayAngles);
            this.panel1.Controls.Add(this.panelGains);
            this.panel1.Controls.Add(this.labelBoxType);
            this.panel1.Controls.Add(this.panelBoxTypes);
            this.panel1.Location = new System.Drawing.Point(3, 162);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(245, 296);
            this.panel1.TabIndex = 2;
            // 
            // labelStraight
            // 
            this.labelStraight.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelStraight.AutoSize = true;
            this.labelStraight.Location = new System.Drawing.Point(194, 5);
            this.labelStraight.Name = "labelStraight";
            this.labelStraight.Size = new System.Drawing.Size(43, 13);
            this.labelStraight.TabIndex = 14;
            this.labelStraight.Text = "Straight";
            this.labelStraight.Visible = false;
            // 
            // labelHighBoost
            // 
            this.labelHighBoost.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelHighBoost.AutoSize = true;
            this.labelHighBoost.Location = new System.Drawing.Point(125, 5);
            this.labelHighBoost.Name = "labelHighBoost";
            this.labelHighBoost.Size = new System.Drawing.Size(59, 13);
            this.labelHighBoost.TabIndex = 13;
            this.labelHighBoost.Text = "High-Boost";
            this.labelHighBoost.Visible = false;
            // 
            // labelAngle
            // 
            this.labelAngle.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelAngle.AutoSize = true;
            this.labelAngle.Location = new System.Drawing.Point(175, 5);
            this.labelAngle.Name = "labelAngle";
            this.labelAngle.Size = new System.Drawing.Size(34, 13);
            this.labelAngle.TabIndex = 12;
            this.labelAngle.Text = "Angle";
            // 
            // labelGain
            // 
            this.labelGain.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelGain.AutoSize = true;
            this.labelGain.Location = new System.Drawing.Point(122, 5);
            this.labelGain.Name = "labelGain";
            this.labelGain.Size = new System.Drawing.Size(29, 13);
            this.labelGain.TabIndex = 11;
            this.labelGain.Text = "Gain";
            // 
            // panelFilterSettings
            // 
            this.panelFilterSettings.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.panelFilterSettings.Enabled = false;
            this.panelFilterSettings.Location = new System.Drawing.Point(116, 26);
            this.panelFilterSettings.Name = "panelFilterSettings";
            this.panelFilterSettings.Size = new System.Drawing.Size(124, 84);
            this.panelFilterSettings.TabIndex = 1;
            this.panelFilterSettings.Visible = false;
            // 
            // panelSplayAngles
            // 
            this.panelSplayAngles.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.panelSplayAngles.Location = new System.Drawing.Point(158, 14);
            this.panelSplayAngles.Name = "panelSplayAngles";
            this.panelSplayAngles.Size = new System.Drawing.Size(82, 84);
            this.panelSplayAngles.TabIndex = 4;
            // 
            // panelGains
            // 
            this.panelGains.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.panelGains.Location = new System.Drawing.Point(116, 26);
            this.panelGains.Name = "panelGains";
            this.panelGains.Size = new System.Drawing.Size(40, 84);
            this.panelGains.TabIndex = 3;
            // 
            // labelBoxType
            // 
            this.labelBoxType.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.labelBoxType.AutoSize = true;
            this.labelBoxType.BackColor = SystemColors.Control;
            this.labelBoxType.ForeColor = SystemColors.ControlText;
            this.labelBoxType.Location = new System.Drawing.Point(44, 5);
            this.labelBoxType.Name = "labelBoxType";
            this.labelBoxType.Size = new System.Drawing.Size(43, 13);
            this.labelBoxType.TabIndex = 7;
            this.labelBoxType.Text = "Cabinet";
            // 
            // panelBoxTypes
            // 
            this.panelBoxTypes.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.panelBoxTypes.AutoScroll = true;
            this.panelBoxTypes.Location = new System.Drawing.Point(3, 26);
            this.panelBoxTypes.Name = "panelBoxTypes";
            this.panelBoxTypes.Size = new System.Drawing.Size(111, 84);
            this.panelBoxTypes.TabIndex = 0;
            // 
            // panelFrame
            //
            this.panelFrame.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.panelFrame.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelFrame.Controls.Add(this.buttonAutoSplay);
            this.panelFrame.Controls.Add(this.textBoxDelta);
            this.panelFrame.Controls.Add(this.labelDelta);
            this.panelFrame.Controls.Add(this.checkBoxPinPoint);
            this.panelFrame.Controls.Add(this.comboBoxSecondaryPinPointLabels);
            this.panelFrame.Controls.Add(this.comboBoxPrimaryPinPointLabels);
            this.panelFrame.Controls.Add(this.textBoxDisplayOfWeight);
            this.panelFrame.Controls.Add(this.labelWeight);
            this.panelFrame.Controls.Add(this.comboBoxFrame);
            this.panelFrame.Controls.Add(this.labelFrame);
            this.panelFrame.Controls.Add(this.comboBoxNumberOfBoxes);
            this.panelFrame.Controls.Add(this.labelNumberOfBoxes);
            this.panelFrame.Location = new System.Drawing.Point(3, 16);
            this.panelFrame.Name = "panelFrame";
            this.panelFrame.Size = new System.Drawing.Size(245, 110);
            this.panelFrame.TabIndex = 0;
            // 
            // buttomAutoSplay
            // 
            this.buttonAutoSplay.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonAutoSplay.BackColor = SystemColors.Control;
            this.buttonAutoSplay.FlatStyle = FlatStyle.System;
            this.buttonAutoSplay.ForeColor = SystemColors.ControlText;
            this.buttonAutoSplay.Location = new System.Drawing.Point(148, 32);
            this.buttonAutoSplay.Name = "buttomAutoSplay";
            this.buttonAutoSplay.Size = new System.Drawing.Size(92, 21);
            this.buttonAutoSplay.TabIndex = 2;
            this.buttonAutoSplay.Text = "Auto-Splay";
            this.buttonAutoSplay.UseVisualStyleBackColor = false;
            this.buttonAutoSplay.Click += new EventHandler(this.OnAutoSplayClick);
            // 
            // textBoxDelta
            //
            this.textBoxDelta.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textBoxDelta.Location = new System.Drawing.Point(195, 86);
            this.textBoxDelta.Name = "textBoxDelta";
            this.textBoxDelta.ReadOnly = true;
            this.textBoxDelta.Size = new System.Drawing.Size(45, 20);
            this.textBoxDelta.TabIndex = 8;
            this.textBoxDelta.Visible = false;
            // 
            // labelDelta
            // 
            this.labelDelta.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelDelta.AutoSize = true;
            this.labelDelta.Location = new System.Drawing.Point(145, 90);
            this.labelDelta.Name = "labelDelta";
            this.labelDelta.Size = new System.Drawing.Size(48, 13);
            this.labelDelta.TabIndex = 7;
            this.labelDelta.Text = "Delta [°]:";
            this.labelDelta.Visible = false;
            // 
            // checkBoxPinPoint
            // 
            this.checkBoxPinPoint.AutoSize = true;
            this.checkBoxPinPoint.Location = new System.Drawing.Point(6, 89);
            this.checkBoxPinPoint.Name = "checkBoxPinPoint";
            this.checkBoxPinPoint.Size = new System.Drawing.Size(67, 17);
            this.checkBoxPinPoint.TabIndex = 4;
            this.checkBoxPinPoint.Text = "Pinpoint:";
            this.checkBoxPinPoint.UseVisualStyleBackColor = true;
            this.checkBoxPinPoint.CheckedChanged += new EventHandler(this.OnPinPointCheckedChanged);
            // 
            // comboBoxSecondaryPinPointLabels
            // 
            this.comboBoxSecondaryPinPointLabels.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.comboBoxSecondaryPinPointLabels.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSecondaryPinPointLabels.FormattingEnabled = true;
            this.comboBoxSecondaryPinPointLabels.Location = new System.Drawing.Point(148, 86);
            this.comboBoxSecondaryPinPointLabels.Name = "comboBoxSecondaryPinPointLabels";
            this.comboBoxSecondaryPinPointLabels.Size = new System.Drawing.Size(92, 21);
            this.comboBoxSecondaryPinPointLabels.TabIndex = 6;
            this.comboBoxSecondaryPinPointLabels.SelectionChanged += new Action(this.OnSecondaryPinPointSelected);
            // 
            // comboBoxPrimaryPinPointLabels
            // 
            this.comboBoxPrimaryPinPointLabels.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.comboBoxPrimaryPinPointLabels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPrimaryPinPointLabels.FormattingEnabled = true;
            this.comboBoxPrimaryPinPointLabels.Location = new System.Drawing.Point(81, 86);
            this.comboBoxPrimaryPinPointLabels.Name = "comboBoxPrimaryPinPointLabels";
            this.comboBoxPrimaryPinPointLabels.Size = new System.Drawing.Size(63, 21);
            this.comboBoxPrimaryPinPointLabels.TabIndex = 5;
            this.comboBoxPrimaryPinPointLabels.SelectionChanged += new Action(this.OnPrimaryPinPointSelected);
            // 
            // textBoxDisplayOfWeight
            // 
            this.textBoxDisplayOfWeight.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.textBoxDisplayOfWeight.BackColor = SystemColors.Window;
            this.textBoxDisplayOfWeight.Enabled = false;
            this.textBoxDisplayOfWeight.ForeColor = SystemColors.ControlText;
            this.textBoxDisplayOfWeight.Location = new System.Drawing.Point(81, 59);
            this.textBoxDisplayOfWeight.Name = "textBoxDisplayOfWeight";
            this.textBoxDisplayOfWeight.ReadOnly = true;
            this.textBoxDisplayOfWeight.Size = new System.Drawing.Size(159, 20);
            this.textBoxDisplayOfWeight.TabIndex = 3;
            // 
            // labelWeight
            // 
            this.labelWeight.AutoSize = true;
            this.labelWeight.Location = new System.Drawing.Point(3, 62);
            this.labelWeight.Name = "labelWeight";
            this.labelWeight.Size = new System.Drawing.Size(44, 13);
            this.labelWeight.TabIndex = 5;
            this.labelWeight.Text = "Weight:";
            // 
            // comboBoxFrame
            // 
            this.comboBoxFrame.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.comboBoxFrame.BackColor = SystemColors.Window;
            this.comboBoxFrame.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxFrame.ForeColor = SystemColors.ControlText;
            this.comboBoxFrame.FormattingEnabled = true;
            this.comboBoxFrame.Location = new System.Drawing.Point(81, 5);
            this.comboBoxFrame.Name = "comboBoxFrame";
            this.comboBoxFrame.Size = new System.Drawing.Size(159, 21);
            this.comboBoxFrame.TabIndex = 0;
            this.comboBoxFrame.SelectionChanged += new Action(this.OnFrameSelected);
            // 
            // labelFrame
            // 
            this.labelFrame.AutoSize = true;
            this.labelFrame.BackColor = SystemColors.Control;
            this.labelFrame.ForeColor = SystemColors.ControlText;
            this.labelFrame.Location = new System.Drawing.Point(3, 8);
            this.labelFrame.Name = "labelFrame";
            this.labelFrame.Size = new System.Drawing.Size(38, 13);
            this.labelFrame.TabIndex = 4;
            this.labelFrame.Text = "Setup:";
            // 
            // comboBoxNumberOfBoxes
            // 
            this.comboBoxNumberOfBoxes.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.comboBoxNumberOfBoxes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNumberOfBoxes.FormattingEnabled = true;
            this.comboBoxNumberOfBoxes.Location = new System.Drawing.Point(81, 32);
            this.comboBoxNumberOfBoxes.Name = "comboBoxNumberOfBoxes";
            this.comboBoxNumberOfBoxes.Size = new System.Drawing.Size(64, 21);
            this.comboBoxNumberOfBoxes.TabIndex = 1;
            this.comboBoxNumberOfBoxes.SelectionChanged += new Action(this.OnNumberOfBoxesSelected);
            // 
            // labelNumberOfBoxes
            // 
            this.labelNumberOfBoxes.AutoSize = true;
            this.labelNumberOfBoxes.Location = new System.Drawing.Point(3, 35);
            this.labelNumberOfBoxes.Name = "labelNumberOfBoxes";
            this.labelNumberOfBoxes.Size = new System.Drawing.Size(59, 13);
            this.labelNumberOfBoxes.TabIndex = 1;
            this.labelNumberOfBoxes.Text = "Box Count:";
            // 
            // RiggingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxRigging);
            this.DoubleBuffered = true;
            this.Name = "RiggingControl";
            this.Size = new System.Drawing.Size(257, 529);
            this.groupBoxRigging.ResumeLayout(false);
            this.groupBoxRigging.PerformLayout();
            this.panelContainer.ResumeLayout(false);
            this.panelContainer.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelFrame.ResumeLayout(false);
            this.panelFrame.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
