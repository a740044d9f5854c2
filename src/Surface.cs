namespace BrivaTia
{
	/// <summary>
	/// Drawing style handed to the Surface forms of IGraphics (the Pen forms take a
	/// System.Drawing.Pen instead).
	/// </summary>
	public class Surface
	{
	}
}
