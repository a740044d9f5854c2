using System;

namespace BrivaTia
{
    /// <summary>
    /// A complex value given as real and imaginary part, read back in polar form: the
    /// magnitude, the phase in -pi..pi and the level 20*log10(magnitude) in dB.
    /// </summary>
    public class Complex2
    {
        private readonly double real;
        private readonly double imaginary;

        public Complex2(double real, double imaginary)
        {
            this.real = real;
            this.imaginary = imaginary;
        }

        /// <summary>
        /// Magnitude.
        /// </summary>
        public double Magnitude
        {
            get { return Math.Sqrt(this.real * this.real + this.imaginary * this.imaginary); }
        }

        /// <summary>
        /// Phase in radians; a negative real value gives pi.
        /// </summary>
        public double Phase
        {
            get { return Math.Atan2(this.imaginary, this.real); }
        }

        /// <summary>
        /// Level in dB; a zero value gives negative infinity.
        /// </summary>
        public double Level
        {
            get { return 20.0 * Math.Log10(this.Magnitude); }
        }
    }
}
