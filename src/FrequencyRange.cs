using System;

namespace BrivaTia
{
    /// <summary>
    /// A frequency range in Hz, such as the evaluation band of a source definition.
    /// </summary>
    public class FrequencyRange
    {
        public FrequencyRange(double low, double high)
        {
        }
    }
}
