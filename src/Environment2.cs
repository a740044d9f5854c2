using System;

namespace BrivaTia
{
    /// <summary>
    /// Propagation conditions on a band layout. As gain controls: LowGain is the air temperature
    /// in degrees Celsius, MidGain the relative humidity in percent (used for air absorption),
    /// HighGain the static pressure in kPa, MasterGain the speed of sound in m/s, and
    /// GetGainAt(i) the wave number 2*pi*f/c of band i in rad/m.
    /// </summary>
    public class Environment2 : IExtendedGainControls
    {
        private readonly BaseEnvironment atmosphere;
        private readonly Spectrum spectrum;
        private double[] waveNumbers;

        public Environment2(BaseEnvironment atmosphere, Spectrum spectrum)
        {
            this.atmosphere = atmosphere ?? new BaseEnvironment();
            this.spectrum = spectrum;
        }

        public double LowGain
        {
            get { return this.atmosphere.Temperature; }
            set
            {
                this.atmosphere.Temperature = value;
                this.waveNumbers = null;
            }
        }

        public double MidGain
        {
            get { return this.atmosphere.Humidity; }
            set { this.atmosphere.Humidity = value; }
        }

        public double HighGain
        {
            get { return this.atmosphere.Pressure; }
            set { this.atmosphere.Pressure = value; }
        }

        public double MasterGain
        {
            get { return this.atmosphere.SpeedOfSound; }
        }

        public double GetGainAt(int index)
        {
            if (this.waveNumbers == null)
            {
                double[] frequencies = this.spectrum.GetFrequencies();
                double speed = this.MasterGain;
                double[] numbers = new double[frequencies.Length];
                for (int i = 0; i < frequencies.Length; i++)
                {
                    numbers[i] = 2.0 * Math.PI * frequencies[i] / speed;
                }
                this.waveNumbers = numbers;
            }
            return this.waveNumbers[index];
        }
    }
}
