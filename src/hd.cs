using System;

namespace BrivaTia
{
    /// <summary>
    /// A frequency range in Hz, such as the evaluation band of a source definition.
    /// </summary>
    public class hd
    {
        private readonly double low;
        private readonly double high;

        public hd(double low, double high)
        {
            this.low = low;
            this.high = high;
        }

        public double Low
        {
            get { return this.low; }
        }

        public double High
        {
            get { return this.high; }
        }

        public bool Contains(double frequency)
        {
            return frequency >= this.low && frequency <= this.high;
        }
    }
}
