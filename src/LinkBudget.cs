/*
 * Turns per-band levels in decibels into one weighted score between 0 and 1. Levels are mapped to
 * probability-like factors, which scale the rows of a 7×14 matrix of per-octave ratios. The matrix
 * values are then mapped to clipped log-odds, averaged per row and combined with the weight set
 * chosen by ErrorModel. ComputeEffectiveError runs the full path: a time bound from the delays,
 * attenuation terms per band, BuildCorrelationMatrix, row scaling by octave signal-to-noise, then
 * SumErrorTerms. Simpler entry points fill the matrix with ones instead. Inputs use 21 bands,
 * grouped three at a time into 7 octaves.
 */
using System;

namespace BrivaTia
{
    /// <summary>
    /// Klasse mit statischen Methoden für diverse Funktionen
    /// </summary>
    public class LinkBudget
    {
        /// <summary>
        /// Seven per-octave reference levels, read only by ErrorProbabilities as the threshold for
        /// octave i.
        /// </summary>
        private static double[] thresholdLevels = { 46, 27, 12, 6.5, 7.5, 8, 12 };
        /// <summary>
        /// Six factors, picked by ErrorProbabilities from the previous octave's level in 10 dB
        /// steps starting at 46.
        /// </summary>
        private static double[] maskingFactors = { 0.0001, 0.000316, 0.003162, 0.01, 0.031622, 0.1 };
        /// <summary>
        /// Per-octave weights for IndependentErrors; the seven entries sum to 1.00.
        /// </summary>
        private static double[] independentWeights = { 0.13, 0.14, 0.11, 0.12, 0.19, 0.17, 0.14 };
        /// <summary>
        /// Per-octave weights for CorrelatedErrors; they sum to 1.381, and the six betaWeights sum
        /// to 0.381, so their difference is also 1.
        /// </summary>
        private static double[] alphaWeights = { 0.085, 0.127, 0.23, 0.233, 0.309, 0.224, 0.173 };
        /// <summary>
        /// One weight per adjacent octave pair (0–1 … 5–6), subtracted in the CorrelatedErrors
        /// branch.
        /// </summary>
        private static double[] betaWeights = { 0.085, 0.078, 0.065, 0.011, 0.047, 0.095 };
        /// <summary>
        /// Fifteen frequencies; entry 0 is zero, so BuildCorrelationMatrix gets the unmodulated
        /// total at index 0 and the 14 ratios from indices 1–14.
        /// </summary>
        private static double[] modulationFrequencies = { 0, 0.63, 0.8, 1, 1.25, 1.6, 2, 2.5, 3.15, 4, 5, 6.3, 8, 10, 12.5 };

        /// <summary>
        /// Logistic mapping of each of the first seven levels x to 1/(1+10^(-x/10)); 0 dB gives 0.5
        /// and 10 dB gives 1/1.1 ≈ 0.909. levels needs at least seven entries; any extra entries
        /// are ignored.
        /// </summary>
        public static void DbToProbability(double[] levels, out double[] result)
        {
            result = new double[7];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = 1 / (1 + Math.Pow(10, -levels[i] / 10));
            }
        }
        /// <summary>
        /// Each octave gets 1/(1 + threshold term + masking term). Octave 0 has no masking term, so
        /// a level equal to its threshold of 46 gives 1/(1+1) = 0.5. Higher levels push the value
        /// toward 1.
        /// </summary>
        public static void ErrorProbabilities(double[] levels, out double[] result)
        {
            result = new double[7];
            for (int i = 0; i < result.Length; i++)
            {
                double thresholdTerm = Math.Pow(10, (thresholdLevels[i] - levels[i]) / 10);
                double maskingTerm = 0;
                // Only octaves 1–6 have a lower neighbour to mask them.
                if (i > 0)
                {
                    double factor;
                    // Previous octave below 46 gives no masking. Each further 10 dB band selects
                    // the next factor, and 96 or more selects the last. For example, a previous
                    // level of 70 selects maskingFactors[2].
                    if (levels[i - 1] < 46)
                        factor = 0;
                    else if (levels[i - 1] < 56)
                        factor = maskingFactors[0];
                    else if (levels[i - 1] < 66)
                        factor = maskingFactors[1];
                    else if (levels[i - 1] < 76)
                        factor = maskingFactors[2];
                    else if (levels[i - 1] < 86)
                        factor = maskingFactors[3];
                    else if (levels[i - 1] < 96)
                        factor = maskingFactors[4];
                    else
                        factor = maskingFactors[5];
                    // Scales the factor by how far the previous octave lies above the current one:
                    // previous 70 and current 60 gives 0.003162 × 10 ≈ 0.0316.
                    factor *= Math.Pow(10, (levels[i - 1] - levels[i]) / 10);
                    maskingTerm = factor;
                }
                result[i] = 1 / (1 + thresholdTerm + maskingTerm);
            }
        }
        /// <summary>
        /// For each of the 7 rows, converts 14 values to 10·log10(v/(1−v)), clipped to [−15, 15],
        /// averages them, and maps the mean linearly onto [0, 1]. A row of 0.5 values gives
        /// log-odds 0 and a result of 0.5. The matrix must be at least 7×14.
        /// </summary>
        public static void NormalizeLogOdds(double[,] matrix, out double[] result)
        {
            result = new double[7];
            for (int i = 0; i < 7; i++)
            {
                double sum = 0;
                for (int column = 0; column < 14; column++)
                {
                    double value = matrix[i, column];
                    // Zero or negative values take the floor −15, and values above 1 take the
                    // ceiling 15. A value of exactly 1 gives infinite log-odds, which the clip
                    // also turns into 15.
                    if (value > 0)
                    {
                        if (value > 1)
                            value = 15;
                        else
                        {
                            value = 10 * Math.Log10(value / (1 - value));
                            if (value < -15)
                                value = -15;
                            else if (value > 15)
                                value = 15;
                        }
                    }
                    else
                        value = -15;
                    sum += value / 14;
                }
                // A mean of −15 maps to 0 and a mean of +15 maps to 1.
                result[i] = (sum + 15) / 30;
            }
        }
        /// <summary>
        /// Normalizes the matrix to seven indices and weights them. Because each model's weights
        /// net to 1, seven equal indices x give exactly x under either model. Any ErrorModel value
        /// not handled leaves result at 0.
        /// </summary>
        public static void SumErrorTerms(
            double[,] matrix, ErrorModel model, out double result)
        {
            result = 0;
            double[,] source = matrix;
            double[] indices;
            NormalizeLogOdds(source, out indices);
            switch (model)
            {
                case ErrorModel.IndependentErrors:
                    for (int band = 0; band < indices.Length; band++)
                    {
                        result += indices[band] * independentWeights[band];
                    }
                    break;
                case ErrorModel.CorrelatedErrors:
                    // Correlated form: alpha-weighted sum minus beta times the geometric mean of
                    // each adjacent pair of indices.
                    for (int band = 0; band < indices.Length; band++)
                    {
                        result += indices[band] * alphaWeights[band];
                        // betaWeights has six entries, and the last octave has no upper neighbour.
                        if (band + 1 < indices.Length)
                            result -= betaWeights[band] * Math.Sqrt(indices[band] * indices[band + 1]);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The air term grows with the square of frequency in kHz and is divided by
        /// controls.MidGain. The coefficient enters through −ln(1−coefficient), so it must be below
        /// 1. A coefficient of 0 together with a zero air term divides by zero.
        /// </summary>
        public static double SolveOutageRate(double frequency, double coefficient, double volume, double area, IExtendedGainControls controls)
        {
            double airTerm = 0.068096 * Math.Pow(frequency / 1000, 2) / controls.MidGain;
            double time = 0.163 * volume / (airTerm * volume - area * Math.Log(1 - coefficient));
            return time;
        }
        /// <summary>
        /// Algebraic inverse of SolveOutageRate: solving its time equation for the coefficient
        /// gives 1 − exp((airTerm·V − 0.163·V/time)/area).
        /// </summary>
        public static double OutageProbability(double frequency, double time, double volume, double area, IExtendedGainControls controls)
        {
            double airTerm = 0.068096 * Math.Pow(frequency / 1000, 2) / controls.MidGain;
            double coefficient = 1 - Math.Exp((airTerm * volume - 0.163 * volume / time) / area);
            return coefficient;
        }
        /// <summary>
        /// Same relation as SolveOutageRate, except the coefficient enters linearly as
        /// area·coefficient instead of −area·ln(1−coefficient).
        /// </summary>
        public static double SolveSignalRatio(double frequency, double coefficient, double volume, double area, IExtendedGainControls controls)
        {
            double airTerm = 0.068096 * Math.Pow(frequency / 1000, 2) / controls.MidGain;
            double time = 0.163 * volume / (area * coefficient + airTerm * volume);
            return time;
        }
        /// <summary>
        /// Inverse of the linear relation in SolveSignalRatio with no air term: coefficient =
        /// 0.163·V/(area·time).
        /// </summary>
        public static double ComputeSpectralLimit(double time, double volume, double area)
        {
            double coefficient = 0.163 * volume / (area * time);
            return coefficient;
        }
        /// <summary>
        /// Same formula as ComputeSpectralLimit; ComputeScenarioOneResult uses it to derive
        /// per-band coefficients from decay times.
        /// </summary>
        public static double ComputeSpectralDensity(double time, double volume, double area)
        {
            double coefficient = 0.163 * volume / (area * time);
            return coefficient;
        }
        /// <summary>
        /// Returns the smallest of: peak + 0.005, 0.002·√volume (only when volume &gt; 0), and mean
        /// + 0.025. With peak 0.02, mean 0.01 and volume 25, the candidates are 0.025, 0.01 and
        /// 0.035, so the result is 0.01.
        /// </summary>
        public static double ComputeNoiseBound(double peak, double mean, double volume)
        {
            double bound = peak + 0.005;
            if (volume > 0)
            {
                double candidate = 2 * Math.Sqrt(volume) * 0.001;
                if (candidate < bound)
                    bound = candidate;
            }
            double meanBound = mean + 0.025;
            if (meanBound < bound)
                bound = meanBound;
            return bound;
        }
        /// <summary>
        /// Fraction of an exponential decay that falls between max(time, start) and end, measured
        /// from start. It returns 0 for a non-positive decay, an empty interval, or time at or past
        /// end. With time ≤ start and end far away, the result is close to 1.
        /// </summary>
        public static double ComputeExponentialMass(double time, double end, double start, double decay)
        {
            double mass = 0;
            if (decay <= 0)
                return mass;
            if (end <= start)
                return mass;
            if (time >= end)
                return mass;
            double lower;
            if (time < start)
                lower = 0;
            else
                lower = 13.8 * (time - start) / decay;
            double upper = 13.8 * (end - start) / decay;
            mass = Math.Exp(-lower) - Math.Exp(-upper);
            return mass;
        }
        /// <summary>
        /// Returns (1−c)·level·decay·4/(0.163·volume) only when 0 &lt; c &lt; 1 and decay, level
        /// and volume are all positive; otherwise it returns 0. For example, c = 0.5, level 10,
        /// decay 1 and volume 60 give 20/9.78 ≈ 2.04.
        /// </summary>
        public static double ComputeAttenuationTerm(double coefficient, double level, double decay, double volume)
        {
            double result = 0;
            if (coefficient >= 1)
                return result;
            if (coefficient <= 0)
                return result;
            if (decay <= 0)
                return result;
            if (level <= 0)
                return result;
            if (volume <= 0)
                return result;
            result = (1 - coefficient) * level * decay * 4 / (0.163 * volume);
            return result;
        }
        /// <summary>
        /// Builds a 7×14 matrix. Row o combines bands 3o..3o+2, and column k holds the magnitude of
        /// the spectrum at modulationFrequencies[k+1] divided by its value at frequency 0.
        /// decayTimes, reverbLevels and the columns of levels each need at least 21 entries. With
        /// no delays, the matrix stays all zeros.
        /// </summary>
        public static void BuildCorrelationMatrix(
            double[] delays, double[,] levels, double offset, double[] decayTimes, double[] reverbLevels, out double[,] matrix)
        {
            matrix = new double[7, 14];
            if (delays.Length == 0)
                return;
            double start = offset;
            // Weights for the lower, middle and upper band of each octave; they sum to 1.
            double[] bandWeights = { 0.259921049894873, 0.327480002073326, 0.412598948031801 };
            for (int octave = 0; octave < 7; octave++)
            {
                // time always equals offset, so ComputeExponentialMass uses a lower limit of 0 and
                // an upper limit of 100.
                double time = start;
                double[] weights = bandWeights;
                double[] intensities = new double[delays.Length];
                // center is the middle band: octave 0 uses bands 0–2, and octave 6 uses bands
                // 18–20.
                int center = 3 * octave + 1;
                double reverbSum = 0;
                double decayRate = 0;
                for (int band = center - 1; band <= center + 1; band++)
                {
                    double reverb = reverbLevels[band];
                    double decay = decayTimes[band];
                    if (decay > 0 && reverb > 0)
                    {
                        reverbSum += weights[band - center + 1] * reverb * ComputeExponentialMass(time, 100, offset, decay);
                        decayRate += weights[band - center + 1] * 13.8 / decay;
                    }
                    for (int source = 0; source < delays.Length; source++)
                    {
                        // Each source's band level is converted from decibels to linear power and
                        // weighted into its octave intensity.
                        intensities[source] += weights[band - center + 1] * Math.Pow(10, levels[source, band] / 10);
                    }
                }
                double[,] spectrum = new double[2, 16];
                for (int index = 0; index < 15; index++)
                {
                    // At omega 0 the reverb term reduces to reverbSum, and every cosine is 1 with
                    // every sine 0. So spectrum[0,0] is the reverb part plus all source
                    // intensities.
                    double omega = 2 * Math.PI * modulationFrequencies[index];
                    double cosine = Math.Cos(omega * time);
                    double sine = Math.Sin(omega * time);
                    if (reverbSum > 0)
                    {
                        // Closed-form real and imaginary parts of an exponential decay with rate
                        // decayRate, phase-shifted by time, at angular frequency omega.
                        spectrum[0, index] += reverbSum * decayRate * (decayRate * cosine - omega * sine) / (decayRate * decayRate + omega * omega);
                        spectrum[1, index] += reverbSum * decayRate * (decayRate * sine + omega * cosine) / (decayRate * decayRate + omega * omega);
                    }
                    for (int source = 0; source < intensities.Length; source++)
                    {
                        // Each source adds a phasor whose angle is set by its delay and whose
                        // length is its octave intensity.
                        spectrum[0, index] += Math.Cos(omega * delays[source]) * intensities[source];
                        spectrum[1, index] += Math.Sin(omega * delays[source]) * intensities[source];
                    }
                }
                double correction = 0;
                double ratio = 0;
                for (int index = 1; index < 15; index++)
                {
                    // Column index−1 is the ratio of the magnitude at frequency index to the total
                    // at frequency 0. A non-positive total gives 0 rather than a division.
                    if (spectrum[0, 0] + 2 * correction > 0)
                        ratio = Math.Sqrt(spectrum[0, index] * spectrum[0, index] + spectrum[1, index] * spectrum[1, index]) / (spectrum[0, 0] + 2 * correction);
                    else
                        ratio = 0;
                    matrix[octave, index - 1] = ratio;
                }
            }
        }
        /// <summary>
        /// Converts each level relative to its offset into linear power times 4π. Level 10 with
        /// offset 0 gives 4π·10 ≈ 125.7. offsets must be at least as long as levels.
        /// </summary>
        public static void ComputeLinearPowerRatio(double[] levels, double[] offsets,
            out double[] result)
        {
            result = new double[levels.Length];
            for (int band = 0; band < levels.Length; band++)
            {
                result[band] = 4 * Math.PI * Math.Pow(10, (levels[band] - offsets[band]) / 10);
            }
        }
        /// <summary>
        /// Expects at least 21 bands in each level array and one row of directLevels and
        /// spreadLevels per delay. Band 10 of directLevels weights the mean delay. The result is
        /// the SumErrorTerms score of the correlation matrix after each row is scaled by the
        /// logistic of its octave signal-to-noise level.
        /// </summary>
        public static double ComputeEffectiveError(double[] delays,
            double[,] directLevels, double[,] spreadLevels,
            double[] decayTimes, double[] coefficients,
            double volume, double reference, double[] noiseLevels,
            ErrorModel model)
        {
            double peakDelay = 0;
            double meanDelay = 0;
            double weightSum = 0;
            for (int source = 0; source < delays.Length; source++)
            {
                // peakDelay starts at 0, so negative delays never lower it.
                if (delays[source] > peakDelay)
                    peakDelay = delays[source];
                meanDelay += delays[source] * Math.Pow(10, directLevels[source, 10] / 10);
                weightSum += Math.Pow(10, directLevels[source, 10] / 10);
            }
            // With no sources, 0/0 makes meanDelay NaN. ComputeNoiseBound then keeps its other
            // candidates, because comparisons with NaN are false.
            meanDelay /= weightSum;
            double bound = ComputeNoiseBound(peakDelay, meanDelay, volume);

            double[] reverbParts = new double[decayTimes.Length];
            for (int band = 0; band < reverbParts.Length; band++)
            {
                double level = 0;
                for (int source = 0; source < delays.Length; source++)
                {
                    // The spread level of a band is summed over all sources before it becomes an
                    // attenuation term.
                    level += spreadLevels[source, band];
                }
                reverbParts[band] = ComputeAttenuationTerm(coefficients[band], level, decayTimes[band], volume);
            }

            double[,] matrix;
            BuildCorrelationMatrix(delays, directLevels, bound, decayTimes, reverbParts, out matrix);

            double[] octaveLevels = new double[7];
            for (int octave = 0; octave < 7; octave++)
            {
                double signal = 0;
                double noise = 0;
                int center = 3 * octave + 1;
                for (int band = center - 1; band <= center + 1; band++)
                {
                    // Signal counts the attenuation term plus the linear direct power of every
                    // source across the octave's three bands. Noise is the linear sum of the three
                    // noise levels.
                    signal += reverbParts[band];
                    for (int source = 0; source < delays.Length; source++)
                    {
                        signal += Math.Pow(10, directLevels[source, band] / 10);
                    }
                    noise += Math.Pow(10, noiseLevels[band] / 10);
                }
                octaveLevels[octave] = 10 * Math.Log10(signal / noise);
            }

            double[] factors;
            DbToProbability(octaveLevels, out factors);
            for (int row = 0; row < matrix.GetLength(0); row++)
            {
                for (int column = 0; column < matrix.GetLength(1); column++)
                {
                    // Every column in row o is scaled by the same factor, so that octave's
                    // log-odds shift in NormalizeLogOdds.
                    matrix[row, column] = matrix[row, column] * factors[row];
                }
            }

            double result;
            SumErrorTerms(matrix, model, out result);
            return result;
        }

        /// <summary>
        /// Values of 1 or more give 0, and values of 0 or less give 100. Between them the result is
        /// exp((0.9482 − value)/0.1845), clamped to [1, 100]. For example, 0.5 gives exp(2.429) ≈
        /// 11.3.
        /// </summary>
        public static double ComputeSuccessPercent(double value)
        {
            if (value >= 1)
                return 0;
            if (value <= 0)
                return 100;
            double percent = Math.Exp((0.9482 - value) / 0.1845);
            if (percent < 1)
                return 1;
            else if (percent > 100)
                return 100;
            else
                return percent;
        }

        /// <summary>
        /// Returns 1 + log10(value) between 0.1 and 1; this is continuous at both limits, where it
        /// reaches 0 and 1. For example, 0.5 gives ≈ 0.699.
        /// </summary>
        public static double ComputeLogRatio(double value)
        {
            if (value >= 1)
                return 1;
            if (value <= 0.1)
                return 0;
            else
                return 1 + Math.Log10(value);
        }
        /// <summary>
        /// Fixed data set with 21 bands and two sources. Each source row gets the same spread
        /// levels, so each band's attenuation uses twice that level. The coefficients come from
        /// decay time, volume and area through ComputeSpectralDensity.
        /// </summary>
        internal static double ComputeScenarioOneResult()
        {
            double[] decayTimes = new double[] { 1.04, 1.04, 1.04, 1.04, 1.04, 1.04, 1.04, 1.04,
                1.04, 1.04, 1.03, 1.03, 1.02, 1.01, 0.99, 0.97, 0.93, 0.88, 0.81, 0.71, 0.6 };
            double volume = 60;
            double area = 94;
            double[] noiseLevels = { 90, 90, 90, 95, 95, 95, 100, 100, 100,
                100, 100, 100, 100, 100, 100, 105, 105, 105, 90, 90, 90 };
            double[] sourceLevels = { 110, 110, 110, 110, 119.8, 110, 109.9, 109.9, 110.1,
                    110.2, 110.3, 110.4, 110.2, 110, 109.8, 109.7, 110, 109.9, 109.6, 109.5, 109.4 };
            double[] offsets = { 1.49, 1.46, 3.11, 4.54, 4.7, 5.49, 6.17, 7.59, 8.04,
                 10.31, 11.17, 9.5, 10.86, 14.13, 13.95, 12.11, 11.7, 12.78, 12.81, 13.23, 14.52 };
            double[] spreadLevels;
            ComputeLinearPowerRatio(sourceLevels, offsets, out spreadLevels);
            double[] firstLevels = {99.3, 99.9, 100, 99.6, 99.9, 99.5, 99.5, 99.1, 98.8, 98.3,
                98.7, 99.6, 98.7, 95.9, 95.5, 97.9, 97.9, 97.8, 99.5, 99.9, 97.4};
            double[] secondLevels = {98, 98.5, 98.3, 97.7, 97.9, 97.5, 97.2, 96.1, 95.3, 94.7,
                95.8, 97.3, 94.7, 89.5, 90.2, 92.5, 92.8, 93.1, 94.2, 93.1, 90.5 };
            // One delay per row of directLevels; row 0 takes firstLevels and row 1 takes
            // secondLevels.
            double[] delays = { 0.009205, 0.010495 };
            double[,] directLevels = new double[2, 21];
            for (int i = 0; i < directLevels.GetLength(1); i++)
            {
                directLevels[0, i] = firstLevels[i];
                directLevels[1, i] = secondLevels[i];
            }
            double[,] spreadMatrix = new double[2, 21];
            for (int i = 0; i < spreadMatrix.GetLength(0); i++)
            {
                for (int band = 0; band < 21; band++)
                {
                    spreadMatrix[i, band] = spreadLevels[band];
                }
            }
            double[] coefficients = new double[21];
            for (int band = 0; band < coefficients.Length; band++)
            {
                coefficients[band] = ComputeSpectralDensity(decayTimes[band], volume, area);
            }
            double result = ComputeEffectiveError(delays, directLevels, spreadMatrix, decayTimes, coefficients, volume, area, noiseLevels, ErrorModel.CorrelatedErrors);
            return result;
        }
        /// <summary>
        /// Fixed data set with one source and 0 dB noise in every band. Each band's coefficient is
        /// solved by OutageProbability from its decay time, with the band frequency and MidGain
        /// taken from the constructed environment.
        /// </summary>
        internal static double ComputeScenarioTwoResult()
        {
            double[] decayTimes = { 0.18812500775656998, 0.18812358300021784, 0.18812132138480356,
                0.18811773140578575, 0.18811203295068982, 0.18810298792602334,
                0.18808863163051207, 0.18806584693164957, 0.1880296898109085,
                0.18797232250214632, 0.1878813294284963, 0.1877370677031673,
                0.187508520890388, 0.18714686598395885, 0.18657563081736867, 0.1856759783779548,
                0.1842655512332062, 0.18207011779958798, 0.1786905254933467, 0.17357603853264744,
                0.16603241347539996 };
            double volume = 128;
            double area = 160;
            double[] noiseLevels = new double[21];
            double[] sourceLevels = { 109.05, 108.32, 105.14, 106.62, 108.03, 108.29, 105.31, 102.35,
                98.79, 99.08, 101.25, 98.99, 95.96, 93.35, 94.55, 93.74,
                94.36, 92.69, 87.39, 88.03, 87.92 };
            double[] offsets = { -0.48, -1.06, -1.98, -2, -0.85, -0.46, -1.85, -4.21, -6.4, -4.62,
                -0.81, -2.15, -5.94, -7.86, -6.75, -7.45, -7.04, -9.48,
                -13.11, -13.15, -12.99 };
            double[] spreadLevels;
            ComputeLinearPowerRatio(sourceLevels, offsets, out spreadLevels);
            double[] firstLevels = { 98.07, 97.49, 95.59, 98.1, 99.81, 99.16, 97.06, 95.25, 93.93, 91.15,
                93.74, 93.62, 91.34, 88.31, 89.56, 87.87, 88.1, 85.95,
                83.6, 82.63, 83.74 };
            double[] delays = { 0.011382453227610218 };
            double[,] directLevels = new double[1, 21];
            for (int i = 0; i < directLevels.GetLength(1); i++)
            {
                directLevels[0, i] = firstLevels[i];
            }
            double[,] spreadMatrix = new double[1, 21];
            for (int i = 0; i < spreadMatrix.GetLength(0); i++)
            {
                for (int band = 0; band < 21; band++)
                {
                    spreadMatrix[i, band] = spreadLevels[band];
                }
            }
            Spectrum conditions = Catalog.SpkBands();
            Environment2 environment = new Environment2(new BaseEnvironment(), conditions);
            double[] coefficients = new double[21];
            for (int band = 0; band < coefficients.Length; band++)
            {
                // environment is passed as the IExtendedGainControls whose MidGain divides the
                // frequency term.
                coefficients[band] = OutageProbability(conditions.BandFrequency(band), decayTimes[band], volume, area, environment);
            }
            double result = ComputeEffectiveError(delays, directLevels, spreadMatrix, decayTimes, coefficients, volume, area, noiseLevels, ErrorModel.CorrelatedErrors);
            return result;
        }

        internal static void ConfigureSystemMargin()
        {
            Environment2 environment = new Environment2(new BaseEnvironment(), Catalog.Get(Catalog.CatalogKind.b));
            environment.MidGain = 60;
        }
        /// <summary>
        /// Each row of the all-ones matrix becomes the constant p = 1/(1+10^(−L/10)). The log-odds
        /// of p give back L, so each index is (clamp(L, −15, 15) + 15)/30. A level of 0 dB yields
        /// 0.5.
        /// </summary>
        internal static double ComputeErrorRateFromArray(double[] levels, ErrorModel model)
        {
            double[] factors;
            double[,] matrix = new double[7, 14];
            for (int row = 0; row < matrix.GetLength(0); row++)
            {
                for (int column = 0; column < matrix.GetLength(1); column++)
                {
                    matrix[row, column] = 1;
                }
            }
            DbToProbability(levels, out factors);
            for (int row = 0; row < matrix.GetLength(0); row++)
            {
                for (int column = 0; column < matrix.GetLength(1); column++)
                {
                    matrix[row, column] = matrix[row, column] * factors[row];
                }
            }
            double result;
            SumErrorTerms(matrix, model, out result);
            return result;
        }
        /// <summary>
        /// Uses the same level for all seven octaves. Since both weight sets net to 1, the result
        /// is (clamp(level, −15, 15) + 15)/30 under either model.
        /// </summary>
        internal static double ComputeUniformErrorRate(double level, ErrorModel model)
        {
            double[] levels = new double[7];
            for (int band = 0; band < levels.GetLength(0); band++)
            {
                levels[band] = level;
            }
            double result = ComputeErrorRateFromArray(levels, model);
            return result;
        }
        internal static void SweepLevelsDown()
        {
            for (double level = 20; level >= -20; level += -1)
            {
            }
        }

        internal static void ComputeCodeBlockError()
        {
            double[] levels = { 132.9, 132.9, 129.2, 123.2, 117.2, 111.2, 105.2 };
            double[,] matrix = new double[7, 14];
            for (int row = 0; row < matrix.GetLength(0); row++)
            {
                for (int column = 0; column < matrix.GetLength(1); column++)
                {
                    matrix[row, column] = 1;
                }
            }

            double[] factors;
            ErrorProbabilities(levels, out factors);
            for (int row = 0; row < matrix.GetLength(0); row++)
            {
                for (int column = 0; column < matrix.GetLength(1); column++)
                {
                    matrix[row, column] = matrix[row, column] * factors[row];
                }
            }
            double result;
            SumErrorTerms(matrix, ErrorModel.CorrelatedErrors, out result);
        }
        /// <summary>
        /// Same pipeline as ComputeErrorRateFromArray, but the row factors come from
        /// ErrorProbabilities. Each octave's threshold and the level of the octave below therefore
        /// shape the result.
        /// </summary>
        internal static double ComputeErrorRate(double[] levels, ErrorModel model)
        {
            double[,] matrix = new double[7, 14];
            for (int row = 0; row < matrix.GetLength(0); row++)
            {
                for (int column = 0; column < matrix.GetLength(1); column++)
                {
                    matrix[row, column] = 1;
                }
            }

            double[] factors;
            ErrorProbabilities(levels, out factors);
            for (int row = 0; row < matrix.GetLength(0); row++)
            {
                for (int column = 0; column < matrix.GetLength(1); column++)
                {
                    matrix[row, column] = matrix[row, column] * factors[row];
                }
            }
            double result;
            SumErrorTerms(matrix, model, out result);

            return result;
        }
        /// <summary>
        /// Builds seven octave levels from a target shape and shifts them so that, once the
        /// shapeSector weighting is added to every band, their linear power sum equals totalLevel.
        /// The result is then scored with ComputeErrorRate.
        /// </summary>
        internal static double ComputeCombinedOutage(AntennaSector targetSector, double totalLevel, AntennaSector shapeSector, ErrorModel model)
        {
            double[] levels = new double[7];
            double[] falling = new double[] { 0, -3, -6, -9, -12, -15, -18 };
            double[] flat = new double[7];
            double[] curved = { -16.1, -8.6, -3.2, 0, 1.2, 1, -1.1 };
            double[] steep = { 2.9, 2.9, -0.8, -6.8, -12.8, -18.8, -24.8 };
            // The falling, flat and curved shapes are added to a 0–18 ramp in 3 dB steps, while
            // the steep shape is added to totalLevel.
            double[] offsets = { 0, 3, 6, 9, 12, 15, 18 };
            double[] fallingLevels = new double[7];
            double[] flatLevels = new double[7];
            double[] curvedLevels = new double[7];
            double[] steepLevels = new double[7];
            for (int band = 0; band < offsets.Length; band++)
            {
                fallingLevels[band] = offsets[band] + falling[band];
                flatLevels[band] = offsets[band] + flat[band];
                curvedLevels[band] = offsets[band] + curved[band];
                steepLevels[band] = totalLevel + steep[band];
            }
            double[] weighting;
            switch (shapeSector)
            {
                case AntennaSector.Sector1:
                    weighting = flat;
                    break;
                case AntennaSector.Sector2:
                    weighting = falling;
                    break;
                case AntennaSector.Sector3:
                    weighting = curved;
                    break;
                case AntennaSector.Sector4:
                // Sector4 and any unlisted value both use the steep weighting.
                default:
                    weighting = steep;
                    break;
            }
            double correction = 0;
            for (int band = 0; band < weighting.Length; band++)
            {
                switch (targetSector)
                {
                    case AntennaSector.Sector1:
                        correction += Math.Pow(10, (weighting[band] + flatLevels[band]) / 10);
                        break;
                    case AntennaSector.Sector2:
                        correction += Math.Pow(10, (weighting[band] + fallingLevels[band]) / 10);
                        break;
                    case AntennaSector.Sector3:
                        correction += Math.Pow(10, (weighting[band] + curvedLevels[band]) / 10);
                        break;
                    case AntennaSector.Sector4:
                        correction += Math.Pow(10, (weighting[band] + steepLevels[band]) / 10);
                        break;
                }
            }
            // correction = totalLevel − 10·log10(sum). With a flat weighting and a flat target,
            // the sum is about 125.5, so correction is totalLevel − 20.99 and band 6 ends up at
            // totalLevel − 2.99.
            correction = 10 * Math.Log10(Math.Pow(10, totalLevel / 10) / correction);
            for (int band = 0; band < levels.Length; band++)
            {
                // A targetSector outside the four cases leaves every level at 0.
                switch (targetSector)
                {
                    case AntennaSector.Sector1:
                        levels[band] = flatLevels[band] + correction;
                        break;
                    case AntennaSector.Sector2:
                        levels[band] = fallingLevels[band] + correction;
                        break;
                    case AntennaSector.Sector3:
                        levels[band] = curvedLevels[band] + correction;
                        break;
                    case AntennaSector.Sector4:
                        levels[band] = steepLevels[band] + correction;
                        break;
                }
            }
            double result = ComputeErrorRate(levels, model);
            return result;
        }
        internal static void SweepDistanceSteps(double start, double end, double step)
        {
            for (double value = start; value <= end; value += step)
            {
            }
        }
        internal static void SweepPowerSteps(double start, double end, double step)
        {
            for (double value = start; value <= end; value += step)
            {
            }
        }
        internal static void SweepChannelPowers()
        {
            for (double level = 30; level <= 120; level += 10)
            {
            }
        }
        internal static void SweepSignalLevels()
        {
            for (double level = 0; level <= 130; level += 1)
            {
            }
        }

        /// <summary>
        /// Selects the weight set used by SumErrorTerms.
        /// </summary>
        public enum ErrorModel
        {
            IndependentErrors = 0,
            CorrelatedErrors = 1,
        }

        /// <summary>
        /// Selects both the level shape and the weighting in ComputeCombinedOutage.
        /// </summary>
        internal enum AntennaSector
        {
            Sector1 = 0,
            Sector2 = 1,
            Sector3 = 2,
            Sector4 = 3,
        }
    }
}
