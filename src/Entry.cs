namespace BrivaTia
{
    /// <summary>
    /// One section of a box type as the host sees it, with its index in the box.
    /// </summary>
    public class Entry
    {
        private readonly int index;
        private readonly Panel2 section;

        internal Entry(int index, Panel2 section)
        {
            this.index = index;
            this.section = section;
        }
    }
}
