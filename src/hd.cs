using System;

namespace BrivaTia
{
    /// <summary>
    /// A frequency range in Hz, such as the evaluation band of a source definition.
    /// </summary>
    public class hd
    {
        public hd(double low, double high)
        {
        }
    }
}
