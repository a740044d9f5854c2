/*
 * Runs the acoustic library end to end through xUnit facts. Each fact builds source definitions,
 * balloons or responses from small helpers, sends them through file writers and readers,
 * interpolation, band arithmetic, piston formulas and box predictions, and checks levels and
 * phases against values worked out by hand. Flat and Balloon give inputs whose level and phase are
 * known at every band and angle, so each expected number follows from simple arithmetic. xUnit
 * makes one instance per fact, so each fact gets its own temporary folder: the constructor creates
 * it and Dispose deletes it.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace BrivaTia.Tests
{
    /// <summary>
    /// Source definitions, directivity balloons, responses, piston models and the predictions
    /// built from them.
    /// </summary>
    public class AcousticTests : IDisposable
    {
        /// <summary>
        /// The Guid in the name keeps folders of runs made at the same time apart; the "N" format
        /// gives 32 hex digits without hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "acoustic-" + Guid.NewGuid().ToString("N"));

        public AcousticTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            // The recursive flag removes the files the facts wrote as well; without it, deleting a
            // folder that still holds files throws.
            Directory.Delete(this.folder, true);
        }

        private static double Radians(double degrees)
        {
            // CreateSpeaker and BuildCurve take radians, so the facts state angles in degrees and
            // convert here; for example, 30 becomes about 0.5236.
            return degrees * Math.PI / 180.0;
        }

        // A response with the same level (dB) and phase in every band.
        private static Waveform Flat(Spectrum spectrum, double level, double phase)
        {
            Waveform curve = new Waveform(spectrum.Clone());
            double[] levels = new double[spectrum.Count];
            double[] phases = new double[spectrum.Count];
            // Every band gets the same pair, so a reading at any band or position gives these
            // values back; with an empty spectrum both arrays stay empty.
            for (int i = 0; i < spectrum.Count; i++)
            {
                levels[i] = level;
                phases[i] = phase;
            }
            curve.Store(spectrum.Clone(), levels, phases, 0.0);
            return curve;
        }

        // Level (dB) of a response at the band whose centre is the given frequency.
        private static double LevelAt(ChannelModel curve, double hertz)
        {
            // The facts read levels through this helper and phases through GetAt; on the flat
            // inputs used here, the chosen band only matters where two responses differ in phase.
            return curve.Value(Scaling.ToPosition(hertz));
        }

        // A balloon on an axially symmetric 10 degree grid that falls by 1 dB per 10 degrees off
        // axis, with a phase of 0.1 rad per 10 degrees.
        private static SpeakerArray2 Balloon(Spectrum spectrum)
        {
            SphericalMath.SymmetryGrid grid = new SphericalMath.SymmetryGrid(SphericalMath.SymmetryKind.Axial, false, 10, 10);
            SpeakerArray2 balloon = new SpeakerArray2(grid, spectrum.Clone());
            for (int row = 0; row < grid.PhiCount(); row++)
            {
                double[] levels = new double[spectrum.Count];
                double[] phases = new double[spectrum.Count];
                for (int i = 0; i < spectrum.Count; i++)
                {
                    // Row r holds -r dB and 0.1·r rad, so row 3 (30 degrees) holds -3 dB and 0.3
                    // rad, and row 6 holds -6 dB, the values the later facts expect.
                    levels[i] = -row;
                    phases[i] = 0.1 * row;
                }
                // Only column 0 of each row is filled; the interpolation fact shows that this
                // balloon reads the same at azimuth 123 degrees.
                balloon.UpdateSpeaker(0, row, spectrum.Clone(), levels, phases, 0.0);
            }
            return balloon;
        }

        [Fact]
        public void SourceDefinitionWithBalloonAndResponsesReadsBackFromItsGssFile()
        {
            Spectrum thirds = Catalog.Get(Catalog.CatalogKind.b);
            ArrayFile2 definition = new ArrayFile2("Top", "Lab", ArrayFile2.ResolutionMode.ThirdOctave);
            definition.Filter = Balloon(thirds);
            definition.SetSpectrum(Flat(thirds, 96.5, 0.25));
            definition.Spacing = 16;
            // Severity.Info is the value the piston fact pairs with a circular piston; it is
            // written here so that its round trip, and the radius of 0.2, can be checked.
            definition.FilterType = Severity.Info;
            definition.Analysis = new CircularPistonSource { Radius = 0.2 };
            string path = Path.Combine(this.folder, "top.gss");

            Assert.True(GssFile.Save(path, definition));
            ArrayFile2 loaded;
            Assert.True(GssFile.TryRead(path, out loaded));

            Assert.Equal("Top", loaded.Title);
            Assert.Equal(ArrayFile2.ResolutionMode.ThirdOctave, loaded.Resolution);
            Assert.Equal(16, loaded.Spacing);
            // The timestamp read back equals the one saved, so reading does not renew it.
            Assert.Equal(definition.Timestamp, loaded.Timestamp);
            Assert.Equal(96.5, LevelAt(loaded.GetSpectrum(), 1000), 2);
            Assert.Equal(0.25, loaded.GetSpectrum().GetAt(0.0), 3);
            // Row 3 of the balloon read back gives -3 dB and a phase of 0.3 rad, the values
            // Balloon wrote for 30 degrees.
            Assert.Equal(-3.0, LevelAt(loaded.Filter.GetSpeaker(0, 3), 1000), 2);
            Assert.Equal(0.3, loaded.Filter.GetSpeaker(0, 3).GetAt(0.0), 3);
            Assert.Equal(Severity.Info, loaded.FilterType);
            Assert.Equal(0.2, ((CircularPistonSource)loaded.Analysis).Radius);

            // The library's record of the source definition carries the same data.
            SourceDefinition record = new SourceDefinition { Name = "Top", Balloon = definition };
            record.FilePath = path;
            // The record is written into one buffer, and its bytes are loaded into a second, fresh
            // buffer before it is parsed, so the parse sees only the serialised bytes; Process
            // returns 0 on success, as asserted.
            ByteBuffer buffer = new ByteBuffer();
            record.Write(buffer);
            ByteBuffer input = new ByteBuffer();
            input.Load(buffer.ToArray());
            SourceDefinition back = new SourceDefinition();
            Assert.Equal(0, back.Process(input));
            Assert.Equal("Top", back.Name);
            Assert.Equal(path, back.FilePath);
            Assert.Equal(-3.0, LevelAt(back.Balloon.Filter.GetSpeaker(0, 3), 1000), 2);

            // A file without the signature is refused.
            File.WriteAllBytes(path, new byte[64]);
            // The same path is overwritten, so the read sees only the zero bytes; loaded is not
            // checked after the refusal.
            Assert.False(GssFile.TryRead(path, out loaded));
        }

        [Fact]
        public void DirectivityInterpolatesBetweenNodesAndGivesIndexAndBeamWidth()
        {
            Spectrum thirds = Catalog.Get(Catalog.CatalogKind.b);
            SpeakerArray2 balloon = Balloon(thirds);

            // Half way between the 10 and 20 degree nodes; any azimuth of an axial balloon.
            Waveform between = balloon.CreateSpeaker(Radians(123), Radians(15), thirds);
            // Interpolation is linear in dB and in phase: (-1 + -2) / 2 = -1.5 dB and (0.1 + 0.2)
            // / 2 = 0.15 rad.
            Assert.Equal(-1.5, LevelAt(between, 1000), 2);
            Assert.Equal(0.15, between.GetAt(0.0), 3);
            // Asked for other bands, the result follows them, and the values hold because the
            // balloon is the same in every band.
            between = balloon.CreateSpeaker(Radians(123), Radians(15), Catalog.Get(Catalog.CatalogKind.c));
            Assert.Equal(-1.5, LevelAt(between, 1000), 2);
            Assert.Equal(0.15, between.GetAt(0.0), 3);

            // A vertically symmetric balloon falling by 1 dB per 10 degrees of azimuth: the left
            // half mirrors the right one, and both poles are single nodes.
            SphericalMath.SymmetryGrid vertical = new SphericalMath.SymmetryGrid(SphericalMath.SymmetryKind.Vertical, false, 10, 10);
            SpeakerArray2 sides = new SpeakerArray2(vertical, thirds.Clone());
            short[] rows;
            short[] columns;
            vertical.GetNodeIndices(out rows, out columns);
            for (int node = 0; node < rows.Length; node++)
            {
                // Pole nodes (row 0) get +5 dB so that a reading at a pole stands apart from any
                // column's level; the other nodes fall by 1 dB per column.
                sides.SetSpeaker(node, Flat(thirds, rows[node] == 0 ? 5 : -columns[node], 0));
            }
            // An azimuth of 15 degrees lies between columns 1 and 2, giving -1.5 dB, and 345
            // degrees mirrors it; at a polar angle of 0, an azimuth of 200 degrees still gives the
            // pole's 5 dB.
            Assert.Equal(-1.5, LevelAt(sides.CreateSpeaker(Radians(15), Radians(90), thirds), 1000), 2);
            Assert.Equal(-1.5, LevelAt(sides.CreateSpeaker(Radians(345), Radians(90), thirds), 1000), 2);
            Assert.Equal(5.0, LevelAt(sides.CreateSpeaker(Radians(200), 0, thirds), 1000), 2);

            // -6 dB is reached at 60 degrees off axis.
            double[] angles;
            balloon.ComputeSteeringAngles(0.0, thirds, 1.0 / 3.0, false, -6.0, out angles);
            // The angles come back one per band; the entry at the 1 kHz index is read.
            Assert.Equal(60.0, angles[thirds.IndexOfFrequency(1000)], 1);

            // A balloon of the same level everywhere radiates without directivity; one that is
            // silent behind radiates into half the sphere.
            SpeakerArray2 uniform = new SpeakerArray2(new SphericalMath.SymmetryGrid(SphericalMath.SymmetryKind.Axial, false, 10, 10), thirds.Clone());
            // The balloon is left as constructed, and it averages 0 dB, so its nodes start at 0
            // dB; the boolean gives 0 both ways here.
            Assert.Equal(0.0, uniform.ComputeAverageLevel(0.0, 1.0 / 3.0, false), 2);
            Assert.Equal(0.0, uniform.ComputeAverageLevel(0.0, 1.0 / 3.0, true), 1);
            SpeakerArray2 front = uniform.Clone();
            // Rows 10 to 18 are the polar angles 100 to 180 degrees; at -200 dB they add nothing,
            // while row 9 (90 degrees) stays at 0 dB.
            for (int row = 10; row < 19; row++)
            {
                front.SetSpeaker(row, Flat(thirds, -200, 0));
            }
            // With the flag false the average comes out at 2.82 dB; with it true it comes out at
            // 3.0 dB, close to 10·log10(2) ≈ 3.01 for half a sphere.
            Assert.Equal(2.82, front.ComputeAverageLevel(0.0, 1.0 / 3.0, false), 2);
            Assert.Equal(3.0, front.ComputeAverageLevel(0.0, 1.0 / 3.0, true), 1);
            Assert.Equal(3.0, LevelAt(front.ComputeSliceAt(thirds, 1.0), 1000), 1);
        }

        [Fact]
        public void ResponsesCombineResampleConvertAndGoThroughTheirTables()
        {
            Spectrum thirds = Catalog.Get(Catalog.CatalogKind.b);

            // Phase sum: equal responses add 6 dB; a lag of 1 ms cancels 500 Hz and adds 3 dB at 250 Hz.
            Waveform sum = Flat(thirds, 0, 0);
            sum.AttachFirst(Flat(thirds, 0, 0));
            // Two equal in-phase responses sum to twice the amplitude: 20·log10(2) ≈ 6.02 dB.
            Assert.Equal(6.02, LevelAt(sum, 1000), 2);
            Waveform late = Flat(thirds, 0, 0);
            late.Accumulate(0.001);
            late.AttachFirst(Flat(thirds, 0, 0));
            // 1 ms is half a period at 500 Hz, so the two cancel; at 250 Hz it is a quarter
            // period, a lag of π/2, giving an amplitude of √2 (+3.01 dB) at a phase of -π/4.
            Assert.True(LevelAt(late, 500) < -60);
            Assert.Equal(3.01, LevelAt(late, 250), 2);
            Assert.Equal(-Math.PI / 4, late.GetAt(Scaling.ToPosition(250)), 0.002);
            // Delay reads 0 after the sum, so the lag appears only in the summed phase.
            Assert.Equal(0.0, late.Delay);
            // The same sum in complex form.
            ForwardStage lateComplex = new ForwardStage(thirds.Clone());
            late = Flat(thirds, 0, 0);
            late.Accumulate(0.001);
            // ApplyTo writes the level and phase form into the complex stage; AttachAll then sums
            // the array of stages and gives the same three results as the form above.
            late.ApplyTo(lateComplex);
            ForwardStage early = new ForwardStage(thirds.Clone());
            Flat(thirds, 0, 0).ApplyTo(early);
            lateComplex.AttachAll(new Stage[] { early });
            Assert.Equal(3.01, LevelAt(lateComplex, 250), 2);
            Assert.Equal(-Math.PI / 4, lateComplex.GetAt(Scaling.ToPosition(250)), 0.002);
            Assert.True(LevelAt(lateComplex, 500) < -60);
            Assert.Equal(0.0, lateComplex.Delay);

            // Adding and subtracting in dB.
            Waveform added = Flat(thirds, 3, 0.5);
            added.AttachSecond(Flat(thirds, 4, 0.25));
            // AttachSecond adds both parts: 3 + 4 = 7 dB and 0.5 + 0.25 = 0.75 rad; AttachThird
            // below subtracts them, giving -1 dB and 0.25 rad.
            Assert.Equal(7.0, LevelAt(added, 1000), 2);
            Assert.Equal(0.75, added.GetAt(0.0), 3);
            Waveform subtracted = Flat(thirds, 3, 0.5);
            subtracted.AttachThird(Flat(thirds, 4, 0.25));
            Assert.Equal(-1.0, LevelAt(subtracted, 1000), 2);
            Assert.Equal(0.25, subtracted.GetAt(0.0), 3);

            // Level curves without phase: WriteFirst adds a response in dB, WriteLast subtracts it.
            MainSection level = new MainSection(thirds.Clone());
            level.SetValue(100);
            level.WriteFirst(Flat(thirds, 6, 0));
            // 100 + 6 = 106, then 106 - 10 = 96.
            Assert.Equal(106.0, level.ValueAt(0.0), 2);
            level.WriteLast(Flat(thirds, 10, 0));
            Assert.Equal(96.0, level.ValueAt(0.0), 2);

            // Resampling a flat response onto octave bands keeps it flat.
            Waveform octaves = Flat(thirds, 80, 0).FromSamples(Catalog.Get(Catalog.CatalogKind.c));
            // The result takes the band count of the requested spectrum, and the flat level
            // survives at both 1 kHz and 125 Hz.
            Assert.Equal(Catalog.Get(Catalog.CatalogKind.c).Count, octaves.Settings.Count);
            Assert.Equal(80.0, LevelAt(octaves, 1000), 1);
            Assert.Equal(80.0, LevelAt(octaves, 125), 1);

            // dB and linear: 20 dB is an amplitude of 10 and a power of 100, also through the
            // complex form and back.
            Waveform twenty = Flat(thirds, 20, 0.5);
            Spectrum layout;
            double[] first;
            double[] second;
            double offset;
            twenty.UnpackAlt(out layout, out first, out second, out offset);
            // UnpackAlt gives the amplitude 10^(20/20) = 10; Export gives the power 10^(20/10) =
            // 100.
            Assert.Equal(10.0, first[0], 6);
            twenty.Export(out layout, out first, out second, out offset);
            Assert.Equal(100.0, first[0], 6);
            ForwardStage complex = new ForwardStage(thirds.Clone());
            twenty.ApplyTo(complex);
            complex.ExtractPair(out layout, out first, out second, out offset);
            // The complex form holds 10·cos 0.5 ≈ 8.776 and 10·sin 0.5 ≈ 4.794; converting back
            // gives 20 dB and 0.5 rad.
            Assert.Equal(10.0 * Math.Cos(0.5), first[0], 3);
            Assert.Equal(10.0 * Math.Sin(0.5), second[0], 3);
            Waveform back = new Waveform(thirds.Clone());
            complex.ApplyTo(back);
            Assert.Equal(20.0, LevelAt(back, 1000), 2);
            Assert.Equal(0.5, back.GetAt(0.0), 3);

            // A response's rows in table form and back.
            DataTable table = ResponseDataTables.CreateLevelPhaseTable(added);
            // The table has one row per band; changing the Level cell of the 1 kHz row alters only
            // that band, so 500 Hz keeps added's 7 dB and the phase stays 0.75.
            Assert.Equal(thirds.Count, table.Rows.Count);
            table.Rows[thirds.IndexOfFrequency(1000)]["Level"] = 50.0;
            Waveform fromTable = ResponseDataTables.ToLevelPhaseModel(table, thirds.Clone());
            Assert.Equal(50.0, LevelAt(fromTable, 1000), 2);
            Assert.Equal(7.0, LevelAt(fromTable, 500), 2);
            Assert.Equal(0.75, fromTable.GetAt(0.0), 2);
            ImpedanceModel impedance = new ImpedanceModel(thirds.Clone());
            double[] ohms = new double[thirds.Count];
            for (int i = 0; i < ohms.Length; i++)
            {
                ohms[i] = 8.0;
            }
            // A flat 8 ohm curve with zero phase; its table shows 8 in column "1", and converted
            // back, its last band still reads 8.
            impedance.Assign(thirds.Clone(), ohms, new double[thirds.Count], 0.0);
            DataTable impedanceTable = ResponseDataTables.CreateImpedanceTable(impedance);
            Assert.Equal(8.0, (double)impedanceTable.Rows[0]["1"], 3);
            ResponseDataTables.ToImpedanceModel(impedanceTable, thirds.Clone()).UnpackAlt(out layout, out first, out second, out offset);
            Assert.Equal(8.0, first[thirds.Count - 1], 3);
        }

        [Fact]
        public void PistonModelsFollowTheirFormulas()
        {
            Spectrum thirds = Catalog.Get(Catalog.CatalogKind.b);
            // The wavenumber k = 2πf/c for 1 kHz at 340 m/s, about 18.48 rad/m.
            double k = 2 * Math.PI * 1000 / 340.0;
            // Source definitions whose directivity is a piston model, on a flat 90 dB response.
            ArrayFile2 definition = Definition("piston", 90).Balloon;
            definition.FilterType = Severity.Info;
            definition.Analysis = new CircularPistonSource { Radius = 0.1 };
            Waveform curve;
            definition.BuildCurve(0, 0, thirds, out curve);
            Assert.Equal(90.0, LevelAt(curve, 1000), 2);
            // 2 J1(x) / x at x = k a sin(30 degrees).
            double x = k * 0.1 * 0.5;
            double j1 = 0.0;
            for (int m = 0; m < 30; m++)
            {
                j1 += Math.Pow(-1, m) * Math.Pow(x / 2, 2 * m + 1) / (Factorial(m) * Factorial(m + 1));
            }
            definition.BuildCurve(Radians(30), Radians(70), thirds, out curve);
            // 2·J1(x)/x ≈ 0.897, or about -0.94 dB, so the expected level is about 89.1 dB; the 70
            // degree angle does not enter the expected value.
            Assert.Equal(90 + 20 * Math.Log10(Math.Abs(2 * j1 / x)), LevelAt(curve, 1000), 1);

            // sin(x)/x per side; an azimuth of 90 degrees turns the width towards the listener.
            definition.FilterType = Severity.Error;
            definition.Analysis = new RectangularPistonSource { Width = 0.4, Height = 0.1 };
            definition.BuildCurve(0, 0, thirds, out curve);
            Assert.Equal(90.0, LevelAt(curve, 1000), 2);
            // w = k × 0.2, half the 0.4 m width times k, about 3.696 rad.
            double w = k * 0.2;
            definition.BuildCurve(Radians(90), Radians(90), thirds, out curve);
            // sin(w)/w ≈ -0.1425, about -16.9 dB, so the expected level is about 73.1 dB; its
            // negative sign shows as a phase of magnitude π, asserted next.
            Assert.Equal(90 + 20 * Math.Log10(Math.Abs(Math.Sin(w) / w)), LevelAt(curve, 1000), 1);
            Assert.Equal(Math.PI, Math.Abs(curve.GetAt(0.0)), 2);
        }

        private static double Factorial(int n)
        {
            // For n = 0 and 1 the loop does not run and the result is 1; a double holds 30!, which
            // lies beyond the range of long.
            double result = 1;
            for (int i = 2; i <= n; i++)
            {
                result *= i;
            }
            return result;
        }

        // A source definition with a uniform balloon and a flat sensitivity.
        private static SourceDefinition Definition(string name, double sensitivity)
        {
            Spectrum thirds = Catalog.Get(Catalog.CatalogKind.b);
            ArrayFile2 data = new ArrayFile2(name, "", ArrayFile2.ResolutionMode.ThirdOctave);
            // The balloon is left as constructed, and it averages 0 dB in the directivity fact, so
            // the source radiates its flat sensitivity in every direction.
            data.Filter = new SpeakerArray2(new SphericalMath.SymmetryGrid(SphericalMath.SymmetryKind.Axial, false, 10, 10), thirds.Clone());
            data.SetSpectrum(Flat(thirds, sensitivity, 0));
            SourceDefinition definition = new SourceDefinition { Name = name, Balloon = data };
            return definition;
        }

        [Fact]
        public void BoxPredictsTheSumOfItsSectionsAtAListener()
        {
            Spectrum thirds = Catalog.Get(Catalog.CatalogKind.b);
            Box box = new Box("Top", "T");
            Panel2 left = new Panel2("L", "L", -0.5, 0, 0, "hf");
            left.Auxiliary = Definition("hf", 90);
            Panel2 right = new Panel2("R", "R", 0.5, 0, 0, "hf");
            // Both sections share one definition object, so setting MaxVoltage on left's
            // definition below also applies to right.
            right.Auxiliary = left.Auxiliary;
            box.Sections.Add(left);
            box.Sections.Add(right);
            JobConfig config = new JobConfig("Top", 3, 0);
            Environment2 air = new Environment2(new BaseEnvironment(), thirds);

            // Both sections 10 m away on their main axis: 90 dB - 20 dB each, +6 dB together.
            PositionVector listener = new PositionVector(0, -10, 0);
            // Each section sits 0.5 m off to the side of the line to the listener: √(0.5² + 10²) =
            // √100.25 ≈ 10.0125 m, a loss of about 20.01 dB, so the two together give about 76.0
            // dB.
            double distance = Math.Sqrt(100.25);
            Waveform result;
            box.Analyze(listener, air, config, thirds, out result);
            Assert.Equal(90 - 20 * Math.Log10(distance) + 6.02, LevelAt(result, 1000), 1);
            // The expected delay is the distance divided by air.MasterGain.
            Assert.Equal(distance / air.MasterGain, result.Delay, 6);

            // One section alone.
            box.AnalyzeSubset(listener, air, config, new[] { 1 }, thirds, out result);
            // Only index 1, the right section, is summed: about 70.0 dB.
            Assert.Equal(90 - 20 * Math.Log10(distance), LevelAt(result, 1000), 1);

            // A section turned sideways is heard 90 degrees off its axis: 9 dB down.
            Panel2 turned = new Panel2("S", "S", 0, 0, 0, "side");
            turned.Auxiliary = Definition("side", 90);
            turned.Auxiliary.Balloon.Filter = Balloon(thirds);
            turned.Placement.Direction.Set(Math.PI / 2, 0, 0);
            box.Sections.Add(turned);
            box.AnalyzeSubset(listener, air, config, new[] { 2 }, thirds, out result);
            // The turned section sits at the origin, exactly 10 m away (-20 dB), and its balloon's
            // row 9 (90 degrees) gives -9 dB: 61 dB.
            Assert.Equal(90 - 20 - 9, LevelAt(result, 1000), 1);
            // Removing the section leaves only left and right for the maximum-level check.
            box.Sections.RemoveAt(2);

            // Maximum level at 1 m: 90 dB at 2.83 V driven with 28.3 V is 110 dB; a section whose
            // filter raises the level by 6 dB reaches its limit 6 dB earlier.
            left.Auxiliary.Balloon.Level.MaxVoltage = 28.28427;
            config.GetPrimary(1).Gain = 6;
            config.ClearEnvironment();
            Assert.Equal(104.0, box.MinimumResponse(config, thirds).ValueAt(0.0), 1);

            // Asked for other bands, every section's filter is worked out again for them.
            Spectrum octaves = Catalog.Get(Catalog.CatalogKind.c);
            config.Predict(0, octaves);
            // Predict is first called for index 0 and then checked for index 1, whose result must
            // carry the octave bands.
            Assert.True(config.Predict(1, octaves).Settings.IsSameAs(octaves));
        }

        [Fact]
        public void BalloonExportsReadBackInTheFormatsTheCodeWrites()
        {
            Spectrum thirds = Catalog.Get(Catalog.CatalogKind.b);
            ArrayFile2 definition = new ArrayFile2("Top", "Lab", ArrayFile2.ResolutionMode.ThirdOctave);
            definition.Filter = Balloon(thirds);
            definition.SetSpectrum(Flat(thirds, 96, 0));
            // SPK holds a full sphere in 5 degree steps.
            SphericalMath.SymmetryGrid grid = new SphericalMath.SymmetryGrid(SphericalMath.SymmetryKind.None, false, 5, 5);
            BalloonData balloon;
            BalloonData.FromExport(definition, new CabinetSpecs(), grid, Catalog.Get(Catalog.CatalogKind.c), out balloon);
            int band = balloon.Frequencies.IndexOfFrequency(1000);
            // Column 6 of the 5 degree grid is 30 degrees; the export stores the -3 dB node as
            // 3.0, with phase 0.3 and a sensitivity of 96.
            Assert.Equal(3.0, balloon.Balloons[band].Real[0, 6], 1);
            Assert.Equal(0.3, balloon.Balloons[band].Phase[0, 6], 2);
            Assert.Equal(96.0, balloon.Sensitivity[band], 1);

            BalloonData loaded = null;
            string path = null;
            // The loop writes and reads each format in turn; after it, loaded and path hold the
            // results of EaseSpk, the last format.
            foreach (BalloonData.FileFormat format in new[] { BalloonData.FileFormat.EaseXhn, BalloonData.FileFormat.Cadp2Gdf, BalloonData.FileFormat.UlyssesUnf, BalloonData.FileFormat.ClfText, BalloonData.FileFormat.EaseSpk })
            {
                path = Path.Combine(this.folder, "top." + BalloonData.GetFileExtension(format));
                string error;
                string warnings;
                // The error text becomes the assertion message, so a failing format reports its
                // reason.
                Assert.True(BalloonData.SaveToFile(balloon, format, path, out error, out warnings), error);
                Assert.True(BalloonData.LoadFile(path, out loaded, out error), format + ": " + error);
                int loadedBand = loaded.Frequencies.IndexOfFrequency(1000);
                // Dividing 30 by the loaded grid's step finds 30 degrees on any grid: column 6 at
                // 5 degrees, column 3 at 10.
                int column = (int)(30 / loaded.AngleGrid.RadialStep);
                Assert.Equal(3.0, loaded.Balloons[loadedBand].Real[0, column], 1);
                Assert.Equal(0.3, loaded.Balloons[loadedBand].Phase[0, column], 2);
                Assert.Equal(96.0, loaded.Sensitivity[loadedBand], 1);
            }

            // An SPK file read in on its 10 degree grid is written back to SPK and reads the same.
            Assert.Equal(10, loaded.AngleGrid.RadialStep);
            string again = Path.Combine(this.folder, "again." + BalloonData.GetFileExtension(BalloonData.FileFormat.EaseSpk));
            string spkError;
            string spkWarnings;
            Assert.True(BalloonData.SaveToFile(loaded, BalloonData.FileFormat.EaseSpk, again, out spkError, out spkWarnings), spkError);
            BalloonData reloaded;
            Assert.True(BalloonData.LoadFile(again, out reloaded, out spkError), spkError);
            Assert.Equal(3.0, reloaded.Balloons[reloaded.Frequencies.IndexOfFrequency(1000)].Real[0, 3], 1);
            Assert.Equal(0.3, reloaded.Balloons[reloaded.Frequencies.IndexOfFrequency(1000)].Phase[0, 3], 2);

            // The last one read back into a source definition again.
            ArrayFile2 model;
            // The model's balloon gives -3 dB at 30 degrees through CreateSpeaker on its own grid,
            // and its response keeps the 96 dB sensitivity.
            Assert.True(BalloonData.ToSpeakerModel(loaded, 100, 8, path, out model));
            Assert.Equal(-3.0, LevelAt(model.Filter.CreateSpeaker(0, Radians(30), model.Filter.Grid), 1000), 1);
            Assert.Equal(96.0, LevelAt(model.GetSpectrum(), 1000), 1);
        }
    }
}
