/*
 * Panel that skips background painting by leaving OnPaintBackground empty.
 */
using System.Windows.Forms;

namespace BrivaTia
{
	public class TransparentPanel : global::System.Windows.Forms.Panel
	{
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
	}
}
