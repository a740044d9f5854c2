/*
 * Holds one channel's frequency response as two value sequences laid over a band grid (Spectrum),
 * plus a delay term, and converts it between four exchange forms. The Channel kind picks the
 * stored form, as ProcessSpectrum shows: Secondary keeps DbFromPower levels with phase, Primary
 * keeps SquareRoot amplitudes with phase, and Tertiary keeps the rectangular pair from
 * SqrtPolarToRect. Each getter (Unpack, UnpackAlt, Export, ExtractPair) snapshots the data and
 * converts it to one form; its matching setter (Store, Assign, ApplyMode, Commit) converts back to
 * the model's own kind and then calls Restore. Resampling, band integration, combination of
 * several models and binary persistence are all built on these pairs. Restore keeps the Spectrum
 * instance it is given, so a grid handed to a setter is shared with the caller.
 */
using System;

namespace BrivaTia
{
    /// <summary>
    /// Exposes three state fields (components, settings, delay). Every public conversion method
    /// branches on components.Kind, so a model's kind is fixed once Initialize or CopyTo has set
    /// components.
    /// </summary>
    public class ChannelModel : ISampleProcessor, ISampleWriter, IBoxed
    {
        /// <summary>
        /// Passed to Propagate and Blend by every caller in this class; neither method branches on
        /// it.
        /// </summary>
        protected enum Pass
        {
            Forward
        }

        /// <summary>
        /// Chooses how Combine and CombineCore merge models. Phase sums the responses as phasors
        /// after aligning their delays. Add adds dB levels, phases and delays, or multiplies the
        /// complex pairs. Subtract is the inverse of Add.
        /// </summary>
        protected enum Combination
        {
            Phase,
            Add,
            Subtract
        }
        
        #region Private Human

        /// <summary>
        /// Holds the two value sequences. Lower carries the "first" values (level, amplitude or
        /// real part) and Upper carries the "second" values (phase or imaginary part).
        /// </summary>
        private Channel components;
        /// <summary>
        /// Time offset kept beside the sequences. ProcessSpectrum sets it from its phase-slope fit,
        /// Accumulate adds to it, and Combine and CombineCore merge it.
        /// </summary>
        private double delay;
        /// <summary>
        /// Band grid the sequences are indexed by. Restore assigns it by reference, so it can be
        /// shared with whoever passed it in.
        /// </summary>
        private Spectrum settings;

        #endregion

        #region Deklaratoren und Destruktoren

        /// <summary>
        /// Leaves all fields unset. Clone relies on this constructor and then fills the instance
        /// through CopyTo; any other use must assign components and settings before a conversion
        /// method runs.
        /// </summary>
        protected ChannelModel()
        {
        }
        
        /// <summary>
        /// The spectrum is kept as is, not cloned, and its Count sizes both sequences.
        /// </summary>
        protected ChannelModel (Channel.ChannelKind kind, QuantizedSequence.SequenceSettings lowerSettings, QuantizedSequence.SequenceSettings upperSettings, Spectrum spectrum) 
        {
            this.Initialize(kind, lowerSettings, upperSettings, spectrum);
        }

        /// <summary>
        /// settings must be assigned first, because the Channel constructor takes its length from
        /// settings.Count.
        /// </summary>
        private void Initialize(Channel.ChannelKind kind, QuantizedSequence.SequenceSettings lowerSettings, QuantizedSequence.SequenceSettings upperSettings, Spectrum spectrum)
        {
            settings = spectrum;
            components = new Channel(kind, lowerSettings, upperSettings, settings.Count);
        }

        /// <summary>
        /// Overwrites the target's state with clones of this model's channel and grid and a copy of
        /// its delay. After the call, changes to the target's grid object do not touch this model's
        /// grid.
        /// </summary>
        public void CopyTo(ChannelModel target)
        {
            ChannelModel copy = target;
            Channel channel = components.Clone();
            copy.Components = channel;
            target.delay = delay;
            target.settings = settings.Clone();
        }

        /// <summary>
        /// Uses the protected empty constructor, so the new model only becomes usable once CopyTo
        /// has filled every field.
        /// </summary>
        public ChannelModel Clone()
        {
            ChannelModel copy = new ChannelModel();
            this.CopyTo(copy);
            return copy;
        }

        /// <summary>
        /// Moves data to a target of any kind through the exchange form that is native to this
        /// model. Primary uses amplitude (UnpackAlt/Assign), Tertiary uses rectangular
        /// (ExtractPair/Commit) and all others use dB (Unpack/Store). The source side therefore
        /// needs no conversion, and only the target converts into its own kind.
        /// </summary>
        public void ApplyTo(ChannelModel target)
        {
            Spectrum spectrum;
            double[] first;
            double[] second;
            double offset;
            switch (components.Kind)
            {
                case Channel.ChannelKind.Primary:
                    this.UnpackAlt(out spectrum, out first, out second, out offset);
                    target.Assign(spectrum, first, second, offset);
                    return;
                case Channel.ChannelKind.Tertiary:
                    this.ExtractPair(out spectrum, out first, out second, out offset);
                    target.Commit(spectrum, first, second, offset);
                    return;
                default:
                    this.Unpack(out spectrum, out first, out second, out offset);
                    target.Store(spectrum, first, second, offset);
                    return;
            }
        }

        #endregion

        #region Public Holders

        /// <summary>
        /// Protected setter used by CopyTo. Replacing the channel does not resize it against
        /// settings, so the caller must keep the two matching.
        /// </summary>
        protected Channel Components
        {
            get
            {
                return components;
            }
            set
            {
                components = value;
            }
        }

        /// <summary>
        /// Returns the live grid object, not a copy; code that resamples compares against it with
        /// IsSameAs.
        /// </summary>
        public Spectrum Settings
        {
            get
            {
                return settings;
            }
        }

        public double Delay
        {
            get
            {
                return delay;
            }
        }

        #endregion

        #region Protektierte Funktionen

        /// <summary>
        /// Clones the grid so the caller cannot change this model's grid through the returned
        /// spectrum. The value arrays are whatever GetDoubles hands out, and offset is the current
        /// delay. Every getter starts from this raw, unconverted state.
        /// </summary>
        protected void Snapshot(out Spectrum spectrum, out double[] first, out double[] second, out double offset)
        {
            Spectrum copy = settings.Clone();
            spectrum = copy;
            components.Lower.GetDoubles(out first);
            components.Upper.GetDoubles(out second);
            offset = delay;
        }

        /// <summary>
        /// Writes the sequences into arrays the caller supplies. UpdateWithRef and UpdateRefAlt use
        /// this so CombineCore can reuse buffers instead of allocating per input.
        /// </summary>
        protected void LoadSamples(double[] first, double[] second)
        {
            components.Lower.FillDoubles(first);
            components.Upper.FillDoubles(second);
        }

        /// <summary>
        /// The common last step of every setter. The values must already be in this model's native
        /// form, and first and second must match the spectrum's band count. The spectrum is adopted
        /// by reference.
        /// </summary>
        protected void Restore(Spectrum spectrum, double[] first, double[] second, double offset)
        {
            ChannelModel model = this;
            Spectrum source = spectrum;
            model.settings = source;
            components.Lower.SetValues(first);
            components.Upper.SetValues(second);
            delay = offset;
        }

        /// <summary>
        /// Fits a straight line to the unwrapped phase against bin index and turns its slope into a
        /// delay. Each bin's sigma is 1/magnitude, clamped to [1e-9, 1e9], so strong bins dominate
        /// the fit and zero-magnitude bins get the largest sigma instead of a division result of
        /// infinity.
        /// </summary>
        private double EstimateDelay(double[] magnitudes, double[] phases, double step)
        {
            double[] indices = new double[phases.Length];
            double[] sigmas = new double[phases.Length];
            for (int index = 0; index < phases.Length; index++)
            {
                indices[index] = index;
                sigmas[index] = TrigHelpers.Clamp(1 / magnitudes[index], 1E-09, 1E+09);
            }
            double intercept;
            double slope;
            double interceptError;
            double slopeError;
            double chiSquare;
            double goodness;
            // Only the slope is used below. The intercept, the error terms and the goodness
            // figures are discarded.
            Solver.Fit(indices, phases, phases.Length, sigmas, 1, out intercept, out slope, out interceptError, out slopeError, out chiSquare, out goodness);
            // The slope is in radians per bin and step is the frequency spacing of one bin. For
            // example, a slope of −0.2π rad per bin with step 10 gives time = −0.2π/(2π·10) =
            // −0.01, and −time = 0.01 is returned.
            double time = slope / (2 * System.Math.PI * step);
            return -time;
        }

        /// <summary>
        /// Turns a raw bin-by-bin magnitude/phase spectrum into band values on the target grid and
        /// adopts that grid. The magnitudes and phases arrays are changed in place: they are
        /// unwrapped and limited, and with removeDelay their phases are also corrected.
        /// </summary>
        public void ProcessSpectrum(double[] magnitudes, double[] phases, double step, bool removeDelay, Spectrum target)
        {
            // Unwrapping first matters because both the delay fit and the band phase averages need
            // a continuous phase curve.
            VectorOps.Unwrap(phases);
            VectorOps.Limit(magnitudes, 0, magnitudes.Length);
            double estimatedDelay = 0;
            // Without removeDelay, estimatedDelay stays 0 and Restore sets the model's delay to 0.
            if (removeDelay) 
            {
                estimatedDelay = this.EstimateDelay(magnitudes, phases, step);
                for (int index = 0; index < phases.Length; index++)
                {
                    phases[index] = TrigHelpers.WrapAngle(phases[index], System.Math.PI);
                    // Adds back the linear phase of the fitted delay at bin frequency index·step.
                    // For example, with delay 0.01 and step 10, bin 5 gets 5·10·2π·0.01 = π added
                    // before wrapping.
                    phases[index] = TrigHelpers.WrapAngle(phases[index] + index * step * 2 * System.Math.PI * estimatedDelay, System.Math.PI);
                }
                // The corrected phases were wrapped per bin above, so they are unwrapped again
                // before band averaging.
                VectorOps.Unwrap(phases);
            }
            double lower = 0;
            double upper = 0;
            double bandMagnitude = 0;
            double bandPhase = 0;
            bool outOfRange = false;
            double[] firstValues = new double[target.Count];
            double[] secondValues = new double[target.Count];
            // Builds one pair of values per target band. Both arrays are sized from target.Count,
            // which matches the grid Restore adopts at the end.
            for (int band = 0; band < target.Count; band++)
            {
                // Once a band average reports outOfRange, later bands skip averaging and reuse the
                // last computed magnitude and phase. The flag is taken from the phase call, which
                // overwrites the value set by the magnitude call.
                if (!outOfRange)
                {
                    lower = target.LowerEdge(band);
                    upper = target.UpperEdge(band);
                    bandMagnitude = VectorOps.BandAverage(magnitudes, step, lower, upper, VectorOps.SolverMethod.Average, out outOfRange);
                    bandPhase = VectorOps.BandAverage(phases, step, lower, upper, VectorOps.SolverMethod.Average, out outOfRange);
                }
                // A kind with no case here leaves that band's two values at 0.
                switch (components.Kind)
                {
                    case Channel.ChannelKind.Secondary:
                        // Clamps the level to ±200 outside the power range [1e-20, 1e20]; the
                        // limits equal 10·log10 of the two thresholds. This keeps a zero or huge
                        // band power from producing an infinite level.
                        if (bandMagnitude < 1E-20)
                        {
                            firstValues[band] = -200;
                        }
                        else if (bandMagnitude > 1E+20)
                        {
                            firstValues[band] = 200;
                        }
                        else
                        {
                            firstValues[band] = DecibelMath.DbFromPower(bandMagnitude);
                        }
                        secondValues[band] = bandPhase;
                        break;
                    case Channel.ChannelKind.Primary:
                        firstValues[band] = DecibelMath.SquareRoot(bandMagnitude);
                        secondValues[band] = bandPhase;
                        break;
                    case Channel.ChannelKind.Tertiary:
                        // Tertiary stores its value in rectangular form, built from the square
                        // root of the band power and the band phase.
                        DecibelMath.SqrtPolarToRect(bandMagnitude, bandPhase, out firstValues[band], out secondValues[band]);
                        break;
                }
            }
            // This model now shares the caller's target grid, and its delay becomes the fitted
            // value, or 0.
            this.Restore(target, firstValues, secondValues, estimatedDelay);
        }

        /// <summary>
        /// Maps a frequency position to a band index with settings.IndexOf and reads both sequences
        /// at that index. All point queries below go through this method or through FirstAt and
        /// SecondAt.
        /// </summary>
        protected void GetValuesAt(double position, out double first, out double second)
        {
            int found = settings.IndexOf(position);
            int index = found;
            first = components.Lower.GetValue(index);
            second = components.Upper.GetValue(index);
        }

        protected double FirstAt(double position)
        {
            int index = settings.IndexOf(position);
            return components.Lower.GetValue(index);
        }

        /// <summary>
        /// Returns the maximum of the first sequence; the Integral variants use it as the largest
        /// level.
        /// </summary>
        protected double FirstLowerBound()
        {
            return components.Lower.GetMaximum();
        }

        /// <summary>
        /// Returns the minimum of the first sequence; Sum and SumAlt use it as the smallest level.
        /// </summary>
        protected double FirstUpperBound()
        {
            return components.Lower.GetMinimum();
        }

        protected double SecondAt(double position)
        {
            int index = settings.IndexOf(position);
            return components.Upper.GetValue(index);
        }

        protected double SecondLowerBound()
        {
            return components.Upper.GetMaximum();
        }

        protected double SecondUpperBound()
        {
            return components.Upper.GetMinimum();
        }

        /// <summary>
        /// Returns a snapshot converted to dB form: Primary amplitudes go through
        /// DbFromAmplitudeInPlace, Tertiary pairs through ConvertToDbPolar, and Secondary data is
        /// already in this form. Store is its inverse.
        /// </summary>
        public void Unpack(out Spectrum spectrum, out double[] first, out double[] second, out double offset)
        {
            this.Snapshot(out spectrum, out first, out second, out offset);
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Primary:
                    DecibelMath.DbFromAmplitudeInPlace(first);
                    return;
                case Channel.ChannelKind.Tertiary:
                    // The inputs are copies because the outputs are written into first and second,
                    // and each element's conversion needs both original values.
                    DecibelMath.ConvertToDbPolar(VectorOps.Copy(first), VectorOps.Copy(second), first, second);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Does the same conversion as Unpack, but into caller-owned arrays and a caller-owned
        /// target grid. It copies the grid with CopyTo instead of cloning, and hands back the delay
        /// through offset.
        /// </summary>
        public void UpdateWithRef(Spectrum target, double[] first, double[] second, ref double offset)
        {
            double[] firstBuffer = first;
            double[] secondBuffer = second;
            this.LoadSamples(firstBuffer, secondBuffer);
            double current = this.Delay;
            this.Settings.CopyTo(target);
            offset = current;
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Primary:
                    DecibelMath.DbFromAmplitudeInPlace(first);
                    return;
                case Channel.ChannelKind.Tertiary:
                    DecibelMath.ConvertToDbPolar(VectorOps.Copy(first), VectorOps.Copy(second), first, second);
                    return;
                default:
                    return;
            }
        }
            
        /// <summary>
        /// Takes dB-form data, converts it to this model's kind, and adopts it. Primary turns
        /// levels into amplitudes, Tertiary combines level and phase with MultiplyInPlace, and
        /// Secondary keeps the values unchanged. The caller's arrays are converted in place and
        /// then kept by the model.
        /// </summary>
        public void Store(Spectrum spectrum, double[] first, double[] second, double offset)
        {
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Primary:
                    DecibelMath.AmplitudeFromDbInPlace(first);
                    break;
                case Channel.ChannelKind.Tertiary:
                    DecibelMath.MultiplyInPlace(first, second);
                    break;
                default:
                    break;
            }
            this.Restore(spectrum, first, second, offset);
        }

        /// <summary>
        /// Returns a snapshot converted to amplitude form. Secondary levels go through
        /// AmplitudeFromDbInPlace, Tertiary pairs through ConvertPolarArrays, and Primary is
        /// already amplitude. Assign is its inverse.
        /// </summary>
        public void UnpackAlt(out Spectrum spectrum, out double[] first, out double[] second, out double offset)
        {
            this.Snapshot(out spectrum, out first, out second, out offset);
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Secondary:
                    DecibelMath.AmplitudeFromDbInPlace(first);
                    return;
                case Channel.ChannelKind.Tertiary:
                    DecibelMath.ConvertPolarArrays(VectorOps.Copy(first), VectorOps.Copy(second), first, second);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Inverse of UnpackAlt: amplitude-form input is turned back into this model's kind in
        /// place, then adopted by Restore.
        /// </summary>
        public void Assign(Spectrum spectrum, double[] first, double[] second, double offset)
        {
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Secondary:
                    DecibelMath.DbFromAmplitudeInPlace(first);
                    break;
                case Channel.ChannelKind.Tertiary:
                    DecibelMath.ApplyGain(first, second);
                    break;
                default:
                    break;
            }
            this.Restore(spectrum, first, second, offset);
        }
        
        /// <summary>
        /// Returns a snapshot converted to power form: Primary amplitudes are squared, Secondary
        /// levels go through PowerFromDbInPlace, and Tertiary pairs through ConvertToLinearPolar.
        /// ApplyMode is its inverse.
        /// </summary>
        public void Export(out Spectrum spectrum, out double[] first, out double[] second, out double offset)
        {
            this.Snapshot(out spectrum, out first, out second, out offset);
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Primary:
                    DecibelMath.SquareInPlace(first);
                    return;
                case Channel.ChannelKind.Tertiary:
                    DecibelMath.ConvertToLinearPolar(VectorOps.Copy(first), VectorOps.Copy(second), first, second);
                    return;
                case Channel.ChannelKind.Secondary:
                    DecibelMath.PowerFromDbInPlace(first);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Inverse of Export. Power-form input becomes an amplitude by square root, a level by
        /// DbFromPowerInPlace, or a pair by SqrtMultiplyInPlace, and is then adopted.
        /// </summary>
        public void ApplyMode(Spectrum spectrum, double[] first, double[] second, double offset)
        {
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Primary:
                    DecibelMath.SquareRootInPlace(first);
                    break;
                case Channel.ChannelKind.Secondary:
                    DecibelMath.DbFromPowerInPlace(first);
                    break;
                case Channel.ChannelKind.Tertiary:
                    DecibelMath.SqrtMultiplyInPlace(first, second);
                    break;
                default:
                    break;
            }
            this.Restore(spectrum, first, second, offset);
        }

        /// <summary>
        /// Returns a snapshot converted to rectangular form. Primary amplitude/phase goes through
        /// ApplyGain, Secondary level/phase through MultiplyInPlace, and Tertiary is already
        /// rectangular. Commit is its inverse.
        /// </summary>
        public void ExtractPair(out Spectrum spectrum, out double[] first, out double[] second, out double offset)
        {
            this.Snapshot(out spectrum, out first, out second, out offset);
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Primary:
                    DecibelMath.ApplyGain(first, second);
                    return;
                case Channel.ChannelKind.Secondary:
                    DecibelMath.MultiplyInPlace(first, second);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Does the same conversion as ExtractPair, but into buffers the caller reuses. CombineCore
        /// calls it once per input and filter, so those buffers are overwritten on every call.
        /// </summary>
        public void UpdateRefAlt(Spectrum target, double[] first, double[] second, ref double offset)
        {
            double[] firstBuffer = first;
            double[] secondBuffer = second;
            this.LoadSamples(firstBuffer, secondBuffer);
            double current = this.Delay;
            this.Settings.CopyTo(target);
            offset = current;
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Primary:
                    DecibelMath.ApplyGain(first, second);
                    return;
                case Channel.ChannelKind.Secondary:
                    DecibelMath.MultiplyInPlace(first, second);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Inverse of ExtractPair: rectangular input is turned into amplitude/phase for Primary or
        /// level/phase for Secondary, using copies as inputs because the results overwrite first
        /// and second.
        /// </summary>
        public void Commit(Spectrum spectrum, double[] first, double[] second, double offset)
        {
            Channel.ChannelKind kind = components.Kind;
            switch (kind)
            {
                case Channel.ChannelKind.Primary:
                    DecibelMath.ConvertPolarArrays(VectorOps.Copy(first), VectorOps.Copy(second), first, second);
                    break;
                case Channel.ChannelKind.Secondary:
                    DecibelMath.ConvertToDbPolar(VectorOps.Copy(first), VectorOps.Copy(second), first, second);
                    break;
                default:
                    break;
            }
            this.Restore(spectrum, first, second, offset);
        }

        /// <summary>
        /// Reads the level and phase at one frequency, both in dB/phase form whatever the model's
        /// kind. A Tertiary pair is turned into a magnitude in dB plus a phase.
        /// </summary>
        public void Project(double position, out double level, out double phase)
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Primary:
                {
                    double amplitude;
                    this.GetValuesAt(position, out amplitude, out phase);
                    level = DecibelMath.DbFromAmplitude(amplitude);
                    return;
                }
                case Channel.ChannelKind.Tertiary:
                {
                    double real;
                    double imaginary;
                    this.GetValuesAt(position, out real, out imaginary);
                    level = DecibelMath.MagnitudeDb(real, imaginary);
                    phase = DecibelMath.Phase(real, imaginary);
                    return;
                }
                default:
                    this.GetValuesAt(position, out level, out phase);
                    return;
            }
        }

        /// <summary>
        /// Reads only the dB-form level at one frequency. WeightedSum averages these values.
        /// </summary>
        public double Value(double position)
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Primary:
                    return DecibelMath.DbFromAmplitude(this.FirstAt(position));
                case Channel.ChannelKind.Tertiary:
                {
                    double real;
                    double imaginary;
                    this.GetValuesAt(position, out real, out imaginary);
                    return DecibelMath.MagnitudeDb(real, imaginary);
                }
                default:
                    return this.FirstAt(position);
            }
        }

        /// <summary>
        /// Returns the largest dB-form level. Tertiary has to unpack the whole sequence, because
        /// the maximum of the stored pair does not give the maximum level.
        /// </summary>
        public double Integral()
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Primary:
                    return DecibelMath.DbFromAmplitude(this.FirstLowerBound());
                case Channel.ChannelKind.Tertiary:
                {
                    Spectrum spectrum;
                    double[] first;
                    double[] second;
                    double offset;
                    this.Unpack(out spectrum, out first, out second, out offset);
                    return VectorOps.Max(first);
                }
                default:
                    return this.FirstLowerBound();
            }
        }

        /// <summary>
        /// Returns the smallest dB-form level, by the same per-kind rules as Integral.
        /// </summary>
        public double Sum()
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Primary:
                    return DecibelMath.DbFromAmplitude(this.FirstUpperBound());
                case Channel.ChannelKind.Tertiary:
                {
                    Spectrum spectrum;
                    double[] first;
                    double[] second;
                    double offset;
                    this.Unpack(out spectrum, out first, out second, out offset);
                    return VectorOps.Min(first);
                }
                default:
                    return this.FirstUpperBound();
            }
        }

        /// <summary>
        /// Reads the power-form value at one frequency. IntegrateRange sums these values, so band
        /// integration is always done in power regardless of the model's kind.
        /// </summary>
        public double ScaledValue(double position)
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Secondary:
                    return DecibelMath.PowerFromDb(this.FirstAt(position));
                case Channel.ChannelKind.Primary:
                    return DecibelMath.Square(this.FirstAt(position));
                case Channel.ChannelKind.Tertiary:
                {
                    double real;
                    double imaginary;
                    this.GetValuesAt(position, out real, out imaginary);
                    return DecibelMath.PowerSum(real, imaginary);
                }
                default:
                    return this.FirstAt(position);
            }
        }

        /// <summary>
        /// Reads the amplitude-form value at one frequency. Primary already stores amplitude, so it
        /// falls to the default branch.
        /// </summary>
        public double InverseValue(double position)
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Secondary:
                    return DecibelMath.AmplitudeFromDb(this.FirstAt(position));
                case Channel.ChannelKind.Tertiary:
                {
                    double real;
                    double imaginary;
                    this.GetValuesAt(position, out real, out imaginary);
                    return DecibelMath.Magnitude(real, imaginary);
                }
                default:
                    return this.FirstAt(position);
            }
        }

        /// <summary>
        /// Returns the largest amplitude-form value; Tertiary unpacks the whole sequence with
        /// UnpackAlt.
        /// </summary>
        public double IntegralAlt()
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Secondary:
                    return DecibelMath.AmplitudeFromDb(this.FirstLowerBound());
                case Channel.ChannelKind.Tertiary:
                {
                    Spectrum spectrum;
                    double[] first;
                    double[] second;
                    double offset;
                    this.UnpackAlt(out spectrum, out first, out second, out offset);
                    return VectorOps.Max(first);
                }
                default:
                    return this.FirstLowerBound();
            }
        }

        /// <summary>
        /// Returns the smallest amplitude-form value, by the same per-kind rules as IntegralAlt.
        /// </summary>
        public double SumAlt()
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Secondary:
                    return DecibelMath.AmplitudeFromDb(this.FirstUpperBound());
                case Channel.ChannelKind.Tertiary:
                {
                    Spectrum spectrum;
                    double[] first;
                    double[] second;
                    double offset;
                    this.UnpackAlt(out spectrum, out first, out second, out offset);
                    return VectorOps.Min(first);
                }
                default:
                    return this.FirstUpperBound();
            }
        }

        /// <summary>
        /// Reads the phase at one frequency. Only Tertiary has to derive it from the rectangular
        /// pair.
        /// </summary>
        public double GetAt(double position)
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Tertiary:
                {
                    double real;
                    double imaginary;
                    this.GetValuesAt(position, out real, out imaginary);
                    return DecibelMath.Phase(real, imaginary);
                }
                default:
                    return this.SecondAt(position);
            }
        }

        /// <summary>
        /// Returns the largest phase value; for Tertiary it is taken from the UnpackAlt phase
        /// array.
        /// </summary>
        public double Mean()
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Tertiary:
                {
                    Spectrum spectrum;
                    double[] first;
                    double[] second;
                    double offset;
                    this.UnpackAlt(out spectrum, out first, out second, out offset);
                    return VectorOps.Max(second);
                }
                default:
                    return this.SecondLowerBound();
            }
        }

        /// <summary>
        /// Returns the smallest phase value, by the same per-kind rules as Mean.
        /// </summary>
        public double Peak()
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Tertiary:
                {
                    Spectrum spectrum;
                    double[] first;
                    double[] second;
                    double offset;
                    this.UnpackAlt(out spectrum, out first, out second, out offset);
                    return VectorOps.Min(second);
                }
                default:
                    return this.SecondUpperBound();
            }
        }

        /// <summary>
        /// Applies a gain given in dB to the stored data. For example, value 6 adds 6 to every
        /// Secondary level, while Primary and both Tertiary parts are multiplied by
        /// AmplitudeFromDb(6). Phase and delay are not touched.
        /// </summary>
        public void SetValue(double value)
        {
            switch (components.Kind)
            {
                case Channel.ChannelKind.Primary:
                    components.Lower.Multiply(DecibelMath.AmplitudeFromDb(value));
                    return;
                case Channel.ChannelKind.Tertiary:
                    double gain = DecibelMath.AmplitudeFromDb(value);
                    components.Lower.Multiply(gain);
                    components.Upper.Multiply(gain);
                    return;
                default:
                    components.Lower.AddOffset(value);
                    return;
            }
        }

        /// <summary>
        /// Shifts only the delay term; the stored values and the phase stay as they are.
        /// </summary>
        public void Accumulate(double value)
        {
            delay += value;
        }

        /// <summary>
        /// Integrates the power between two frequencies and returns it in the form chosen by kind,
        /// not in this model's own kind. Band indices are found by rounding the fractional indices.
        /// Each band is weighted by its share of the frequency width, and the two end bands are
        /// clipped to the exact from/to frequencies, so the sum is a width-weighted average power.
        /// </summary>
        protected void IntegrateRange(double from, double to, Channel.ChannelKind kind, out double level, out double phase)
        {
            double start = settings.FractionalIndex(from);
            int startIndex = (int)System.Math.Round(start);
            double end = settings.FractionalIndex(to);
            int endIndex = (int)System.Math.Round(end);
            // Width is measured between the fractional positions, not between band edges, so the
            // end-band clipping and the divisor cover the same span.
            double width = settings.FrequencyAt(end) - settings.FrequencyAt(start);
            double sum = 0;
            double value = 0;
            for (int band = startIndex; band <= endIndex; band++)
            {
                // Bands outside the grid are skipped; their share of the width is not
                // redistributed, so a range that runs past the grid yields a smaller average.
                if (band >= 0 && band < settings.Count)
                {
                    double lower = settings.LowerEdge(band);
                    double upper = settings.UpperEdge(band);
                    if (band == startIndex)
                    {
                        lower = settings.FrequencyAt(start);
                    }
                    if (band == endIndex)
                    {
                        upper = settings.FrequencyAt(end);
                    }
                    double weight = (upper - lower) / width;
                    double center = settings.CenterFrequency(band);
                    // Each band contributes the power at its centre frequency, not an average over
                    // the band.
                    value = this.ScaledValue(center);
                    sum = sum + weight * value;
                }
            }
            double centerPhase;
            // The phase is read at the midpoint frequency of the range rather than integrated.
            // Secondary returns a dB level, Tertiary returns a rectangular pair, and any other
            // kind returns an amplitude (the square root of the power).
            switch (kind)
            {
                case Channel.ChannelKind.Secondary:
                    level = DecibelMath.DbFromPower(sum);
                    phase = this.GetAt(0.5 * (to + from));
                    return;
                case Channel.ChannelKind.Tertiary:
                    centerPhase = this.GetAt(0.5 * (to + from));
                    DecibelMath.SqrtPolarToRect(sum, centerPhase, out level, out phase);
                    return;
                default:
                    level = DecibelMath.SquareRoot(sum);
                    phase = this.GetAt(0.5 * (to + from));
                    return;
            }
        }

        /// <summary>
        /// Takes a plain, unweighted mean of the dB-form levels at the band centres in the rounded
        /// index range. Secondary returns that mean in dB; any other kind converts it with
        /// AmplitudeFromDb.
        /// </summary>
        protected void WeightedSum(double from, double to, Channel.ChannelKind kind, out double result)
        {
            int startIndex = (int)System.Math.Round(settings.FractionalIndex(from));
            int endIndex = (int)System.Math.Round(settings.FractionalIndex(to));
            double sum = 0;
            // The weight counts every index in the range, including ones later skipped as out of
            // grid. For example, indices 3 to 6 give a weight of 0.25 per band.
            double weight = (1.0 / (endIndex - startIndex + 1));
            for (int band = startIndex; band <= endIndex; band++)
            {
                if (band >= 0 && band < settings.Count)
                {
                    sum = sum + weight * this.Value(settings.CenterFrequency(band));
                }
            }
            switch (kind)
            {
                case Channel.ChannelKind.Secondary:
                    result = sum;
                    return;
                default:
                    result = DecibelMath.AmplitudeFromDb(sum);
                    return;
            }
        }

        /// <summary>
        /// Turns a centre frequency and width into a from/to range; for example, centre 1000 and
        /// width 100 integrate from 950 to 1050.
        /// </summary>
        protected void IntegrateCentered(double center, double width, Channel.ChannelKind kind, out double level, out double phase)
        {
            this.IntegrateRange(center - 0.5 * width, center + 0.5 * width, kind, out level, out phase);
        }

        /// <summary>
        /// Returns a dB level and the midpoint phase over a band of given centre and width.
        /// </summary>
        public void GetCentered(double center, double width, out double level, out double phase)
        {
            this.IntegrateCentered(center, width, Channel.ChannelKind.Secondary, out level, out phase);
        }

        /// <summary>
        /// Same result as GetCentered, but the range is given by its two edges.
        /// </summary>
        public void GetRange(double from, double to, out double level, out double phase)
        {
            this.IntegrateRange(from, to, Channel.ChannelKind.Secondary, out level, out phase);
        }

        /// <summary>
        /// Returns the mean dB level over the range, without conversion to amplitude.
        /// </summary>
        public void ComputeSum(double from, double to, out double result)
        {
            this.WeightedSum(from, to, Channel.ChannelKind.Secondary, out result);
        }

        /// <summary>
        /// Like GetCentered, but the level comes back as an amplitude (square root of the
        /// integrated power).
        /// </summary>
        public void GetCenteredPair(double center, double width, out double level, out double phase)
        {
            this.IntegrateCentered(center, width, Channel.ChannelKind.Primary, out level, out phase);
        }

        /// <summary>
        /// Writes this model's data into output on output's grid. The direct copy is taken only
        /// when the grids match and step equals 1/Resolution of output's grid (cast to Scaling).
        /// Otherwise the data is interpolated in dB form and converted to output's kind by Store.
        /// </summary>
        protected void Propagate(ChannelModel.Pass pass, double step, ChannelModel output)
        {
            Spectrum target = output.Settings;
            bool sameSettings = target.IsSameAs(this.Settings);
            if (sameSettings)
            {
                double requested = step;
                double expected = 1 / ((Scaling)target).Resolution;
                if (requested == expected)
                {
                    // CopyTo replaces output's channel, grid and delay with clones of this model's
                    // own, including its kind.
                    this.CopyTo(output);
                    return;
                }
            }
            Spectrum spectrum;
            double[] first;
            double[] second;
            double offset;
            this.Unpack(out spectrum, out first, out second, out offset);
            double[] levels;
            double[] phases;
            // Levels are interpolated using step; phases are resampled by index through a separate
            // routine.
            DecibelMath.InterpolateSpectrum(spectrum, first, target, step, out levels);
            DecibelMath.ResampleIndices(spectrum, second, target, out phases);
            output.Store(target, levels, phases, offset);
        }

        /// <summary>
        /// Regrids this model in place onto target. The model adopts target by reference, so the
        /// caller should not change that grid afterwards.
        /// </summary>
        public void Refresh(Spectrum target)
        {
            // A matching grid means nothing changes, not even the grid instance.
            if(target.IsSameAs(this.Settings))
            {
                return;
            }
            Spectrum spectrum;
            double[] first;
            double[] second;
            double offset;
            this.Unpack(out spectrum, out first, out second, out offset);
            double[] levels;
            double[] phases;
            DecibelMath.InterpolateSpectrumFiltered(spectrum, first, target, out levels);
            DecibelMath.ResampleIndices(spectrum, second, target, out phases);
            this.Store(target, levels, phases, offset);
        }

        /// <summary>
        /// Like Refresh, but writes into output and keeps output's grid and kind. It uses a clone
        /// of output's grid, so the stored grid is not the object output held before.
        /// </summary>
        protected void Blend(ChannelModel.Pass pass, ChannelModel output)
        {
            Spectrum target = output.Settings.Clone();
            Spectrum spectrum;
            double[] first;
            double[] second;
            double offset;
            this.Unpack(out spectrum, out first, out second, out offset);
            double[] levels;
            double[] phases;
            // When the grids match, the unpacked arrays are stored unchanged, which skips the
            // filtering and interpolation cost.
            if (target.IsSameAs(this.Settings))
            {
                levels = first;
                phases = second;
            }
            else
            {
                DecibelMath.InterpolateSpectrumFiltered(spectrum, first, target, out levels);
                DecibelMath.ResampleIndices(spectrum, second, target, out phases);
            }
            output.Store(target, levels, phases, offset);
        }

        /// <summary>
        /// Resamples onto output's grid while treating the levels as per-unit-bandwidth values. For
        /// example, a 50 dB level in a 100-wide band becomes 30 dB; on a 10-wide target band it
        /// comes back as 30 + 10 = 40 dB. This model is left unchanged because the work is done on
        /// a clone.
        /// </summary>
        protected void ToDecibels(ChannelModel output)
        {
            ChannelModel copy = this.Clone();
            Spectrum spectrum;
            double[] levels;
            double[] phases;
            double offset;
            copy.Unpack(out spectrum, out levels, out phases, out offset);
            for (int band = 0; band < spectrum.Count; band++)
            {
                levels[band] = levels[band] - 10 * System.Math.Log10(spectrum.UpperEdge(band) - spectrum.LowerEdge(band));
            }
            copy.Store(spectrum, levels, phases, offset);
            // Blend writes into output's grid, so the bandwidth added back below comes from
            // output's bands.
            copy.Blend(Pass.Forward, output);
            output.Unpack(out spectrum, out levels, out phases, out offset);
            for (int band = 0; band < spectrum.Count; band++)
            {
                levels[band] = levels[band] + 10 * System.Math.Log10(spectrum.UpperEdge(band) - spectrum.LowerEdge(band));
            }
            output.Store(spectrum, levels, phases, offset);
        }

        /// <summary>
        /// Adds only the output band widths after resampling; the input levels are taken to be
        /// densities already.
        /// </summary>
        protected void ToDecibelsSelf(ChannelModel output)
        {
            this.Blend(Pass.Forward, output);
            Spectrum spectrum;
            double[] levels;
            double[] phases;
            double offset;
            output.Unpack(out spectrum, out levels, out phases, out offset);
            for (int band = 0; band < spectrum.Count; band++)
            {
                levels[band] = levels[band] + 10 * System.Math.Log10(spectrum.UpperEdge(band) - spectrum.LowerEdge(band));
            }
            output.Store(spectrum, levels, phases, offset);
        }

        /// <summary>
        /// Does only the first half of ToDecibels, so output is left holding per-unit-bandwidth
        /// levels.
        /// </summary>
        protected void ToDecibelsCopy(ChannelModel output)
        {
            ChannelModel copy = this.Clone();
            Spectrum spectrum;
            double[] levels;
            double[] phases;
            double offset;
            copy.Unpack(out spectrum, out levels, out phases, out offset);
            for (int band = 0; band < spectrum.Count; band++)
            {
                levels[band] = levels[band] - 10 * System.Math.Log10(spectrum.UpperEdge(band) - spectrum.LowerEdge(band));
            }
            copy.Store(spectrum, levels, phases, offset);
            copy.Blend(ChannelModel.Pass.Forward, output);
        }

        /// <summary>
        /// Hands only the grid and dB-form levels to the response; phase and delay are not passed.
        /// </summary>
        public void WriteTo(ResponseModel response)
        {
            Spectrum spectrum;
            double[] levels;
            double[] phases;
            double offset;
            this.Unpack(out spectrum, out levels, out phases, out offset);
            response.Import(spectrum, levels);
        }

        /// <summary>
        /// Merges other into this model, on this model's grid and in this model's kind. Primary and
        /// Secondary work on dB-form arrays, Tertiary on rectangular arrays, and any other kind
        /// returns without change.
        /// </summary>
        protected void Combine(ChannelModel other, ChannelModel.Combination mode)
        {
            ChannelModel source = other;
            bool sameSettings = settings.IsSameAs(other.Settings);
            // A clone of this model is the resampling target, so source gets this grid and this
            // kind before the arrays are compared index by index.
            if (!sameSettings)
            {
                source = this.Clone();
                other.Blend(ChannelModel.Pass.Forward, source);
            }
            Spectrum spectrum;
            double ownDelay;
            double otherDelay;
            switch (components.Kind)
            {
                case Channel.ChannelKind.Primary:
                case Channel.ChannelKind.Secondary:
                {
                    double[] levels;
                    double[] phases;
                    double[] otherLevels;
                    double[] otherPhases;
                    this.Unpack(out spectrum, out levels, out phases, out ownDelay);
                    source.Unpack(out spectrum, out otherLevels, out otherPhases, out otherDelay);
                    switch (mode)
                    {
                        // The model with the larger delay gets its extra delay, shift = the delay
                        // difference, turned back into phase as 2π·f·shift. The two responses are
                        // then added as phasors in amplitude form. For example, delays 0.002 and
                        // 0.005 keep 0.002 as the common delay and rotate other by 0.003.
                        case ChannelModel.Combination.Phase:
                            double commonDelay = 0;
                            double ownShift = 0;
                            double otherShift = 0;
                            if (ownDelay < otherDelay)
                            {
                                commonDelay = ownDelay;
                                otherShift = otherDelay - ownDelay;
                            }
                            else
                            {
                                commonDelay = otherDelay;
                                ownShift = ownDelay - otherDelay;
                            }
                            double[] ownRotation = settings.GetFrequencies();
                            double[] otherRotation = new double[ownRotation.Length];
                            ownRotation.CopyTo(otherRotation, 0);
                            ArrayOps.Scale(2 * System.Math.PI * ownShift, ownRotation);
                            ArrayOps.Subtract(ownRotation, phases);
                            ArrayOps.Scale(2 * System.Math.PI * otherShift, otherRotation);
                            ArrayOps.Subtract(otherRotation, otherPhases);
                            DecibelMath.AmplitudeFromDbInPlace(levels);
                            DecibelMath.AmplitudeFromDbInPlace(otherLevels);
                            // AddPolar leaves the phasor sum in levels and phases, which are
                            // converted back to dB before Store.
                            ArrayOps.AddPolar(otherLevels, otherPhases, levels, phases);
                            DecibelMath.DbFromAmplitudeInPlace(levels);
                            ownDelay = commonDelay;
                            break;
                        // Adding dB levels and phases corresponds to putting the two responses in
                        // series, so the delays add as well.
                        case ChannelModel.Combination.Add:
                            ArrayOps.Add(otherLevels, levels);
                            ArrayOps.Add(otherPhases, phases);
                            ownDelay = ownDelay + otherDelay;
                            break;
                        // Inverse of Add: levels, phases and delays of other are taken away.
                        case ChannelModel.Combination.Subtract:
                            ArrayOps.Subtract(otherLevels, levels);
                            ArrayOps.Subtract(otherPhases, phases);
                            ownDelay = ownDelay - otherDelay;
                            break;
                    }
                    this.Store(settings, levels, phases, ownDelay);
                    return;
                }
                case Channel.ChannelKind.Tertiary:
                {
                    double[] real;
                    double[] imaginary;
                    double[] otherReal;
                    double[] otherImaginary;
                    this.ExtractPair(out spectrum, out real, out imaginary, out ownDelay);
                    source.ExtractPair(out spectrum, out otherReal, out otherImaginary, out otherDelay);
                    switch (mode)
                    {
                        // In rectangular form, series connection is a complex multiply and its
                        // inverse is a complex divide; the delays follow the same rule as the dB
                        // branch.
                        case ChannelModel.Combination.Add:
                            VectorOps.ComplexMultiply(real, imaginary, otherReal, otherImaginary);
                            ownDelay = ownDelay + otherDelay;
                            break;
                        case ChannelModel.Combination.Subtract:
                            VectorOps.ComplexDivide(real, imaginary, otherReal, otherImaginary);
                            ownDelay = ownDelay - otherDelay;
                            break;
                        // Builds a unit phasor of angle −2π·f·shift per band and multiplies it
                        // into whichever response has the larger delay. Both responses then share
                        // the smaller delay and can be summed directly.
                        case ChannelModel.Combination.Phase:
                            double[] rotation = settings.GetFrequencies();
                            double[] unit = new double[rotation.Length];
                            double sharedDelay = 0;
                            if (ownDelay < otherDelay)
                            {
                                sharedDelay = ownDelay;
                                double lateShift = otherDelay - ownDelay;
                                ArrayOps.Scale(-2 * System.Math.PI * lateShift, rotation);
                                VectorOps.Fill(unit, 1.0);
                                VectorOps.PolarToComplex(unit, rotation);
                                VectorOps.ComplexMultiply(otherReal, otherImaginary, unit, rotation);
                            }
                            else
                            {
                                sharedDelay = otherDelay;
                                double earlyShift = ownDelay - otherDelay;
                                ArrayOps.Scale(-2 * System.Math.PI * earlyShift, rotation);
                                VectorOps.Fill(unit, 1.0);
                                VectorOps.PolarToComplex(unit, rotation);
                                VectorOps.ComplexMultiply(real, imaginary, unit, rotation);
                            }
                            VectorOps.AddInPlace(real, otherReal);
                            VectorOps.AddInPlace(imaginary, otherImaginary);
                            ownDelay = sharedDelay;
                            break;
                    }
                    // Commit converts the rectangular sum back to Tertiary storage and adopts this
                    // model's own grid.
                    this.Commit(settings, real, imaginary, ownDelay);
                    return;
                }
                default:
                    return;
            }
        }

        /// <summary>
        /// Sums all inputs as phasors, each passed through its row of filters and scaled by its
        /// gain. The phasor path is used only when kind is Tertiary; any other kind falls back to
        /// pairwise Combine, which ignores filters and gains.
        /// </summary>
        public static void CombineAll(ChannelModel[] inputs, ChannelModel[,] filters, double[] gains, Channel.ChannelKind kind, Spectrum spectrum, ChannelModel output)
        {
            CombineCore(inputs, filters, gains, ChannelModel.Combination.Phase, kind, spectrum, output);
        }

        /// <summary>
        /// Puts one filter per input into an n×1 matrix. If its length differs from the number of
        /// inputs, CombineCore drops the filters.
        /// </summary>
        public static void CombineSeries(ChannelModel[] inputs, ChannelModel[] series, Channel.ChannelKind kind, Spectrum spectrum, ChannelModel output)
        {
            ChannelModel[,] chain = null;
            if (series != null)
            {
                chain = new ChannelModel[series.Length, 1];
                for (int index = 0; index < series.Length; index++)
                {
                    chain[index, 0] = series[index];
                }
            }
            CombineCore(inputs, chain, null, ChannelModel.Combination.Phase, kind, spectrum, output);
        }

        /// <summary>
        /// Writes the combination of inputs into output on the given grid. If inputs is empty,
        /// output is not touched.
        /// </summary>
        protected static void CombineCore(ChannelModel[] inputs, ChannelModel[,] filters, double[] gains, ChannelModel.Combination mode, Channel.ChannelKind kind, Spectrum spectrum, ChannelModel output)
        {
            if (inputs.Length == 0)
            {
                return;
            }
            // Any mode other than Phase, or any kind other than Tertiary, is handled by chaining
            // pairwise Combine calls on output. filters and gains play no part in that path.
            if (kind != Channel.ChannelKind.Tertiary || mode != ChannelModel.Combination.Phase)
            {
                // Skipping ApplyTo when output is the first input lets CombineWith combine into
                // the model itself.
                if (inputs[0] != output)
                {
                    inputs[0].ApplyTo(output);
                }
                // output must be on the target grid before Combine, because Combine resamples each
                // other input onto output's grid.
                output.Refresh(spectrum);
                for (int index = 1; index < inputs.Length; index++)
                {
                    output.Combine(inputs[index], mode);
                }
                return;
            }
            ChannelModel[] resampled = new ChannelModel[inputs.Length];
            ChannelModel[,] resampledFilters = null;
            double minimumDelay = 0;
            double[] delays = new double[inputs.Length];
            if (filters != null)
            {
                // Filters are used only when there is one row per input; a mismatch silently
                // leaves resampledFilters null.
                if (filters.GetLength(0) == inputs.Length)
                {
                    resampledFilters = new ChannelModel[filters.GetLength(0), filters.GetLength(1)];
                }
            }
            if (gains != null)
            {
                // A gains array whose length does not match is dropped, so no gain is applied to
                // any input.
                if (gains.Length != inputs.Length)
                {
                    gains = null;
                }
            }
            for (int input = 0; input < inputs.Length; input++)
            {
                resampled[input] = inputs[input];
                // Inputs and filters on another grid are blended into clones of output. They take
                // output's kind, and UpdateRefAlt later handles any kind.
                if (!spectrum.IsSameAs(inputs[input].Settings))
                {
                    resampled[input] = output.Clone();
                    inputs[input].Blend(ChannelModel.Pass.Forward, resampled[input]);
                }
                delays[input] = resampled[input].Delay;
                if (resampledFilters != null)
                {
                    for (int filter = 0; filter < filters.GetLength(1); filter++)
                    {
                        resampledFilters[input, filter] = filters[input, filter];
                        if (!spectrum.IsSameAs(filters[input, filter].Settings))
                        {
                            resampledFilters[input, filter] = output.Clone();
                            filters[input, filter].Blend(ChannelModel.Pass.Forward, resampledFilters[input, filter]);
                        }
                        // An input's total delay is its own delay plus that of every filter in its
                        // row.
                        delays[input] += resampledFilters[input, filter].Delay;
                    }
                }
                // The smallest total delay becomes the common delay of the result; the first input
                // seeds it.
                if (input == 0 || minimumDelay > delays[input])
                {
                    minimumDelay = delays[input];
                }
            }
            // Residual delays are relative to the minimum, so one input gets 0. For example,
            // 0.004, 0.001 and 0.003 become 0.003, 0 and 0.002.
            for (int index = 0; index < delays.Length; index++)
            {
                delays[index] = delays[index] - minimumDelay;
            }
            double[] frequencies = spectrum.GetFrequencies();
            double[] sumReal = null;
            double[] sumImaginary = null;
            double[] real = null;
            double[] imaginary = null;
            double[] filterReal = null;
            double[] filterImaginary = null;
            Spectrum working = null;
            if (resampled.Length > 0)
            {
                working = resampled[0].Settings.Clone();
                real = new double[resampled[0].Settings.Count];
                imaginary = new double[resampled[0].Settings.Count];
                filterReal = new double[resampled[0].Settings.Count];
                filterImaginary = new double[resampled[0].Settings.Count];
            }
            // real and imaginary are overwritten for each input, so input 0's result is copied
            // into the sum rather than aliased.
            for (int input = 0; input < resampled.Length; input++)
            {
                double unusedDelay = 0;
                // The delay reported here is not read; residual delays come from the delays array.
                resampled[input].UpdateRefAlt(working, real, imaginary, ref unusedDelay);
                if (resampledFilters != null)
                {
                    for (int filter = 0; filter < resampledFilters.GetLength(1); filter++)
                    {
                        resampledFilters[input, filter].UpdateRefAlt(working, filterReal, filterImaginary, ref unusedDelay);
                        // Each filter's response is multiplied into the input's rectangular
                        // response in turn, applying the filters in series.
                        VectorOps.ComplexMultiply(real, imaginary, filterReal, filterImaginary);
                    }
                }
                if (gains != null)
                {
                    VectorOps.Scale(real, imaginary, gains[input]);
                }
                if (delays[input] != 0)
                {
                    // Phase rotation stands in for the residual delay, so the summed pairs share
                    // minimumDelay as their delay.
                    VectorOps.ApplyDelay(real, imaginary, frequencies, -delays[input]);
                }
                if (input == 0)
                {
                    sumReal = VectorOps.Copy(real);
                    sumImaginary = VectorOps.Copy(imaginary);
                }
                else
                {
                    VectorOps.AddComplex(sumReal, sumImaginary, real, imaginary);
                }
            }
            // Commit converts the rectangular sum to output's kind and makes output adopt the
            // given grid.
            output.Commit(spectrum, sumReal, sumImaginary, minimumDelay);
        }

        /// <summary>
        /// Combines the given models into this one, with this model as the first input and as the
        /// output, on a clone of its own grid.
        /// </summary>
        protected void CombineWith(ChannelModel[] others, ChannelModel.Combination mode)
        {
            ChannelModel[] all = new ChannelModel[others.Length + 1];
            all[0] = this;
            for (int index = 0; index < others.Length; index++)
            {
                all[index + 1] = others[index];
            }
            CombineCore(all, null, null, mode, components.Kind, settings.Clone(), this);
        }

        #endregion

        #region I-O-Funktionen Applevel

        /// <summary>
        /// Writes a block framed by ByteWriterScope: version 0 and revision 0 as Int16 values, then
        /// the grid, the channel, and the delay as a double. Process reads the fields in this same
        /// order.
        /// </summary>
        public void Write(IIntegerWriter writer){
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            short version = 0;
            writer.WriteInt16(version);
            short revision = 0;
            writer.WriteInt16(revision);
            settings.Write(writer);
            components.Write(writer);
            writer.WriteDouble(delay);
            scope.End();
        }

        /// <summary>
        /// Reads a block laid out by Write, preceded by its start position and byte size. It
        /// returns 0 on success and −1 on failure. Every path after a positive size ends by seeking
        /// to start + size, so trailing data is skipped.
        /// </summary>
        public int Process(IIntegerReader reader)
        {
            long start = reader.ReadInt64();
            int size = reader.ReadInt32();
            // A non-positive size returns at once without seeking, leaving the reader just after
            // the size field.
            if (size <= 0)
            {
                return -1;
            }
            short version = reader.ReadInt16();
            // Only version 0 is accepted; any other version skips the block and returns −1.
            if (version < 0 || version > 0)
            {
                reader.SeekInt64(start + (long)size);
                return -1;
            }
            short revision = reader.ReadInt16();
            // A negative revision skips all fields and still returns 0, leaving the model
            // unchanged.
            if (revision >= 0)
            {
                // Fields are read in place, so if the channel read fails, the grid has already
                // been replaced by the value just read.
                if (settings.Process(reader) != 0)
                {
                    reader.SeekInt64(start + (long)size);
                    return -1;
                }
                if(components.Process(reader) != 0) {
                    reader.SeekInt64(start + (long)size);
                    return -1;
                }
                delay = reader.ReadDouble();
            }
            reader.SeekInt64(start + (long)size);
            return 0;
        }
        #endregion

        #region Wrapper fuer neue Applevelversion

        // wrapper fuer Interface IBoxed
        object IBoxed.GetValue()
        {
            // Hands out a new model made by Clone rather than this instance, so boxing does not
            // expose the model's own fields.
            return this.Clone();
        }

        #endregion
    }
}
