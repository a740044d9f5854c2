using System;

namespace BrivaTia
{
    /// <summary>
    /// The logarithmic frequency axis a band layout sits on: the frequency of its first band and
    /// the number of bands per octave. A position on the axis is counted in octaves relative to
    /// 1 kHz, so one band step is 1 / Resolution.
    /// </summary>
    public class Scaling
    {
        public const double ReferenceFrequency = 1000.0;

        protected double startFrequency;
        protected double resolution;

        protected Scaling()
        {
            this.startFrequency = ReferenceFrequency;
            this.resolution = 1.0;
        }

        protected Scaling(double startFrequency, double resolution)
        {
            if (startFrequency <= 0)
            {
                throw new ArgumentOutOfRangeException("startFrequency");
            }
            if (resolution <= 0)
            {
                throw new ArgumentOutOfRangeException("resolution");
            }
            this.startFrequency = startFrequency;
            this.resolution = resolution;
        }

        /// <summary>
        /// Frequency in Hz of the first band's centre.
        /// </summary>
        public double StartFrequency
        {
            get { return this.startFrequency; }
        }

        /// <summary>
        /// Bands per octave (1 = octave, 3 = third octave).
        /// </summary>
        public double Resolution
        {
            get { return this.resolution; }
        }

        /// <summary>
        /// Frequency in Hz to position (octaves re 1 kHz).
        /// </summary>
        public static double ToPosition(double frequency)
        {
            return Math.Log(frequency / ReferenceFrequency, 2.0);
        }

        /// <summary>
        /// Position (octaves re 1 kHz) to frequency in Hz.
        /// </summary>
        public static double ToHertz(double position)
        {
            return ReferenceFrequency * Math.Pow(2.0, position);
        }
    }
}
