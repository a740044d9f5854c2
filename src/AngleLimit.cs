namespace BrivaTia
{
    /// <summary>
    /// A limit that a library may or may not define: ea tells whether it is set, dz holds its
    /// value.
    /// </summary>
    public class AngleLimit
    {
        public readonly bool IsSet;
        public readonly double Value;

        public AngleLimit(bool isSet, double value)
        {
            this.IsSet = isSet;
            this.Value = value;
        }
    }
}
