namespace BrivaTia
{
    /// <summary>
    /// What IVisitor.VisitFirst makes of a library item.
    /// </summary>
    public class SessionReader
    {
    }
}
