using System;

namespace BrivaTia
{
    /// <summary>
    /// Conversions between linearly spaced measurement data (SpectrumReader) and the band
    /// responses of the library (Waveform, ImpedanceModel).
    /// </summary>
    public static class SeriesLoader
    {
        /// <summary>
        /// Makes sure the reader holds a spectrum: time data is replaced by its transform.
        /// </summary>
        public static Direction EnsureSpectrum(ref SpectrumReader reader, out LoadDetails details)
        {
            if (reader == null)
            {
                details = LoadDetails.Failure("No data loaded.");
                return details.Result;
            }
            if (reader.Count == 0)
            {
                details = LoadDetails.Failure("The loaded data is empty.");
                return details.Result;
            }
            reader = reader.ToSpectrum();
            details = LoadDetails.Success();
            return details.Result;
        }

        /// <summary>
        /// Samples a band response onto count linearly spaced points; initialValue is the sample
        /// rate. For frequency data the points run from 0 Hz to half the sample rate and hold real
        /// and imaginary parts (points outside the bands are 0); for time data the result is the
        /// impulse response of count samples.
        /// </summary>
        public static Direction SampleResponse(Waveform response, bool timeDomain, int count, double initialValue, out SpectrumReader result, out LoadDetails details)
        {
            result = null;
            if (response == null || count < 2)
            {
                details = LoadDetails.Failure("At least two data points are required.");
                return details.Result;
            }
            if (!(initialValue > 0))
            {
                details = LoadDetails.Failure("The sample rate must be positive.");
                return details.Result;
            }
            Spectrum bands = response.Settings;
            double lowest = bands.LowerEdge(0);
            double highest = bands.UpperEdge(bands.Count - 1);
            int points = timeDomain ? count / 2 + 1 : count;
            double start = 0;
            double step = timeDomain ? initialValue / count : 0.5 * initialValue / (count - 1);
            double[] real = new double[points];
            double[] imaginary = new double[points];
            for (int k = 0; k < points; k++)
            {
                double frequency = start + k * step;
                if (frequency < lowest || frequency > highest || frequency <= 0)
                {
                    continue;
                }
                double level;
                double phase;
                response.Project(Scaling.ToPosition(frequency), out level, out phase);
                double amplitude = DecibelMath.AmplitudeFromDb(level);
                phase = phase - 2 * Math.PI * frequency * response.Delay;
                real[k] = amplitude * Math.Cos(phase);
                imaginary[k] = amplitude * Math.Sin(phase);
            }
            if (!timeDomain)
            {
                result = new SpectrumReader(SpectrumReader.SampleLayout.Paired, false, real, imaginary, true);
                result.SampleRate = initialValue;
                details = LoadDetails.Success();
                return details.Result;
            }
            // Hermitian completion of the one-sided spectrum, then the inverse transform.
            double[] re = new double[count];
            double[] im = new double[count];
            for (int k = 0; k < points && k < count; k++)
            {
                re[k] = real[k];
                im[k] = imaginary[k];
                if (k > 0 && count - k > k)
                {
                    re[count - k] = real[k];
                    im[count - k] = -imaginary[k];
                }
            }
            SpectrumReader.Transform(re, im, true);
            for (int t = 0; t < count; t++)
            {
                re[t] = re[t] / count;
            }
            result = new SpectrumReader(SpectrumReader.SampleLayout.RealOnly, true, re, null, count % 2 == 0);
            result.SampleRate = initialValue;
            details = LoadDetails.Success();
            return details.Result;
        }

        /// <summary>
        /// Averages the reader's spectrum into the high-resolution bands between lowFrequency and
        /// highFrequency (0 means no limit), taking out the delay.
        /// </summary>
        public static Direction AverageToWaveform(SpectrumReader reader, double lowFrequency, double highFrequency, out Waveform result, out LoadDetails details)
        {
            result = null;
            double[] powers;
            double[] phases;
            double step;
            if (!Prepare(reader, out powers, out phases, out step, out details))
            {
                return details.Result;
            }
            Spectrum bands = Limit(Catalog.Get(Catalog.CatalogKind.Hann), lowFrequency, highFrequency > 0 ? highFrequency : 0.5 * reader.SampleRate);
            if (bands == null)
            {
                details = LoadDetails.Failure("No band lies inside the frequency range.");
                return details.Result;
            }
            result = new Waveform(bands);
            result.ProcessSpectrum(powers, phases, step, true, bands.Clone());
            details = LoadDetails.Success();
            return details.Result;
        }

        /// <summary>
        /// Averages the reader's complex impedance into the high-resolution bands.
        /// </summary>
        public static Direction AverageToImpedance(SpectrumReader reader, out ImpedanceModel result, out LoadDetails details)
        {
            result = null;
            double[] powers;
            double[] phases;
            double step;
            if (!Prepare(reader, out powers, out phases, out step, out details))
            {
                return details.Result;
            }
            Spectrum bands = Limit(Catalog.Get(Catalog.CatalogKind.Hann), 0, 0.5 * reader.SampleRate);
            if (bands == null)
            {
                details = LoadDetails.Failure("No band lies inside the frequency range.");
                return details.Result;
            }
            result = new ImpedanceModel(bands);
            result.ProcessSpectrum(powers, phases, step, false, bands.Clone());
            details = LoadDetails.Success();
            return details.Result;
        }

        private static bool Prepare(SpectrumReader reader, out double[] powers, out double[] phases, out double step, out LoadDetails details)
        {
            powers = null;
            phases = null;
            step = 0;
            if (reader == null || reader.Count < 2 || !(reader.SampleRate > 0))
            {
                details = LoadDetails.Failure("The data needs at least two points and a positive sample rate.");
                return false;
            }
            reader.GetPowersAndPhases(out powers, out phases);
            // A stored spectrum runs up to half the rate; n time samples give n / 2 + 1 bins at
            // multiples of rate / n.
            step = powers.Length == reader.Count ? reader.SampleRate / 2.0 / (powers.Length - 1) : reader.SampleRate / reader.Count;
            details = LoadDetails.Success();
            return true;
        }

        // The bands of spectrum whose centres lie inside lowFrequency..highFrequency, or null.
        private static Spectrum Limit(Spectrum spectrum, double lowFrequency, double highFrequency)
        {
            int first = 0;
            int last = spectrum.Count - 1;
            while (first <= last && spectrum.BandFrequency(first) < lowFrequency)
            {
                first++;
            }
            while (last >= first && spectrum.BandFrequency(last) > highFrequency)
            {
                last--;
            }
            if (last < first)
            {
                return null;
            }
            return new Spectrum(spectrum.BandFrequency(first), spectrum.Resolution, last - first + 1);
        }
    }
}
