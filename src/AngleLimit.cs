namespace BrivaTia
{
    /// <summary>
    /// A limit that a library may or may not define: ea tells whether it is set, dz holds its
    /// value.
    /// </summary>
    public class AngleLimit
    {
        public readonly bool ea;
        public readonly double dz;

        public AngleLimit(bool isSet, double value)
        {
            this.ea = isSet;
            this.dz = value;
        }
    }
}
