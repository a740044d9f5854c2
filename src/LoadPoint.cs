namespace BrivaTia
{
    /// <summary>
    /// One pin point of a frame: a is its index in the frame's pin point list (-1 marks a pin
    /// point that is not set), b its label and c its position in frame coordinates.
    /// </summary>
    public class LoadPoint
    {
        public readonly int Index;
        public readonly string Label;
        public readonly PositionVector Position;

        public LoadPoint(int index, string label, PositionVector position)
        {
            this.Index = index;
            this.Label = label;
            this.Position = position;
        }
    }
}
