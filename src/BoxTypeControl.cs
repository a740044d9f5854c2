/*
 * Shows one row of a box list: a label with the one-based position and a drop-down of band labels.
 * PopulateBoxTypes fills the drop-down from boxTypes, and UpdateSelection selects the entry whose
 * Name matches the current band. A user pick goes from the combo box's SelectionChanged to
 * OnCabinetTypeSelected, which stores the band at that index and raises PropertyChanged named
 * BoxTypeKey. Code-driven selection uses the combo box's SelectedIndex setter, which does not
 * raise SelectionChanged again.
 */
namespace BrivaTia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class BoxTypeControl : UserControl
    {
        #region Fields

        private List<IBand> boxTypes;

        private IBand selectedBoxType;

        private IContainer components;

        private CabinetTypeComboBox cabinetTypeComboBox;

        private System.Windows.Forms.Label labelBoxIndex;

        private event PropertyChangedEventHandler propertyChanged;

        #endregion Fields

        #region Constructors and Destructors

        public BoxTypeControl(
            int index, List<IBand> boxTypes, IBand selectedBoxType)
            : base()
        {
            this.InitializeComponent();
            this.boxTypes = boxTypes;
            this.selectedBoxType = selectedBoxType;
            // The index is zero-based, so index 0 is shown as "1:".
            this.labelBoxIndex.Text = (index + 1) + ":";
            this.PopulateBoxTypes();
        }

        #endregion Constructors and Destructors

        #region Events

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

        #endregion Events

        #region Public Properties

        internal IBand SelectedBoxType
        {
            get
            {
                return this.selectedBoxType;
            }

            set
            {
                // This is a reference comparison, so assigning the same band again leaves the
                // drop-down untouched.
                if (this.selectedBoxType != value)
                {
                    this.selectedBoxType = value;
                    this.UpdateSelection();
                }
            }
        }

        internal List<IBand> BoxTypes
        {
            set
            {
                // The list is refilled only when the count differs or some position holds a
                // different reference, so an equal list keeps the current items and selection.
                // Example: old [A, B] and new [A, C] differ at index 1, so the list is refilled.
                if (this.boxTypes.Count != value.Count || this.boxTypes.Where((boxType, index) => boxType != value[index]).Any())
                {
                    this.boxTypes = value;
                    this.PopulateBoxTypes();
                }
            }
        }

        #endregion Public Properties

        #region Methods

        private void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void OnCabinetTypeSelected()
        {
            // This relies on the drop-down items being in the same order as boxTypes, which
            // PopulateBoxTypes keeps.
            this.selectedBoxType = this.boxTypes[this.cabinetTypeComboBox.SelectedIndex];
            this.OnPropertyChanged("BoxTypeKey");
        }

        private void PopulateBoxTypes()
        {
            this.cabinetTypeComboBox.Items.Clear();
            for (int i = 0; i < this.boxTypes.Count; i++)
            {
                this.cabinetTypeComboBox.Items.Add(this.boxTypes[i].Label);
            }

            this.UpdateSelection();
            // With zero or one band there is nothing to choose, so the drop-down is disabled.
            this.cabinetTypeComboBox.Enabled = this.boxTypes.Count > 1;
        }

        private void UpdateSelection()
        {
            int selectedIndex = -1;
            for (int i = 0; i < this.boxTypes.Count; i++)
            {
                // The match is by Name, not by reference, so a band with the same name in a newly
                // supplied list is still found. If several share the name, the last one wins. With
                // no match the index stays -1, which clears the selection.
                if (this.boxTypes[i].Name == this.selectedBoxType.Name)
                {
                    selectedIndex = i;
                }
            }

            this.cabinetTypeComboBox.SelectedIndex = selectedIndex;
        }

        private void InitializeComponent()
        {
            this.cabinetTypeComboBox = new CabinetTypeComboBox();
            this.labelBoxIndex = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // cabinetTypeComboBox
            this.cabinetTypeComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.cabinetTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cabinetTypeComboBox.FormattingEnabled = true;
            this.cabinetTypeComboBox.Location = new System.Drawing.Point(26, 0);
            this.cabinetTypeComboBox.Name = "cabinetTypeComboBox";
            this.cabinetTypeComboBox.Size = new System.Drawing.Size(134, 21);
            this.cabinetTypeComboBox.TabIndex = 0;
            this.cabinetTypeComboBox.SelectionChanged += new System.Action(this.OnCabinetTypeSelected);

            // labelBoxIndex
            this.labelBoxIndex.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.labelBoxIndex.AutoSize = true;
            this.labelBoxIndex.Location = new System.Drawing.Point(4, 3);
            this.labelBoxIndex.Name = "labelBoxIndex";
            this.labelBoxIndex.Size = new System.Drawing.Size(16, 13);
            this.labelBoxIndex.TabIndex = 1;
            this.labelBoxIndex.Text = "1:";

            // BoxTypeControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.labelBoxIndex);
            this.Controls.Add(this.cabinetTypeComboBox);
            this.DoubleBuffered = true;
            this.Name = "BoxTypeControl";
            this.Size = new System.Drawing.Size(160, 24);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Methods
    }
}
