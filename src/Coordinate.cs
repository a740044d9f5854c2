namespace BrivaTia
{
    /// <summary>
    /// A receiving connection of a library as the host sees it: a connector that takes a lower
    /// box under an upper box or frame at the splay angles of its table.
    /// </summary>
    public class Coordinate
    {
        private readonly LookupTable connector;

        internal Coordinate(LookupTable connector)
        {
            this.connector = connector;
        }
    }
}
