using System.Windows.Forms;

namespace BrivaTia {
    public class BufferedTablePanel : TableLayoutPanel {
        public BufferedTablePanel() : base() {
            // Drawing goes through an off-screen buffer, which reduces visible flicker during
            // redraws.
            this.DoubleBuffered = true;
        }
    }
}
