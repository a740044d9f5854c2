namespace BrivaTia
{
    /// <summary>
    /// What IVisitor.VisitThird makes of a library item.
    /// </summary>
    public class SessionWriter
    {
    }
}
