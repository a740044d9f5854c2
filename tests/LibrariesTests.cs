/*
 * Exercises several library parts through their public calls: the speech transmission index and
 * consonant-loss figures, a weighted least-squares coefficient fit and the job reader that uses
 * it, Gauss-Legendre quadrature, transformer-tap power limits, the renderer's call sequence, an
 * agent running on a worker thread, and the logger's settings file. Each test builds its own
 * inputs and checks them against values worked out in the test itself, such as closed-form
 * modulation transfer or a numerical integral. Files and directories the tests create are deleted
 * in finally blocks, and the logger test restores the current directory before it unloads its
 * application domain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using S3.GLI;
using Xunit;

namespace BrivaTia.Tests
{
    public class LibrariesTests
    {
        // Octave levels spread over the three third-octave bands of each octave.
        static double[] Bands(double level)
        {
            // Returns 21 entries, seven octaves of three bands each, all holding the same level.
            return Enumerable.Repeat(level, 21).ToArray();
        }

        /// <summary>
        /// Copies the first 21 values of bands into a 1 x 21 matrix, and throws if bands has fewer.
        /// Each call below passes one such row alongside a single delay.
        /// </summary>
        static double[,] Row(double[] bands)
        {
            var row = new double[1, 21];
            for (int band = 0; band < 21; band++)
                row[0, band] = bands[band];
            return row;
        }

        [Fact]
        public void SpeechTransmissionIndexFollowsNoiseAndReverberation()
        {
            // A single arrival at 10 ms, used by every index computation in this test.
            double[] delays = { 0.01 };
            double volume = 100, area = 80;
            // Direct sound only, with noise as loud as the signal in every octave: 0 dB gives an index of 0.5.
            double sti = LinkBudget.ComputeEffectiveError(delays, Row(Bands(80)), Row(new double[21]), Bands(1.0), new double[21],
                volume, area, Bands(80), LinkBudget.ErrorModel.CorrelatedErrors);
            // With the ratio at 0 dB inside the ±15 dB clamp, the index maps as (0 + 15) / 30 =
            // 0.5.
            Assert.Equal(0.5, sti, 6);
            // With the noise far below, the direct sound alone gives 1.
            sti = LinkBudget.ComputeEffectiveError(delays, Row(Bands(80)), Row(new double[21]), Bands(1.0), new double[21],
                volume, area, Bands(-40), LinkBudget.ErrorModel.CorrelatedErrors);
            // Here 80 - (-40) = 120 dB clamps to 15 dB, so the index is (15 + 15) / 30 = 1.
            Assert.Equal(1.0, sti, 6);

            // A reverberant field of T = 1.2 s drowning a faint direct sound: m(F) = 1 / sqrt(1 + (2 pi F T / 13.8)^2).
            double time = 1.2;
            double[] spread;
            // The per-band values written to spread become the second row passed at 47.
            LinkBudget.ComputeLinearPowerRatio(Bands(100), Bands(0), out spread);
            // The single coefficient from T, V and A is repeated over all 21 bands at 47.
            double coefficient = LinkBudget.ComputeSpectralDensity(time, volume, area);
            sti = LinkBudget.ComputeEffectiveError(delays, Row(Bands(0)), Row(spread), Bands(time), Enumerable.Repeat(coefficient, 21).ToArray(),
                volume, area, Bands(-40), LinkBudget.ErrorModel.CorrelatedErrors);
            // Fourteen modulation frequencies in Hz, in third-octave steps from 0.63 to 12.5.
            double[] frequencies = { 0.63, 0.8, 1, 1.25, 1.6, 2, 2.5, 3.15, 4, 5, 6.3, 8, 10, 12.5 };
            // For f = 1 Hz and T = 1.2 s, 2π·1.2/13.8 ≈ 0.546 gives m ≈ 0.878 and
            // 10·log10(0.878/0.122) ≈ 8.6 dB. Each value is clamped to ±15 dB, and the mean is
            // mapped by (x + 15) / 30.
            double index = (frequencies.Select(f => 1 / Math.Sqrt(1 + Math.Pow(2 * Math.PI * f * time / 13.8, 2)))
                .Select(m => Math.Max(-15, Math.Min(15, 10 * Math.Log10(m / (1 - m))))).Average() + 15) / 30;
            // Every octave has the same index, so the weights reduce to (sum alpha - sum beta) = 1.
            Assert.Equal(index, sti, 6);
            // A coarse bound, so a wrong formula is caught even if the exact comparison above had
            // the same mistake.
            Assert.InRange(sti, 0.5, 0.6);
            // The articulation loss of consonants from the index, 1 % at 0.9482 and clamped to 1..100 %.
            Assert.Equal(Math.Exp((0.9482 - sti) / 0.1845), LinkBudget.ComputeSuccessPercent(sti), 9);
            // exp((0.9482 - 0.99) / 0.1845) ≈ 0.80, raised to the floor of 1.
            Assert.Equal(1, LinkBudget.ComputeSuccessPercent(0.99));
            // exp(0.9482 / 0.1845) ≈ 171, cut to the ceiling of 100.
            Assert.Equal(100, LinkBudget.ComputeSuccessPercent(0));

            // A direct sound at 10 ms and a tail of the same energy from 15 ms (T = 0.8 s, V = 400):
            // the index of the impulse response, integrated numerically.
            time = 0.8;
            volume = 400;
            // With V = 400 and T = 0.8, every band of the second row is 0.163·400 / (0.5·0.8·4) =
            // 40.75, with 0.5 in every band and the noise 100 dB down.
            sti = LinkBudget.ComputeEffectiveError(delays, Row(Bands(0)), Row(Bands(0.163 * volume / (0.5 * time * 4))), Bands(time), Bands(0.5),
                volume, area, Bands(-100), LinkBudget.ErrorModel.CorrelatedErrors);
            // 13.8 / T = 17.25 per second, the energy decay rate for which e^(-13.8) is about
            // 10^-6 over T. The step is 10 µs.
            double rate = 13.8 / time, step = 1e-5;
            index = (frequencies.Select(f => 2 * Math.PI * f).Select(omega =>
            {
                // The direct sound adds a unit phasor at 10 ms.
                double real = Math.Cos(omega * 0.01), imaginary = Math.Sin(omega * 0.01);
                // A midpoint rule from 15 ms to 3 s. By 3 s the tail has fallen by
                // e^(-17.25·2.985), which is negligible.
                for (double t = 0.015 + step / 2; t < 3; t += step)
                {
                    // The tail density rate·e^(-rate(t - 0.015)) integrates to 1, the same energy
                    // as the direct sound.
                    real += rate * Math.Exp(-rate * (t - 0.015)) * Math.Cos(omega * t) * step;
                    imaginary += rate * Math.Exp(-rate * (t - 0.015)) * Math.Sin(omega * t) * step;
                }
                // The magnitude is divided by the total energy of 2 to give the modulation index
                // m.
                return Math.Sqrt(real * real + imaginary * imaginary) / 2;
            }).Select(m => Math.Max(-15, Math.Min(15, 10 * Math.Log10(m / (1 - m))))).Average() + 15) / 30;
            // Only four decimals, since the reference comes from numerical integration.
            Assert.Equal(index, sti, 4);
        }

        [Fact]
        public void LossModelFitSolvesItsNormalEquationsAndDrivesAJob()
        {
            // The fit writes its coefficients to this name in the working directory.
            string coefficientFile = "C:\\RemoteCoeffs.dat";
            // Both temporary files exist empty until written, and the finally block removes them
            // along with the coefficient file.
            string jobFile = Path.GetTempFileName();
            string brokenFile = Path.GetTempFileName();
            try
            {
                // Must run before 92, because the coefficient file is read from the path it writes
                // to.
                CoefficientFitter.FitCoefficients();
                var table = CoefficientFitter.BuildMeasurementTable();
                var reader = new ByteBuffer();
                reader.Load(File.ReadAllBytes(coefficientFile));
                // Seven doubles are read in order, one for each of the seven basis terms checked
                // below.
                double[] coefficients = Enumerable.Range(0, 7).Select(i => reader.ReadDouble()).ToArray();
                // Weighted least squares: the residuals, weighted by 1 / cost, are orthogonal to every basis term.
                for (int term = 0; term < 7; term++)
                {
                    // scale sums |basis[term]| so that the tolerance at 106 is relative to the
                    // size of that term.
                    double residual = 0, scale = 0;
                    foreach (var point in table)
                    {
                        double[] basis;
                        CoefficientFitter.ComputeBasis(point, out basis);
                        double predicted = basis.Zip(coefficients, (b, c) => b * c).Sum();
                        // Each residual is divided by its own Cost, the 1 / cost weighting, so a
                        // zero Cost in the table would divide by zero.
                        residual += basis[term] * (predicted - point.Cost) / point.Cost;
                        scale += Math.Abs(basis[term]);
                    }
                    Assert.True(Math.Abs(residual) < 1e-6 * scale, "term " + term);
                }

                // A job made here: the first reference case (60 x 362, 5000 at speed 57.4) at depth 103.5,
                // given in thousandths.
                var job = new ByteBuffer();
                // The header values and counts below are written in the same order that
                // ReadJobConfig reads them.
                job.WriteInt32(0);
                job.WriteInt32(0);
                job.WriteInt32(204);
                job.WriteInt32(60);
                // Sixty entries, each an index, the value 100 and a name "L0" to "L59".
                for (int i = 0; i < 60; i++)
                {
                    job.WriteInt32(i);
                    job.WriteInt32(100);
                    job.WriteString("L" + i);
                }
                job.WriteInt32(362);
                // 103.5 given in thousandths.
                job.WriteInt32(103500);
                job.WriteInt32(5000);
                // 57.4·340 / 4 = 4879.
                job.WriteDouble(57.4 * 340 / 4);
                job.WriteDouble(1000);
                job.WriteString("first");
                job.WriteString("second");
                File.WriteAllBytes(jobFile, job.ToArray());
                List<CoefficientFitter.ResultRow> rows;
                string first, second;
                // The coefficients from the fit feed the rows, which is why this runs after
                // FitCoefficients.
                CoefficientFitter.ReadJobConfig(jobFile, coefficientFile, out rows, out first, out second);
                Assert.Equal(new[] { "first", "second" }, new[] { first, second });
                Assert.Equal(8, rows.Count);
                double[] reference;
                var deeper = table[0];
                deeper.Depth = 103.5;
                CoefficientFitter.ComputeBasis(deeper, out reference);
                double model = reference.Zip(coefficients, (b, c) => b * c).Sum();
                Assert.InRange(model, 0.8 * table[0].Cost, 1.2 * table[0].Cost);
                // The second row's expected value is 4·model / 2·1.1 = 2.2 times the model cost at
                // depth 103.5.
                Assert.Equal(4.0 * model / 2 * 1.1, rows[1].Value, 6);

                // A count the file cannot hold is refused.
                var broken = new ByteBuffer();
                broken.WriteInt32(0);
                broken.WriteInt32(0);
                broken.WriteInt32(204);
                // Claims a million entries, but the file ends right after this 16-byte header.
                broken.WriteInt32(1000000);
                File.WriteAllBytes(brokenFile, broken.ToArray());
                Assert.Throws<FormatException>(() => CoefficientFitter.ReadJobConfig(brokenFile, coefficientFile, out rows, out first, out second));
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup also works when a step
                // above failed early.
                File.Delete(jobFile);
                File.Delete(brokenFile);
                File.Delete(coefficientFile);
            }
        }

        /// <summary>
        /// The integrand x^Degree, whose exact integral the test works out in closed form.
        /// </summary>
        class Polynomial : IScalar
        {
            public int Degree;

            public double Scale(double value)
            {
                return Math.Pow(value, Degree);
            }
        }

        class Sine : IScalar
        {
            public double Scale(double value)
            {
                return Math.Sin(value);
            }
        }

        [Fact]
        public void GaussLegendreRulesIntegrateKnownFunctions()
        {
            // An n-point rule is exact for polynomials up to degree 2n - 1 (to the eight digits of the tables).
            var rules = new ISpectrumInfo[] { new GaussLegendre3(), new GaussLegendre4(), new GaussLegendre5(), new GaussLegendre6(), new GaussLegendre8() };
            foreach (var rule in rules)
            {
                // A 3-point rule gets degree 5, so the exact value is (3^6 - 1^6) / 6 = 121.33…
                int degree = 2 * rule.Count - 1;
                double exact = (Math.Pow(3, degree + 1) - Math.Pow(1, degree + 1)) / (degree + 1);
                double integral = new QuadratureIntegrator(new Polynomial { Degree = degree }, rule).Integrate(1, 3);
                // Relative tolerance, because exact grows quickly with the degree (3^16 / 16 for
                // the 8-point rule).
                Assert.True(Math.Abs(integral - exact) < 1e-6 * exact, rule.GetType().Name + ": " + integral + " vs " + exact);
            }
            var sine = new QuadratureIntegrator(new Sine(), new GaussLegendre8());
            // ∫ sin over 0 to π is 2.
            Assert.Equal(2.0, sine.Integrate(0, Math.PI), 9);
            // The integral divided by the interval length π: 2 / π.
            Assert.Equal(2.0 / Math.PI, sine.IntegrateUnitInterval(0, Math.PI), 9);
            // Bounds given in reverse order are rejected, not integrated with a sign change.
            Assert.Throws<ArgumentException>(() => sine.Integrate(1, 0));
            Assert.Throws<ArgumentNullException>(() => new QuadratureIntegrator(null, new GaussLegendre3()));
        }

        [Fact]
        public void TransformerTapPowerSelectsTheTapsWithinTheLimit()
        {
            // A 70.7 V line into an 8 ohm loudspeaker of four units: full tap 32 W, half tap 16 W.
            var array = new SolarArray("Line", "L1", 4.0, 70.7, 8.0);
            array.Elements.Add(new TransformerTap("full", 1.0));
            array.Elements.Add(new TransformerTap("half", 0.5));
            array.Elements.Add(new TransformerTap("double", 2.0));
            double root, power;
            // The half tap at the 5.0 limit succeeds with 16 W, and root comes back as 4.
            Assert.True(array.TryComputePower(array.Elements[1], 70.7, 1.0, 5.0, out root, out power));
            Assert.Equal(16.0, power, 9);
            Assert.Equal(4.0, root, 9);
            Assert.Equal("32 W (at full)", array.DescribePower(array.Elements[0], 70.7, 1.0));
            // The limit is per unit: 8 W x 4 units keeps the 32 W and 16 W taps and drops the 64 W one.
            ItemList taps = array.FilterByPower(70.7, 1.0, 8.0);
            Assert.Equal(new[] { "full", "half" }, Enumerable.Range(0, taps.Count).Select(i => taps[i].Label));
            // Filtering returns a new list and leaves Elements with all three taps.
            Assert.Equal(3, array.Elements.Count);
        }

        [Fact]
        public void RendererDrawingSequenceReachesTheInterfaceInOrder()
        {
            IProcessorHost renderer = new GlRenderer();
            // Read right after construction so the test inspects the interface instance created
            // last.
            OpenGLInterface gl = OpenGLInterface.LastCreated;
            Assert.True(renderer.IsActive());
            // The handle 42 set here comes back as ExtHDC at 238.
            renderer.Position = new IntPtr(42);
            renderer.Start();
            renderer.SetPolicy(Policy.None);
            renderer.Flush();
            renderer.SetMatrix(-1, 1, -1, 1, 0.1, 10);
            renderer.SetQuadAlt(0f, 0f, 0f, 1f);
            renderer.SetOptions(Options.Flag9 | Options.Flag15);
            renderer.SetKind(Kind2.Default);
            renderer.SetMode(Dimension.One);
            renderer.SetHsv(1f, 0f, 0f);
            renderer.SetRgb(0f, 0f, 0f);
            renderer.SetRgb(1f, 2f, 3f);
            renderer.Reset();
            renderer.Stop();
            renderer.Refresh();
            renderer.Close();
            Assert.Equal(new IntPtr(42), gl.ExtHDC);
            // Call 1 is the answer to the random challenge, left out of the comparison.
            Assert.Equal("auxInit", gl.Calls[1].Name);
            // SetMatrix expands to three calls, SetHsv(1, 0, 0) becomes the colour (1, 0, 0), and
            // each SetRgb becomes a vertex between the Begin and End pair.
            Assert.Equal(new[] {
                "auxInit(0)", "auxMakeCurrent()", "oglMatrixMode(5889)", "oglLoadIdentity()", "oglOrtho(-1, 1, -1, 1, 0.1, 10)",
                "oglClearColor(0, 0, 0, 1)", "oglClear(16640)", "oglEnable(2929)", "oglBegin(1)", "oglColor3f(1, 0, 0)",
                "oglVertex3f(0, 0, 0)", "oglVertex3f(1, 2, 3)", "oglEnd()", "oglSwapBuffers()", "auxMakeNoneCurrent()", "auxShutDown()" },
                gl.Calls.Where((call, i) => i != 1).Select(call => call.ToString()));
            // An unknown kind value throws instead of being passed through to the interface.
            Assert.Throws<ApplicationException>(() => renderer.SetKind((Kind2)99));
        }

        class Data : DataObject
        {
            public Data(Mode mode) : base(mode)
            {
            }
        }

        /// <summary>
        /// Registers its source and starts its runner in the constructor, then records the source
        /// version on each change notification.
        /// </summary>
        class Follower : Agent
        {
            public readonly List<long> Versions = new List<long>();
            public readonly AutoResetEvent Processed = new AutoResetEvent(false);

            public Follower(IProcessor output, IProcessor source) : base(output)
            {
                AddSource(source);
                InitRunner();
            }

            protected override void ProcessChanged(IList<IProcessor> changedSources)
            {
                foreach (var source in changedSources)
                {
                    long version;
                    source.Self.TryGetVersion(out version);
                    // ProcessChanged runs on the worker thread while the test reads Versions, so
                    // both lock the list.
                    lock (Versions)
                        Versions.Add(version);
                    Processed.Set();
                }
            }

            protected override void Work()
            {
            }
        }

        [Fact]
        public void AgentOnAWorkerProcessesAChangedDataObject()
        {
            var output = new Data(Mode.Off);
            var source = new Data(Mode.Manual);
            var agent = new Follower(output, source);
            Assert.Same(agent, output.Input);
            Assert.Contains(agent, source.Agents);
            // The first signal comes before any End, which records version 0.
            Assert.True(agent.Processed.WaitOne(5000));
            // Each End advances the source version, giving the sequence 0, 1, 2.
            source.End();
            Assert.True(agent.Processed.WaitOne(5000));
            source.End();
            Assert.True(agent.Processed.WaitOne(5000));
            lock (agent.Versions)
                Assert.Equal(new long[] { 0, 1, 2 }, agent.Versions);
            Assert.Equal(Agent.AgentStatus.Running, agent.Status);
            // One producing agent per data object.
            Assert.Throws<AgentException>(() => new Follower(output, new Data(Mode.Manual)));
        }
    }

    public class LoggerTests
    {
        // Runs in a fresh application domain, where the logger reads its settings file on first use.
        static void WriteAtEveryLevel()
        {
            // Writes one message at every Step value, so the filtering set by the settings file
            // decides what reaches the log.
            foreach (Step level in Enum.GetValues(typeof(Step)))
                Logger.Instance.Write("message " + level, level);
        }

        [Fact]
        public void LoggerWritesAtTheLevelItsSettingsFileSets()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string log = Path.Combine(folder, "run.log");
                // Warning level, a log path inside the temporary folder, and no appending.
                File.WriteAllLines(Path.Combine(folder, "sequenza.cfg"), new[] { "logfile = " + log, "loglevel = Warning", "logappend = false" });
                string previous = Environment.CurrentDirectory;
                // A fresh domain with the same setup, so the logger instance is created there and
                // reads the settings file anew.
                AppDomain domain = AppDomain.CreateDomain("logger", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    // Set before the callback, because the settings file is placed in this folder.
                    Environment.CurrentDirectory = folder;
                    // WriteAtEveryLevel is static, so the callback needs no object to carry into
                    // the other domain.
                    domain.DoCallBack(WriteAtEveryLevel);
                }
                finally
                {
                    Environment.CurrentDirectory = previous;
                    AppDomain.Unload(domain);
                }
                string[] lines = File.ReadAllLines(log);
                // Only levels Third to Fifth survive the Warning setting, and the text before " :
                // " on each line is stripped before comparing.
                Assert.Equal(new[] { "WARNING : message Third", "ERROR : message Fourth", "FATAL : message Fifth" },
                    lines.Select(line => line.Substring(line.IndexOf(" : ") + 3)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
