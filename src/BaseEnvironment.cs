using System;

namespace BrivaTia
{
    /// <summary>
    /// The atmosphere sound travels in: air temperature in degrees Celsius, relative humidity in
    /// percent and static pressure in kPa. The defaults are 20 degrees, 50 % and 101.325 kPa.
    /// </summary>
    public class BaseEnvironment
    {
        public const double DefaultTemperature = 20.0;
        public const double DefaultHumidity = 50.0;
        public const double DefaultPressure = 101.325;

        public BaseEnvironment()
        {
            this.Temperature = DefaultTemperature;
            this.Humidity = DefaultHumidity;
            this.Pressure = DefaultPressure;
        }

        public double Temperature { get; set; }

        public double Humidity { get; set; }

        public double Pressure { get; set; }

        /// <summary>
        /// Speed of sound in m/s at the temperature (the same formula as ArrayFile2.SpeedOfSound).
        /// </summary>
        public double SpeedOfSound
        {
            get { return ArrayFile2.SpeedOfSound(this.Temperature); }
        }
    }
}
