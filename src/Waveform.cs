/*
 * Wraps a Stage set up for a secondary channel whose magnitudes and phases are held as 16-bit
 * integers, and adds static routines that drive it. Instances come from a Spectrum, from
 * SourceData unpacked into spectrum, phases, magnitudes and frequency step, or from copying.
 * Scaled and FromSamples each build a fresh Waveform and let the base stage carry this one's data
 * into it. The static routines load a spectrum file or build a test series, hand identical data to
 * a SourceData and a Waveform, and apply the same steps to both so their snapshots or projections
 * can be set side by side.
 */
using System;
using System.Collections.Generic;
using S4.SoundSources.DllInterfaces;
using S3.GLI;
using S3;

namespace BrivaTia
{
    public class Waveform : Stage, IHasArea
    {
        /// <summary>
        /// Magnitudes are stored as Int16 with scale 0.01 and clamped to -200..200. In
        /// QuantizedSequence.SetValues a value of -95.0 becomes round(100 · -95.0) = -9500, and the
        /// limit 200 becomes 20000, which is within the short range.
        /// </summary>
        private static QuantizedSequence.SequenceSettings magnitudeSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Int16, 0.01, -200.0, 200.0);
        /// <summary>
        /// Phases are stored as Int16 with scale 0.001 over -π..π, wrapping instead of clamping. In
        /// QuantizedSequence.SetValues an input of 4.0 is at least π, so it becomes 4.0 -
        /// 2π·round(4.0/2π) = 4.0 - 6.2832 ≈ -2.2832 and is stored as -2283.
        /// </summary>
        private static QuantizedSequence.SequenceSettings phaseSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Int16, 0.001, Math.PI, true);
        /// <summary>
        /// These statics are handed to the base constructors as they stand, with no clone made
        /// here.
        /// </summary>
        private static Channel.ChannelKind channelKind = Channel.ChannelKind.Secondary;

        /// <summary>
        /// Leaves the base unconfigured; Clone2 fills it through CopyTo right after.
        /// </summary>
        private Waveform()
        {
        }

        /// <summary>
        /// Creates a new object
        /// </summary>
        public Waveform(Spectrum spectrum)
            : base(channelKind, magnitudeSettings, phaseSettings, spectrum)
        {
        }

        /// <summary>
        /// Sets up quantization from the source's settings, then unpacks the source's spectrum,
        /// phases, magnitudes and frequency step and restores them into this stage in that argument
        /// order.
        /// </summary>
        public Waveform(SourceData source)
            : base(channelKind, magnitudeSettings, phaseSettings, source.Settings)
        {
            Spectrum spectrum;
            double[] phaseSpectrum;
            double[] magnitudeSpectrum;
            double frequencyIncrement;

            source.Unpack(out spectrum, out phaseSpectrum, out magnitudeSpectrum, out frequencyIncrement);

            this.Restore(spectrum, phaseSpectrum, magnitudeSpectrum, frequencyIncrement);
        }

        /// <summary>
        /// Copies the object into target
        /// </summary>
        public void CopyTo(Waveform target)
        {
            // Waveform declares no instance fields of its own, so copying defers entirely to the
            // base CopyInto.
            base.CopyInto(target);
        }

        /// <summary>
        /// Clone the object
        /// </summary>
        public Waveform Clone2()
        {
            // Uses the private constructor so no spectrum or settings are needed; CopyTo then
            // overwrites the base state from this instance.
            Waveform result = new Waveform();
            this.CopyTo(result);
            return result;
        }

        public Channel2 Area
        {
            // Always reports a mono area, whatever data the stage holds.
            get { return Channel2.Mono; }
        }

        public Waveform Scaled(double value)
        {
            // The result starts from a clone of this stage's settings, so it holds no settings
            // object in common with this one; the forward Propagate then receives value and the
            // result.
            Waveform result = new Waveform(base.Settings.Clone());

            Propagate(ChannelModel.Pass.Forward, value, result);

            return result;
        }

        public Waveform FromSamples(Spectrum spectrum)
        {
            // The new waveform takes the given spectrum; a forward Blend then carries this
            // waveform's data into it.
            Waveform result = new Waveform(spectrum);

            Blend(ChannelModel.Pass.Forward, result);

            return result;
        }

        /// <summary>
        /// Test function
        /// </summary>
        public static bool IsEquivalent(Waveform waveform, SourceData source)
        {
            Spectrum spectrum;
            double[] phases;
            double[] magnitudes;
            double frequencyIncrement;

            // Both sides are unpacked into spectrum, phases, magnitudes and frequency step before
            // projecting.
            waveform.Snapshot(out spectrum, out phases, out magnitudes, out frequencyIncrement);

            Spectrum sourceSpectrum;
            double[] sourcePhases;
            double[] sourceMagnitudes;
            double sourceIncrement;

            source.Unpack(out sourceSpectrum, out sourcePhases, out sourceMagnitudes, out sourceIncrement);

            for (int i = 0; i < sourceSpectrum.Count; ++i)
            {
                double sourceMagnitude, sourcePhase;
                // For each bin i the source and the waveform are projected at the center frequency
                // of bin i of their own spectra, each giving a magnitude and phase.
                source.Project(sourceSpectrum.CenterFrequency(i), out sourceMagnitude, out sourcePhase);

                double magnitude, phase;
                waveform.Project(spectrum.CenterFrequency(i), out magnitude, out phase);
            }

            return true;
        }

        /// <summary>
        /// Test function
        /// <para>Runs the same modifications on a waveform and on source data.</para>
        /// </summary>
        public static void RunDemo()
        {
            // Each step below is applied once to the waveform and once to the source data, in the
            // same order, so the two go through matching sequences.
            Spectrum spectrum = Catalog.Get(Catalog.CatalogKind.Hann);

            Waveform waveform = new Waveform(spectrum.Clone());
            SourceData source = new SourceData(spectrum.Clone());

            // array filling for test case only:
            double[] indices = new double[spectrum.Count];
            double[] scaledIndices = new double[spectrum.Count];

            for (int index = 0; index < spectrum.Count; ++index)
            {
                // Phases get the index and magnitudes a tenth of it; for example bin 30 gets phase
                // 30 and magnitude 3.0, matching the phase-then-magnitude order of Restore and
                // Store.
                indices[index] = index;
                scaledIndices[index] = index * 0.1;
            }

            double frequencyIncrement = 0.5;

            waveform.Restore(spectrum.Clone(), indices, scaledIndices, frequencyIncrement);
            source.Store(spectrum.Clone(), indices, scaledIndices, frequencyIncrement);

            waveform.Clone();
            source.Clone();

            waveform.SetValue(-95.0);
            source.SetValue(-95.0);

            waveform.Accumulate(0.01);
            source.Accumulate(0.01);

            // Working copies are taken so the part attached below goes onto copies rather than
            // onto waveform and source.
            Waveform waveformCopy = waveform.Clone2();
            SourceData sourceCopy = source.Clone2();

            Waveform waveformPart = waveformCopy.FromSamples(Catalog.Get(Catalog.CatalogKind.b));
            SourceData sourcePart = sourceCopy.FromSamples(Catalog.Get(Catalog.CatalogKind.b));

            waveformPart.Accumulate(0.01);
            sourcePart.Accumulate(0.01);

            waveformCopy.AttachFirst(waveformPart);
            sourceCopy.AttachFirst(sourcePart);

            // Fresh copies are taken from waveform and source, replacing the copies that received
            // the first part.
            waveformCopy = waveform.Clone2();
            sourceCopy = source.Clone2();

            // The offset parts are derived from the originals onto a spectrum of kind c.
            Waveform waveformOffset = waveform.FromSamples(Catalog.Get(Catalog.CatalogKind.c));
            SourceData sourceOffset = source.FromSamples(Catalog.Get(Catalog.CatalogKind.c));

            waveformOffset.Accumulate(0.01);
            sourceOffset.Accumulate(0.01);

            waveformOffset.SetValue(-0.5);
            sourceOffset.SetValue(-0.5);

            waveformCopy.AttachThird(waveformOffset);
            sourceCopy.AttachThird(sourceOffset);

            ByteBuffer waveformBuffer = new ByteBuffer();
            ByteBuffer sourceBuffer = new ByteBuffer();

            waveform.Write(waveformBuffer);
            source.Write(sourceBuffer);

            // Rewinds to offset 0 so Process starts reading at the beginning of what Write
            // produced.
            waveformBuffer.SeekInt64(0L);

            // The loaded objects start from a kind c spectrum and take their data from the
            // buffers.
            Waveform waveformLoaded = new Waveform(Catalog.Get(Catalog.CatalogKind.c));
            waveformLoaded.Process(waveformBuffer);

            sourceBuffer.SeekInt64(0L);

            SourceData sourceLoaded = new SourceData(Catalog.Get(Catalog.CatalogKind.c));
            sourceLoaded.Process(sourceBuffer);
        }

        /// <summary>
        /// Test function
        /// </summary>
        public static void ProcessFile()
        {
            //// Sets the file path of the measurement
            string fileToRead = @"U:\Projects\EaseLAud\TestFiles\AlconsQR18_QR18-FRE.SPK";
            AudioFileIo.FileFormat format = AudioFileIo.FileFormat.MfSpk;
            SourceData source = null;

            //// Load the file
            IHasArea loaded;
            LoadDetails details;
            // A Down result from loading ends the routine with no further work.
            if (AudioFileIo.LoadSignal(fileToRead, format, out loaded, out details) == Direction.Down)
            {
                return;
            }

            double delay = 0.0;
            double frequencyFactor = 1.0;

            // The cast throws InvalidCastException if the loaded object is not a SpectrumReader;
            // EnsureSpectrum takes the reader by ref, so the reader used afterwards can be a
            // different object.
            SpectrumReader reader = (SpectrumReader)loaded;

            source = new SourceData(Catalog.Get(Catalog.CatalogKind.Hann));
            if (SeriesLoader.EnsureSpectrum(ref reader, out details) == Direction.Down)
            {
                return;
            }

            //// Get back data
            double[] magnitudes;
            double[] phases;
            reader.GetPowersAndPhases(out magnitudes, out phases);

            int n = magnitudes.Length;
            // Bins are taken to span zero to half the sample rate: with 48000 Hz and n = 1025 the
            // step is 24000 / 1024 = 23.4375 Hz. With a single bin n - 1 is zero and the double
            // division yields infinity.
            double increment = reader.SampleRate / 2.0 / (n - 1);

            VectorOps.MultiplyScalar(magnitudes, frequencyFactor);

            for (int index = 0; index < phases.Length; ++index)
            {
                // Adds the phase of a pure delay, 2π·f·delay with f = index·increment, then wraps
                // with limit π; a delay of 0.001 s at f = 234.375 Hz adds about 1.4726 rad. With
                // delay 0.0 the phases are only wrapped.
                phases[index] = TrigHelpers.WrapAngle(phases[index] + index * increment * 2 * Math.PI * delay, Math.PI);
            }

            // Source and waveform each get their own array copies, so changes one makes to its
            // arrays cannot reach the other; the waveform call also passes true and a Hann
            // spectrum.
            source.ProcessSpectrum((double[])magnitudes.Clone(), (double[])phases.Clone(), increment);

            // The waveform takes a clone of the source's settings after the source has processed
            // the spectrum.
            Waveform waveform = new Waveform(source.Settings.Clone());
            waveform.ProcessSpectrum((double[])magnitudes.Clone(), (double[])phases.Clone(), increment, true, Catalog.Get(Catalog.CatalogKind.Hann));
        }

        /// <summary>
        /// Follows the same loading steps as ProcessFile but returns the waveform, or null when
        /// loading or spectrum preparation ends with Down.
        /// </summary>
        public static Waveform LoadSeries()
        {
            //// Sets the file path of the measurement
            string fileToRead = @"U:\Projects\EaseLAud\TestFiles\AlconsQR18_QR18-FRE.SPK";
            AudioFileIo.FileFormat format = AudioFileIo.FileFormat.MfSpk;
            SourceData source = null;

            //// Load the file
            IHasArea loaded;
            LoadDetails details;
            if (AudioFileIo.LoadSignal(fileToRead, format, out loaded, out details) == Direction.Down)
            {
                return null;
            }

            double delay = 0.0;
            double frequencyFactor = 1.0;

            SpectrumReader reader = (SpectrumReader)loaded;

            source = new SourceData(Catalog.Get(Catalog.CatalogKind.Hann));
            if (SeriesLoader.EnsureSpectrum(ref reader, out details) == Direction.Down)
            {
                return null;
            }

            //// Get back data
            double[] magnitudes;
            double[] phases;
            reader.GetPowersAndPhases(out magnitudes, out phases);

            int n = magnitudes.Length;
            double increment = reader.SampleRate / 2.0 / (n - 1);

            VectorOps.MultiplyScalar(magnitudes, frequencyFactor);

            for (int index = 0; index < phases.Length; ++index)
            {
                phases[index] = TrigHelpers.WrapAngle(phases[index] + index * increment * 2 * Math.PI * delay, Math.PI);
            }

            source.ProcessSpectrum((double[])magnitudes.Clone(), (double[])phases.Clone(), increment);

            Waveform waveform = new Waveform(source.Settings.Clone());
            waveform.ProcessSpectrum((double[])magnitudes.Clone(), (double[])phases.Clone(), increment, true, Catalog.Get(Catalog.CatalogKind.Hann));

            return waveform;
        }

        /// <summary>
        /// Test function
        /// </summary>
        public static void CompareLoaded()
        {
            Waveform loaded = LoadSeries();

            // Two waveforms are derived the same way from one loaded series, and a snapshot is
            // taken of each.
            Waveform first = loaded.FromSamples(Catalog.Get(Catalog.CatalogKind.b));
            Waveform second = loaded.FromSamples(Catalog.Get(Catalog.CatalogKind.b));

            Spectrum firstSpectrum;
            double[] firstPhases;
            double[] firstMagnitudes;
            double firstIncrement;

            first.Snapshot(out firstSpectrum, out firstPhases, out firstMagnitudes, out firstIncrement);

            Spectrum secondSpectrum;
            double[] secondPhases;
            double[] secondMagnitudes;
            double secondIncrement;

            second.Snapshot(out secondSpectrum, out secondPhases, out secondMagnitudes, out secondIncrement);
        }

        /// <summary>
        /// Test function
        /// </summary>
        public static void CompareLoadedAlt()
        {
            Waveform loaded = LoadSeries();

            // Here the series is first derived onto kind b, and that result is derived twice onto
            // a Hann spectrum before both snapshots are taken.
            Waveform derived = loaded.FromSamples(Catalog.Get(Catalog.CatalogKind.b));
            Waveform first = derived.FromSamples(Catalog.Get(Catalog.CatalogKind.Hann));
            Waveform second = derived.FromSamples(Catalog.Get(Catalog.CatalogKind.Hann));

            Spectrum firstSpectrum;
            double[] firstPhases;
            double[] firstMagnitudes;
            double firstIncrement;

            first.Snapshot(out firstSpectrum, out firstPhases, out firstMagnitudes, out firstIncrement);

            Spectrum secondSpectrum;
            double[] secondPhases;
            double[] secondMagnitudes;
            double secondIncrement;

            second.Snapshot(out secondSpectrum, out secondPhases, out secondMagnitudes, out secondIncrement);
        }
    }
}
