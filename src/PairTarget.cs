namespace BrivaTia
{
    /// <summary>
    /// Target handed to IPairHandler.HandlePair together with the graphics to draw on. Nothing in
    /// the code reads a member of it.
    /// </summary>
    public class PairTarget
    {
    }
}
