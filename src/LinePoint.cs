namespace BrivaTia
{
    /// <summary>
    /// An end point of a line drawn through IGraphics.DrawLine.
    /// </summary>
    public class LinePoint
    {
    }
}
