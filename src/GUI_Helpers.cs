/*
 * Provides small WinForms user controls that each edit one setting: filter toggles or a bass
 * filter choice, a read-only label, a splay angle and a gain. There is also a helper for parsing
 * numbers typed with either decimal mark. Each editing control keeps its current value in a field
 * and mirrors it into a child check box or CabinetTypeComboBox. The child's change event updates
 * the field again and raises PropertyChanged with a fixed property name, which outside code
 * receives through PropertyChangedEvent. Setters that replace the list of choices rebuild the
 * combo box only when the new list differs from the stored one. NumberParser maps '.' and ',' to
 * the current culture's decimal separator before double.Parse and falls back to a caller-given
 * value on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using S4.Plugin.Interfaces;

namespace BrivaTia
{
    public class FilterSettingControl : UserControl
    {
        /// <summary>
        /// Backing values for the two check boxes, kept equal to their Checked state by the
        /// constructor, the HighBoost and Straight setters and the CheckedChanged handlers.
        /// </summary>
        bool useHighBoost, useStraight;

        /// <summary>
        /// Chooses which child controls are visible and enabled. Toggles shows only the two check
        /// boxes and BassFilter only the combo box. Combined, or any other value, hides all three.
        /// </summary>
        public enum FilterMode
        {
            Toggles = 0,
            BassFilter = 1,
            Combined = 2,
        };     

        FilterMode mode;

        /// <summary>
        /// Private delegate field behind PropertyChangedEvent. It is null until a handler is added,
        /// which is why OnPropertyChanged checks it first.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private System.ComponentModel.IContainer components;

        CheckBox checkBoxHighBoost;
        CheckBox checkBoxStraight;
        CabinetTypeComboBox comboBoxBassFilter;

        /// <summary>
        /// Key and display pairs in the same order as comboBoxBassFilter.Items, so combo index i
        /// maps to entry i here. Item1 is the key that selections are matched against and Item2 is
        /// the text shown.
        /// </summary>
        List<Tuple<string, string>> selectedBassFilterStrings = new List<Tuple<string, string>>();

        public FilterSettingControl(FilterMode bassFilter, bool useHighBoost, bool useStraight, IList<Tuple<string, string>> plainBassFilterStringInvariantStrings, string selectedBassFilterStringInvariantString)
        {
            // The child controls must exist before any of the assignments below touch them.
            this.InitializeComponent();

            this.mode = bassFilter;

            // Setting Checked here raises CheckedChanged when the state actually changes. No
            // handler can be attached to PropertyChangedEvent during construction, so no
            // notification reaches outside code yet.
            if (useHighBoost)
            {
                this.checkBoxHighBoost.Checked = true;
                this.useHighBoost = true;
            }
            else
            {
                this.checkBoxHighBoost.Checked = false;
                this.useHighBoost = false;
            }

            if (useStraight)
            {
                this.checkBoxStraight.Checked = true;
                this.useStraight = true;
            }
            else
            {
                this.checkBoxStraight.Checked = false;
                this.useStraight = false;
            }

            // Fills the combo and the pair list in parallel. If several pairs share the selected
            // key the last one wins, so keys A, B, A with A selected end on index 2.
            for (int i = 0; i < plainBassFilterStringInvariantStrings.Count; i++)
            {
                this.comboBoxBassFilter.Items.Add(plainBassFilterStringInvariantStrings[i].Item2);
                this.selectedBassFilterStrings.Add(plainBassFilterStringInvariantStrings[i]);

                if (plainBassFilterStringInvariantStrings[i].Item1 == selectedBassFilterStringInvariantString)
                {
                    this.comboBoxBassFilter.SelectedIndex = i;
                }
            }

            // When no key matched, the first entry is selected so that a non-empty list starts
            // with a selection.
            if ((this.comboBoxBassFilter.Items.Count > 0) && (this.comboBoxBassFilter.SelectedIndex < 0))
            {
                this.comboBoxBassFilter.SelectedIndex = 0;
            }
      
            // Same visibility table as the type setter. The constructor applies it unconditionally
            // because the setter skips its work when the mode is unchanged.
            if (this.mode == FilterMode.Toggles)
            {
                checkBoxHighBoost.Enabled = true;
                checkBoxHighBoost.Visible = true;

                checkBoxStraight.Enabled = true;
                checkBoxStraight.Visible = true;

                comboBoxBassFilter.Enabled = false;
                comboBoxBassFilter.Visible = false;

            }
            else if (this.mode == FilterMode.BassFilter)
            {
                checkBoxHighBoost.Enabled = false;
                checkBoxHighBoost.Visible = false;

                checkBoxStraight.Enabled = false;
                checkBoxStraight.Visible = false;

                comboBoxBassFilter.Enabled = true;
                comboBoxBassFilter.Visible = true;
            }
            else
            {
                checkBoxHighBoost.Enabled = false;
                checkBoxHighBoost.Visible = false;

                checkBoxStraight.Enabled = false;
                checkBoxStraight.Visible = false;

                comboBoxBassFilter.Enabled = false;
                comboBoxBassFilter.Visible = false;
            }
        }

        /// <summary>
        /// Write-only. Switches the mode and re-applies the visibility table, and does nothing when
        /// the value equals the current mode.
        /// </summary>
        internal FilterMode type
        {
            set
            {
                if (this.mode != value)
                {
                    this.mode = value;

                    if (this.mode == FilterMode.Toggles)
                    {
                        checkBoxHighBoost.Enabled = true;
                        checkBoxHighBoost.Visible = true;

                        checkBoxStraight.Enabled = true;
                        checkBoxStraight.Visible = true;

                        comboBoxBassFilter.Enabled = false;
                        comboBoxBassFilter.Visible = false;
                    }
                    else if (this.mode == FilterMode.BassFilter)
                    {
                        checkBoxHighBoost.Enabled = false;
                        checkBoxHighBoost.Visible = false;

                        checkBoxStraight.Enabled = false;
                        checkBoxStraight.Visible = false;

                        comboBoxBassFilter.Enabled = true;
                        comboBoxBassFilter.Visible = true;
                    }
                    else
                    {
                        checkBoxHighBoost.Enabled = false;
                        checkBoxHighBoost.Visible = false;

                        checkBoxStraight.Enabled = false;
                        checkBoxStraight.Visible = false;

                        comboBoxBassFilter.Enabled = false;
                        comboBoxBassFilter.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// A new value updates the field first and then the check box. The resulting CheckedChanged
        /// handler writes the same value again and raises UseHighBoostFilter, so changes made in
        /// code notify listeners just like clicks. An equal value returns early and raises nothing.
        /// </summary>
        internal bool HighBoost
        {
            set
            {
                if (this.useHighBoost != value)
                {
                    this.useHighBoost = value;

                    this.checkBoxHighBoost.Checked = this.useHighBoost;
                }
            }
            get
            {
                return this.useHighBoost;
            }
        }

        /// <summary>
        /// Same pattern as HighBoost, raising UseStraightFilter on a real change.
        /// </summary>
        internal bool Straight
        {
            set
            {
                if (this.useStraight != value)
                {
                    this.useStraight = value;

                    this.checkBoxStraight.Checked = this.useStraight;
                }
            }
            get
            {
                return this.useStraight;
            }
        }

        /// <summary>
        /// The setter selects by key (Item1); an unknown key leaves the selection as it is, and
        /// with duplicate keys the last match is selected. The getter indexes the pair list with
        /// the combo's SelectedIndex, so an item must be selected; with none (-1) the list access
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        internal string SelectedBassFilter
        {
            set
            {
                for (int i = 0; i < this.selectedBassFilterStrings.Count; i++)
                {
                    if (this.selectedBassFilterStrings[i].Item1 == value)
                    {
                        this.comboBoxBassFilter.SelectedIndex = i;
                    }
                }
            }
            get
            {
                return this.selectedBassFilterStrings[this.comboBoxBassFilter.SelectedIndex].Item1;
            }
        }

        /// <summary>
        /// Write-only. Replaces the available filters only when the count differs or some key at
        /// the same position differs. A change of display text alone, such as (a, "A") to (a,
        /// "Alpha"), keeps the old entries.
        /// </summary>
        internal List<Tuple<string, string>> Filters
        {
            set
            {
                //De-construct list of strings
                bool deconstructBassFilterList = this.selectedBassFilterStrings.Count != value.Count;

                for (int i = 0; i < Math.Min(this.selectedBassFilterStrings.Count, value.Count); i++)
                {
                    if (this.selectedBassFilterStrings[i].Item1 != value[i].Item1)
                    {
                        deconstructBassFilterList = true;
                    }
                }

                if (deconstructBassFilterList == true)
                {
                    // Clearing the combo items also drops its selection, and the selection is not
                    // restored here. SelectedBassFilter therefore has to be set again before its
                    // getter is read.
                    this.selectedBassFilterStrings = new List<Tuple<string, string>>();
                    this.comboBoxBassFilter.Items.Clear();

                    //Re-construct list of strings
                    for (int i = 0; i < value.Count; i++)
                    {
                        this.selectedBassFilterStrings.Add(new Tuple<string, string>(value[i].Item1, value[i].Item2));
                        this.comboBoxBassFilter.Items.Add(value[i].Item2);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps useHighBoost equal to the box state and then notifies. It runs for both user
        /// clicks and the HighBoost setter.
        /// </summary>
        private void checkBoxHighBoost_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxHighBoost.Checked == true)
            {
                this.useHighBoost = true;
            }
            else
            {
                this.useHighBoost = false;
            }


            this.OnPropertyChanged("UseHighBoostFilter");
        }

        private void checkBoxStraight_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxStraight.Checked == true)
            {
                this.useStraight = true;
            }
            else
            {
                this.useStraight = false;
            }


            this.OnPropertyChanged("UseStraightFilter");
        }

        /// <summary>
        /// Each accessor reads the private field and builds a combined or reduced delegate.
        /// Interlocked.CompareExchange stores the new delegate only if the field still holds the
        /// value that was read. If another thread changed the field in between, the loop retries
        /// with the newer value, so concurrent subscriptions are not lost.
        /// </summary>
        internal event System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent
        {
            add
            {
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged2;
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged3 = this.PropertyChanged;
                do
                {
                    PropertyChanged2 = PropertyChanged3;
                    System.ComponentModel.PropertyChangedEventHandler value2 =
                        (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(
                        PropertyChanged2, value);
                    PropertyChanged3 =
                        System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged, value2, PropertyChanged2);
                }
                while (PropertyChanged3 != PropertyChanged2);
            }

            // Delegate.Remove returns null once the last handler is gone, and OnPropertyChanged
            // treats null as no subscribers.
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged2;
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged3 = PropertyChanged;
                do
                {
                    PropertyChanged2 = PropertyChanged3;
                    System.ComponentModel.PropertyChangedEventHandler value2 =
                        (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(PropertyChanged2, value);
                    PropertyChanged3 = System.Threading.Interlocked.CompareExchange(ref PropertyChanged, value2, PropertyChanged2);
                }
                while (PropertyChanged3 != PropertyChanged2);
            }
        }

        /// <summary>
        /// Raises PropertyChanged with this control as sender and the given name as PropertyName,
        /// and does nothing when there are no subscribers.
        /// </summary>
        private void OnPropertyChanged(string requestInvariantText)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(requestInvariantText));
            }
        }

        /// <summary>
        /// Wired to the combo's SelectionChanged action. It only announces the change, because
        /// SelectedBassFilter reads the selected key on demand from the combo's index.
        /// </summary>
        private void comboBoxBassFilter_SelectedIndexChanged()
        {
            this.OnPropertyChanged("SelectedBassFilter");
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The child controls are in Controls and are released by base.Dispose; components is
            // disposed as well when it has been set.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

       
        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxHighBoost = new System.Windows.Forms.CheckBox();
            this.checkBoxStraight = new System.Windows.Forms.CheckBox();
            this.comboBoxBassFilter = new BrivaTia.CabinetTypeComboBox();
            this.SuspendLayout();
            // 
            // checkBoxHighBoost
            // 
            this.checkBoxHighBoost.Location = new System.Drawing.Point(34, 2);
            this.checkBoxHighBoost.Name = "checkBoxHighBoost";
            this.checkBoxHighBoost.Size = new System.Drawing.Size(21, 21);
            this.checkBoxHighBoost.TabIndex = 0;
            this.checkBoxHighBoost.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxHighBoost.UseVisualStyleBackColor = true;
            this.checkBoxHighBoost.CheckedChanged += new System.EventHandler(this.checkBoxHighBoost_CheckedChanged);
            // 
            // checkBoxStraight
            // 
            this.checkBoxStraight.Location = new System.Drawing.Point(93, 2);
            this.checkBoxStraight.Name = "checkBoxStraight";
            this.checkBoxStraight.Size = new System.Drawing.Size(21, 21);
            this.checkBoxStraight.TabIndex = 1;
            this.checkBoxStraight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxStraight.UseVisualStyleBackColor = true;
            this.checkBoxStraight.CheckedChanged += new System.EventHandler(this.checkBoxStraight_CheckedChanged);
            // 
            // comboBoxBassFilter
            // 
            this.comboBoxBassFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBassFilter.FormattingEnabled = true;
            this.comboBoxBassFilter.Location = new System.Drawing.Point(3, 0);
            this.comboBoxBassFilter.Name = "comboBoxBassFilter";
            this.comboBoxBassFilter.Size = new System.Drawing.Size(121, 21);
            this.comboBoxBassFilter.TabIndex = 2;
            this.comboBoxBassFilter.SelectionChanged += new System.Action(this.comboBoxBassFilter_SelectedIndexChanged);
            // 
            // FilterSettingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxBassFilter);
            this.Controls.Add(this.checkBoxStraight);
            this.Controls.Add(this.checkBoxHighBoost);
            this.DoubleBuffered = true;
            this.Name = "FilterSettingControl";
            this.Size = new System.Drawing.Size(160, 24);
            this.ResumeLayout(false);

        }

        #endregion
    }

    /// <summary>
    /// Shows one line of text in a read-only, disabled text box that stretches with the control.
    /// The text can be replaced through LabelText but not read back through it.
    /// </summary>
    public class FrameLabelControl : UserControl
    {
        List<SequenceModel> FSCs;
        SequenceModel FSC;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TextBox textBoxLabel;

        public FrameLabelControl(string labelText)
        {
            this.InitializeComponent();

            this.textBoxLabel.Text = labelText;
        }

        /// <summary>
        /// Write-only. Replaces the shown text directly.
        /// </summary>
        internal string LabelText
        {
            set
            {
                this.textBoxLabel.Text = value;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxLabel = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBoxLabel
            // 
            this.textBoxLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLabel.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxLabel.Enabled = false;
            this.textBoxLabel.Location = new System.Drawing.Point(26, 0);
            this.textBoxLabel.Name = "textBox1";
            this.textBoxLabel.ReadOnly = true;
            this.textBoxLabel.Size = new System.Drawing.Size(134, 20);
            this.textBoxLabel.TabIndex = 0;
            this.textBoxLabel.TabStop = false;
            // 
            // FrameLabelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.textBoxLabel);
            this.DoubleBuffered = true;
            this.Name = "FrameLabelControl";
            this.Size = new System.Drawing.Size(160, 24);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

    /// <summary>
    /// Lets the user pick one named angle from a list. Whenever the choice is set in code it is
    /// snapped to the list entry whose value is nearest.
    /// </summary>
    public class SplayAngleControl : UserControl
    {
        /// <summary>
        /// Choices as (display name, angle value) pairs, where combo item i shows
        /// splayAngles[i].Item1. The constructor keeps the caller's list object, while the Angles
        /// setter stores its own sorted copy.
        /// </summary>
        List<Tuple<string, double>> splayAngles;
        /// <summary>
        /// Current choice. After populateComboBoxSplayAngle or the SelectedSplayAngle setter it
        /// refers to an element of splayAngles. After a user selection it is a new tuple with the
        /// same contents.
        /// </summary>
        Tuple<string, double> selectedSplayAngle;

        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private System.ComponentModel.IContainer components;

        private CabinetTypeComboBox comboBoxSplayAngle;

        public SplayAngleControl(List<Tuple<string, double>> plainSplayAngleInvariantStrings, Tuple<string, double> selectedSplayAngle)
        {
            this.InitializeComponent();
        
            this.splayAngles = plainSplayAngleInvariantStrings;
            this.selectedSplayAngle = selectedSplayAngle;

            // Needs a non-empty list and a non-null selected pair, because the closest-match
            // search dereferences both.
            this.populateComboBoxSplayAngle();
        }

        /// <summary>
        /// Rebuilds the items from splayAngles and reselects the nearest angle. The combo is
        /// disabled when there is at most one choice, since there is nothing to pick.
        /// </summary>
        private void populateComboBoxSplayAngle()
        {
            this.comboBoxSplayAngle.Items.Clear();

            for (int i = 0; i < this.splayAngles.Count; i++)
            {
                this.comboBoxSplayAngle.Items.Add(this.splayAngles[i].Item1);
            }

            this.SelectClosestSplayAngleItem();

            this.comboBoxSplayAngle.Enabled = this.splayAngles.Count > 1;
        }

        /// <summary>
        /// Linear search for the entry whose Item2 is closest to the current Item2. The strict &lt;
        /// keeps the first of equally close entries: with values 0, 5 and 10 and a current value of
        /// 7.5, the distances are 7.5, 2.5 and 2.5, so index 1 (5) is chosen. smallestIndex starts
        /// at 0, so an empty list makes the indexing below throw.
        /// </summary>
        private void SelectClosestSplayAngleItem()
        {
            double smallestAbsDiff = double.MaxValue;
            int smallestIndex = 0;

            for (int iSplayAngle = 0; iSplayAngle < this.splayAngles.Count; iSplayAngle++)
            {
                if (Math.Abs(this.selectedSplayAngle.Item2 - this.splayAngles[iSplayAngle].Item2) < smallestAbsDiff)
                {
                    smallestAbsDiff = Math.Abs(this.selectedSplayAngle.Item2 - this.splayAngles[iSplayAngle].Item2);

                    smallestIndex = iSplayAngle;
                }
            }

            // The requested pair is replaced by the list entry itself, so the stored name matches
            // a combo item.
            this.selectedSplayAngle = this.splayAngles[smallestIndex];

            this.comboBoxSplayAngle.SelectedIndex = smallestIndex;
        }

        /// <summary>
        /// Orders pairs by ascending Item2 for List.Sort, and the names play no part. Equal angles
        /// with different names compare as equal, and List.Sort is not stable, so their relative
        /// order is not fixed.
        /// </summary>
        private int plainSplayAngleInvariantStrings_Tuple_CompareFunction(Tuple<string, double> x, Tuple<string, double> y)
        {
            if (x.Item2 < y.Item2)
            {
                return -1;
            }
            else if (x.Item2 == y.Item2)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Looks for the pair whose name equals the selected item text. On duplicate names the last
        /// match wins, and with no match the previous choice stays. The notification is raised in
        /// either case.
        /// </summary>
        private void comboBoxSplayAngle_SelectedIndexChanged()
        {
            for (int i = 0; i < this.splayAngles.Count; i++)
            {
                if (this.splayAngles[i].Item1 == (string)this.comboBoxSplayAngle.SelectedItem)
                {
                    this.selectedSplayAngle = new Tuple<string, double>(this.splayAngles[i].Item1, this.splayAngles[i].Item2);
                }
            }

            this.OnPropertyChanged("SplayAngleRad");
        }

        /// <summary>
        /// The setter ignores a pair equal in both name and value to the current one. Otherwise it
        /// stores a copy and snaps it to the nearest listed angle. For example, 12 among entries 10
        /// and 15 becomes the 10 entry, whatever name was passed.
        /// </summary>
        internal Tuple<string, double> SelectedSplayAngle
        {
            set
            {
                if ((this.selectedSplayAngle.Item1 != value.Item1) || (this.selectedSplayAngle.Item2 != value.Item2))
                {
                    this.selectedSplayAngle = new Tuple<string, double>(value.Item1, value.Item2);

                    this.SelectClosestSplayAngleItem();
                }
            }
            get
            {
                return this.selectedSplayAngle;
            }
        }

        /// <summary>
        /// Write-only; takes a new set of choices. value is enumerated twice, once for the unsorted
        /// comparison list and once for the sorted copy, so it must yield the same items both
        /// times.
        /// </summary>
        internal IEnumerable<Tuple<string, double>> Angles
        {
            set
            {
                List<Tuple<string, double>> newSplayAngles = value.ToList();
                List<Tuple<string, double>> sortedNewSplayAngles = new List<Tuple<string, double>>(value);

                sortedNewSplayAngles.Sort(this.plainSplayAngleInvariantStrings_Tuple_CompareFunction);

                // Repopulates when the count changes or any position holds a different object.
                // Tuple has no == overload, so this compares references, and it compares the
                // unsorted input against the stored sorted list. New tuple objects with equal
                // contents, or the same objects in another order, therefore also trigger a
                // rebuild.
                bool populateComboBox = newSplayAngles.Count != this.splayAngles.Count;

                for (int i = 0; i < Math.Min(newSplayAngles.Count, this.splayAngles.Count); i++)
                {
                    Tuple<string, double> sortedNewSplayAngle = newSplayAngles[i];
                    Tuple<string, double> splayAngle = this.splayAngles[i];

                    if (sortedNewSplayAngle != splayAngle)
                    {
                        populateComboBox = true;

                        break;
                    }
                }

                if (populateComboBox == true)
                {
                    // The sorted copy is stored, so combo entries appear in ascending angle order.
                    // The current choice is then re-snapped to the nearest value in the new list.
                    this.splayAngles = sortedNewSplayAngles;

                    this.populateComboBoxSplayAngle();
                }
            }
        }

        internal event System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent
        {
            add
            {
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged2;
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged3 = this.PropertyChanged;
                do
                {
                    PropertyChanged2 = PropertyChanged3;
                    System.ComponentModel.PropertyChangedEventHandler value2 =
                        (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(
                        PropertyChanged2, value);
                    PropertyChanged3 =
                        System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged, value2, PropertyChanged2);
                }
                while (PropertyChanged3 != PropertyChanged2);
            }

            remove
            {
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged2;
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged3 = PropertyChanged;
                do
                {
                    PropertyChanged2 = PropertyChanged3;
                    System.ComponentModel.PropertyChangedEventHandler value2 =
                        (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(PropertyChanged2, value);
                    PropertyChanged3 = System.Threading.Interlocked.CompareExchange(ref PropertyChanged, value2, PropertyChanged2);
                }
                while (PropertyChanged3 != PropertyChanged2);
            }
        }

        private void OnPropertyChanged(string requestInvariantText)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(requestInvariantText));
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBoxSplayAngle = new BrivaTia.CabinetTypeComboBox();
            this.SuspendLayout();
            // 
            // comboBoxSplayAngle
            // 
            this.comboBoxSplayAngle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSplayAngle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSplayAngle.FormattingEnabled = true;
            this.comboBoxSplayAngle.Location = new System.Drawing.Point(0, 0);
            this.comboBoxSplayAngle.Name = "angleComboBox";
            this.comboBoxSplayAngle.Size = new System.Drawing.Size(98, 21);
            this.comboBoxSplayAngle.TabIndex = 0;
            this.comboBoxSplayAngle.SelectionChanged += new System.Action(this.comboBoxSplayAngle_SelectedIndexChanged);
            // 
            // SplayAngleControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.comboBoxSplayAngle);
            this.Name = "SplayAngleControl";
            this.Size = new System.Drawing.Size(98, 24);
            this.ResumeLayout(false);
        }

        #endregion

      
    }

    /// <summary>
    /// Lets the user pick one gain from a list of numbers, shown in their default string form, and
    /// keeps the chosen value in selectedGain.
    /// </summary>
    public class GainControl : UserControl
    {
        /// <summary>
        /// The caller's list, stored by reference in the constructor and in the Gains setter; combo
        /// item i is gains[i].
        /// </summary>
        List<double> gains;
        double selectedGain;

        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private System.ComponentModel.IContainer components;

        private CabinetTypeComboBox comboBoxGain;

        public GainControl(List<double> plainGainStrings, double selectedGain)
        {
            this.InitializeComponent();

            this.gains = plainGainStrings;
            this.selectedGain = selectedGain;

            this.populateComboBoxGain();
        }

        /// <summary>
        /// Maps the combo index back into the list. This relies on a selection existing, because
        /// index -1 would throw.
        /// </summary>
        private void comboBoxGain_SelectedIndexChanged()
        {
            this.selectedGain = this.gains[this.comboBoxGain.SelectedIndex];

            this.OnPropertyChanged("Gain");
        }

        /// <summary>
        /// Clears and refills the combo and reselects the current gain by exact value. The combo is
        /// disabled when there is at most one choice.
        /// </summary>
        private void populateComboBoxGain()
        {
            this.comboBoxGain.Items.Clear();

            for (int i = 0; i < this.gains.Count; i++)
            {
                this.comboBoxGain.Items.Add(this.gains[i]);
            }

            this.setSelectComboBoxGain();

            this.comboBoxGain.Enabled = this.gains.Count > 1;
        }

        /// <summary>
        /// Setting a different value reselects it in the combo; an equal value does nothing.
        /// </summary>
        internal double gain
        {
            set
            {
                if (this.selectedGain != value)
                {
                    this.selectedGain = value;

                    this.setSelectComboBoxGain();
                }
            }
            get
            {
                return this.selectedGain;
            }
        }

        /// <summary>
        /// Uses exact double equality, and the last match wins. With no match the index stays -1,
        /// which clears the combo's selection while selectedGain keeps the unmatched value. For
        /// gains 0, 3 and 6, a selected 3.0 gives index 1 and a selected 2.9 gives -1.
        /// </summary>
        private void setSelectComboBoxGain()
        {
            int selectedIndex = -1;

            for (int i = 0; i < this.gains.Count; i++)
            {
                if ((this.gains[i] == this.selectedGain))
                {
                    selectedIndex = i;
                }
            }

            this.comboBoxGain.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Rebuilds only when the count or some element differs by exact comparison, and stops at
        /// the first difference. For example, [0, 3, 6] replaced by [0, 3, 6] is a no-op, while [0,
        /// 3, 9] rebuilds.
        /// </summary>
        internal List<double> Gains
        {
            set
            {
                bool populateComboBoxGain = this.gains.Count != value.Count;

                for (int i = 0; i < Math.Min(this.gains.Count, value.Count); i++)
                {
                    if (this.gains[i] != value[i])
                    {
                        populateComboBoxGain = true;

                        break;
                    }
                }

                if (populateComboBoxGain == true)
                {
                    this.gains = value;

                    this.populateComboBoxGain();
                }
            }
        }

        /// <summary>
        /// Same retrying CompareExchange subscribe and unsubscribe loop as in the other controls.
        /// </summary>
        internal event System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent
        {
            add
            {
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged2;
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged3 = this.PropertyChanged;
                do
                {
                    PropertyChanged2 = PropertyChanged3;
                    System.ComponentModel.PropertyChangedEventHandler value2 =
                        (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(
                        PropertyChanged2, value);
                    PropertyChanged3 =
                        System.Threading.Interlocked.CompareExchange(ref this.PropertyChanged, value2, PropertyChanged2);
                }
                while (PropertyChanged3 != PropertyChanged2);
            }

            remove
            {
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged2;
                System.ComponentModel.PropertyChangedEventHandler PropertyChanged3 = PropertyChanged;
                do
                {
                    PropertyChanged2 = PropertyChanged3;
                    System.ComponentModel.PropertyChangedEventHandler value2 =
                        (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(PropertyChanged2, value);
                    PropertyChanged3 = System.Threading.Interlocked.CompareExchange(ref PropertyChanged, value2, PropertyChanged2);
                }
                while (PropertyChanged3 != PropertyChanged2);
            }
        }

        private void OnPropertyChanged(string requestInvariantText)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(requestInvariantText));
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBoxGain = new BrivaTia.CabinetTypeComboBox();
            this.SuspendLayout();
            // 
            // comboBoxGain
            // 
            this.comboBoxGain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxGain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxGain.FormattingEnabled = true;
            this.comboBoxGain.Location = new System.Drawing.Point(0, 0);
            this.comboBoxGain.Name = "gainComboBox";
            this.comboBoxGain.Size = new System.Drawing.Size(98, 21);
            this.comboBoxGain.TabIndex = 0;
            this.comboBoxGain.SelectionChanged += new System.Action(this.comboBoxGain_SelectedIndexChanged);
            // 
            // GainControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.comboBoxGain);
            this.DoubleBuffered = true;
            this.Name = "GainControl";
            this.Size = new System.Drawing.Size(98, 24);
            this.ResumeLayout(false);
        }

        #endregion
    }

    /// <summary>
    /// Parses typed numbers that may use either '.' or ',' as the decimal mark, interpreted in the
    /// current thread culture.
    /// </summary>
    internal class NumberParser
    {
        /// <summary>
        /// Returns the parsed number, or onFailureReturnValue for any input double.Parse rejects,
        /// including null or empty text, because every exception is caught.
        /// </summary>
        internal static double ParseOrDefault(string s, double onFailureReturnValue)
        {
            try
            {
                return double.Parse(NormalizeDecimal(s));
            }
            catch
            {
                return onFailureReturnValue;
            }
        }

        /// <summary>
        /// Like ParseOrDefault, but both the parsed value and the fallback are limited to [min,
        /// max]. With min 0 and max 10, "12" gives 10, and "abc" with fallback -1 gives 0. If min
        /// exceeds max, the outer Math.Min returns max.
        /// </summary>
        internal static double ParseClamped(string s, double onFailureReturnValue, double min, double max)
        {
            try
            {
                return Math.Min(Math.Max(double.Parse(NormalizeDecimal(s)), min), max);
            }
            catch
            {
                return Math.Min(Math.Max(onFailureReturnValue, min), max);
            }
        }

        /// <summary>
        /// Rewrites both '.' and ',' to the current culture's decimal separator, so either mark is
        /// accepted. With ',' as separator "3.5" becomes "3,5", and with '.' "3,5" becomes "3.5".
        /// Grouping marks are rewritten too, so "1,234.5" becomes "1.234.5" under '.', and
        /// double.Parse then rejects it.
        /// </summary>
        internal static string NormalizeDecimal(string s)
        {
            try
            {
                string separatorToUse = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                // Each replacement is skipped when that mark already is the separator, so the
                // separator itself is left untouched.
                if (!separatorToUse.Equals("."))
                {
                    s = s.Replace(".", separatorToUse);
                }

                if (!separatorToUse.Equals(","))
                {
                    s = s.Replace(",", separatorToUse);
                }
            }
            catch
            { }

            // A null input makes Replace throw, and the exception is swallowed, so null is
            // returned. The callers' double.Parse then rejects it and they return their fallback.
            return s;
        }
    }
}
