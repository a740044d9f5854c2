/*
 * Adds a SelectionChanged event to the standard combo box that fires only when the selected index
 * differs from the last recorded one. The SelectedIndex setter records the new value before
 * applying it, so code-driven changes through that property do not fire it. SetSelectedIndex skips
 * the record, so a real change made through it does fire the event.
 */
namespace BrivaTia
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    internal class CabinetTypeComboBox : ComboBox
    {
        #region Fields

        private int lastSelectedIndex = -1;

        #endregion Fields

        #region Constructors and Destructors

        public CabinetTypeComboBox()
            : base()
        {
            this.Resize += this.HandleResize;

            // Necessary because use a custom event for SelectedIndexChanged
            this.SelectedIndexChanged += this.HandleSelectedIndexChanged;
        }

        #endregion Constructors and Destructors

        #region Public Properties

        public override int SelectedIndex
        {
            get
            {
                return base.SelectedIndex;
            }

            set
            {
                this.lastSelectedIndex = value;
                base.SelectedIndex = value;
            }
        }

        #endregion Public Properties

        #region Events

        [Browsable(true)]
        public event Action SelectionChanged;

        #endregion Events

        #region Methods

        private void HandleSelectedIndexChanged(object sender, EventArgs e)
        {
            // Example: after SelectedIndex = 2 the record is already 2, so the base event that
            // follows is ignored.
            if (this.lastSelectedIndex != this.SelectedIndex)
            {
                this.lastSelectedIndex = this.SelectedIndex;
                ChangeNotifier.UseAction(this.SelectionChanged);
            }
        }

        private void HandleResize(object sender, EventArgs e)
        {
            // Forces a full repaint after each resize.
            this.Invalidate();
        }

        public void SetSelectedIndex(int index)
        {
            base.SelectedIndex = index;
        }

        #endregion Methods
    }
}
