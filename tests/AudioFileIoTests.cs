using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace BrivaTia.Tests
{
    public class AudioFileIoTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh instance and so its own temporary folder, which keeps files from
        /// leaking between tests.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "AudioFileIoTests-" + Guid.NewGuid().ToString("N"));

        public AudioFileIoTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The delete is recursive, so it removes every file a test wrote, and the folder never
            // holds anything else.
            Directory.Delete(folder, true);
        }

        // A 16-bit PCM WAV file, channels interleaved frame by frame.
        private string WriteWav(string name, int sampleRate, params short[][] channels)
        {
            string path = Path.Combine(folder, name);
            // The frame count comes from the first channel, so every channel must be at least that
            // long or the write loop throws.
            int frames = channels[0].Length;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // A char array is written as raw bytes; Write(string) would add a length prefix
                // and break the header.
                writer.Write("RIFF".ToCharArray());
                // RIFF size is 36 header bytes plus the data, e.g. 6 stereo frames give 24 data
                // bytes and 60 here.
                writer.Write(36 + frames * channels.Length * 2);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)channels.Length);
                writer.Write(sampleRate);
                // Byte rate: 44100 Hz stereo at 2 bytes per sample gives 176400.
                writer.Write(sampleRate * channels.Length * 2);
                writer.Write((short)(channels.Length * 2));
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(frames * channels.Length * 2);
                // Frames go in order, with one sample per channel inside each frame, which is how
                // the loader must de-interleave them.
                for (int frame = 0; frame < frames; frame++)
                    foreach (short[] channel in channels)
                        writer.Write(channel[frame]);
            }
            return path;
        }

        private static double[] Levels(Waveform response)
        {
            response.Unpack(out Spectrum bands, out double[] levels, out double[] phases, out double delay);
            return levels;
        }

        [Fact]
        public void LoadsAWavFileAndAnImpulseResponseIntoABandWaveform()
        {
            var left = new short[] { 16384, -8192, 4096, 0, -32768, 32767 };
            var right = new short[] { 1, 2, 3, 4, 5, 6 };
            string stereo = WriteWav("stereo.wav", 44100, left, right);

            Assert.Equal(Direction.Up, AudioFileIo.LoadSignal(stereo, AudioFileIo.FileFormat.Wav, out IHasArea loaded, out LoadDetails details));
            var signal = Assert.IsType<SpectrumReader>(loaded);
            Assert.Equal(44100.0, signal.SampleRate);
            signal.GetRows(out double[] samples, out double[] unused);
            // 16384 reads as 0.5 and -32768 as -1.0, so this pins the scale at 1/32768.
            Assert.Equal(left.Select(v => v / 32768.0), samples);   // the first of two channels, de-interleaved

            // A half-scale impulse has a flat response at -6 dB in every band.
            var impulse = new short[1024];
            // 16384 of 32768 is half scale, and 20·log10(0.5) is about -6.02 dB.
            impulse[0] = 16384;
            string path = WriteWav("impulse.wav", 48000, impulse);
            Assert.Equal(Direction.Up, AudioFileIo.LoadSpectrum(path, AudioFileIo.FileFormat.Wav, 100, 10000, out Waveform response, out details));
            Assert.True(response.Settings.Count > 10);
            foreach (double level in Levels(response))
                Assert.Equal(-6.02, level, 0.1);

            // One period of a sine in an odd number of samples peaks in the band of its own frequency.
            string odd = WriteWav("odd.wav", 48000, Enumerable.Range(0, 49).Select(t => (short)(16384 * Math.Sin(2 * Math.PI * t / 49))).ToArray());
            Assert.Equal(Direction.Up, AudioFileIo.LoadSpectrum(odd, AudioFileIo.FileFormat.Wav, 100, 10000, out response, out details));
            response.Unpack(out Spectrum bands, out double[] levels, out double[] phases, out double delay);
            // This picks the band closest on a log scale to 48000/49 Hz, where the logarithm is
            // zero.
            int own = Enumerable.Range(0, bands.Count).OrderBy(band => Math.Abs(Math.Log(bands.BandFrequency(band) * 49 / 48000))).First();
            Assert.Equal(own, Array.IndexOf(levels, levels.Max()));
        }

        [Fact]
        public void LoadsALogSpacedResponseFileAsABandWaveform()
        {
            // Third-octave points from 100 Hz: levels -10 .. 10 dB, phases 0 .. 80 degrees, under two header lines.
            string path = Path.Combine(folder, "response.txt");
            // Frequencies use "R" with the invariant culture so they parse the same in any locale;
            // k = 20 gives about 10159 Hz.
            File.WriteAllLines(path, new[] { "* measured response", "Freq dB Phase" }.Concat(Enumerable.Range(0, 21)
                .Select(k => (100 * Math.Pow(2, k / 3.0)).ToString("R", CultureInfo.InvariantCulture) + " " + (k - 10) + " " + (4 * k))));

            Assert.Equal(Direction.Up, AudioFileIo.LoadSignal(path, AudioFileIo.FileFormat.LmsFrequency, out IHasArea loaded, out LoadDetails details));
            var response = Assert.IsType<Waveform>(loaded);
            response.Unpack(out Spectrum bands, out double[] levels, out double[] phases, out double delay);
            Assert.Equal(21, bands.Count);
            Assert.Equal(100.0, bands.BandFrequency(0), 6);
            Assert.Equal(3.0, bands.Resolution, 6);
            for (int k = 0; k < 21; k++)
            {
                Assert.Equal(k - 10, levels[k], 0.01);
                // Phases are written in degrees and come back in radians.
                Assert.Equal(4 * k * Math.PI / 180, phases[k], 0.01);
            }
        }

        [Fact]
        public void ExportsAResponseAndWritesTimeAndFrequencyDataThatLoadBack()
        {
            string timePath = Path.Combine(folder, "time.wav");
            var time = new[] { 0.5, -0.25, 0.125, 0.0, -1.0 };
            // Assert.Equal on double arrays is exact, so these values must come back without any
            // error.
            Assert.Equal(Direction.Up, AudioFileIo.WriteTimeData(timePath, AudioFileIo.FileFormat.Wav, 8000, time, out LoadDetails details));
            Assert.Equal(Direction.Up, AudioFileIo.LoadSignal(timePath, AudioFileIo.FileFormat.Wav, out IHasArea loaded, out details));
            ((SpectrumReader)loaded).GetRows(out double[] samples, out double[] unused);
            Assert.Equal(time, samples);
            Assert.Equal(8000.0, ((SpectrumReader)loaded).SampleRate);

            string frequencyPath = Path.Combine(folder, "frequency.txt");
            var real = new[] { 1.0, 0.0, -0.5, 0.25 };
            var imaginary = new[] { 0.0, 2.0, 0.5, -0.25 };
            Assert.Equal(Direction.Up, AudioFileIo.WriteFrequencyData(frequencyPath, AudioFileIo.FileFormat.LmsFrequency, 4, 1200, real, imaginary, out details));
            Assert.Equal(Direction.Up, AudioFileIo.LoadSignal(frequencyPath, AudioFileIo.FileFormat.LmsFrequency, out loaded, out details));
            ((SpectrumReader)loaded).GetRows(out double[] loadedReal, out double[] loadedImaginary);
            Assert.Equal(1200.0, ((SpectrumReader)loaded).SampleRate, 9);
            for (int i = 0; i < real.Length; i++)
            {
                Assert.Equal(real[i], loadedReal[i], 9);
                Assert.Equal(imaginary[i], loadedImaginary[i], 9);
            }

            // A flat -6 dB response exported as impulse response and as spectrum comes back as the same band response.
            var bands = new Spectrum(100, 3, 21);
            var flat = new Waveform(bands);
            // Level -6 dB in every band, zero phase and zero delay, in the same order Unpack
            // returns them.
            flat.Store(bands, Enumerable.Repeat(-6.0, 21).ToArray(), new double[21], 0.0);
            foreach (var (format, domain, name) in new[] {
                (AudioFileIo.FileFormat.Wav, AudioFileIo.DataDomain.Time, "exported.wav"),
                (AudioFileIo.FileFormat.ClioFrequency, AudioFileIo.DataDomain.Frequency, "exported.txt") })
            {
                string exported = Path.Combine(folder, name);
                Assert.Equal(Direction.Up, AudioFileIo.ExportSpectrum(flat, 4096, 48000, format, domain, exported, out details));
                Assert.Equal(Direction.Up, AudioFileIo.LoadSpectrum(exported, format, 200, 5000, out Waveform reloaded, out details));
                Assert.True(reloaded.Settings.Count > 10);
                foreach (double level in Levels(reloaded))
                    Assert.Equal(-6.0, level, 0.1);
            }
        }

        [Fact]
        public void FormatHelpersBuildFiltersAndMapExtensionsAndCapabilities()
        {
            // The result is description|pattern pairs in the order given, joined with '|'.
            Assert.Equal("Wave Files (*.wav)|*.wav|LMS Frequency Files (*.txt)|*.txt",
                AudioFileIo.BuildFilterString(new[] { AudioFileIo.FileFormat.Wav, AudioFileIo.FileFormat.LmsFrequency }));
            // Extensions match without case and without a dot, and two formats share .wav in this
            // order.
            Assert.Equal(new[] { AudioFileIo.FileFormat.Wav, AudioFileIo.FileFormat.TefWave }, AudioFileIo.GetFormatsForExtension("WAV").ToArray());
            // An unknown extension gives an empty sequence, not null and not an exception.
            Assert.Empty(AudioFileIo.GetFormatsForExtension("mp3"));
            Assert.True(AudioFileIo.SupportsTimeData(AudioFileIo.FileFormat.Wav));
            Assert.False(AudioFileIo.SupportsFrequencyData(AudioFileIo.FileFormat.Wav));
            Assert.True(AudioFileIo.IsClioTimeFormat(AudioFileIo.FileFormat.ClioTime));
        }

        [Fact]
        public void MissingFilesAndUnreadableFormatsGiveTheErrorText()
        {
            Assert.Equal(Direction.Down, AudioFileIo.LoadSignal(Path.Combine(folder, "missing.wav"), AudioFileIo.FileFormat.Wav, out IHasArea loaded, out LoadDetails details));
            Assert.Equal("Could not find file!", details.Message);
            Assert.Null(loaded);

            string empty = Path.Combine(folder, "empty.wav");
            // An empty file is reported on its own, apart from a format mismatch.
            File.WriteAllBytes(empty, new byte[0]);
            Assert.Equal(Direction.Down, AudioFileIo.LoadSignal(empty, AudioFileIo.FileFormat.Wav, out loaded, out details));
            Assert.Equal("File has zero length!", details.Message);

            string wav = WriteWav("ok.wav", 48000, new short[] { 1, 2, 3 });
            // A valid wave file read as a format that cannot be loaded fails on the format, not on
            // the content.
            Assert.Equal(Direction.Down, AudioFileIo.LoadSignal(wav, AudioFileIo.FileFormat.MfSpk, out loaded, out details));
            Assert.StartsWith("Could not open file:", details.Message);
            Assert.Contains("not supported", details.Message);

            string garbage = Path.Combine(folder, "garbage.wav");
            File.WriteAllText(garbage, "not a wave file");
            Assert.Equal(Direction.Down, AudioFileIo.LoadSignal(garbage, AudioFileIo.FileFormat.Wav, out loaded, out details));
            Assert.StartsWith("Could not open file:", details.Message);
            Assert.Contains("does not match", details.Message);

            // Etm cannot take time data, so the save is refused before anything is written.
            Assert.Equal(Direction.Down, AudioFileIo.WriteTimeData(Path.Combine(folder, "x.etm"), AudioFileIo.FileFormat.Etm, 48000, new[] { 0.5 }, out details));
            Assert.StartsWith("Could not open file for save.", details.Message);
            // This matches SupportsFrequencyData being false for Wav.
            Assert.Equal(Direction.Down, AudioFileIo.WriteFrequencyData(Path.Combine(folder, "x.wav"), AudioFileIo.FileFormat.Wav, 1, 1000, new[] { 1.0 }, new[] { 0.0 }, out details));
            Assert.Equal("Specified file format does not support frequency data.", details.Message);
        }
    }
}
