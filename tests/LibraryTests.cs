using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BrivaTia.Tests
{
    /// <summary>
    /// The loudspeaker library: written and read back through the loader, the shipped data file
    /// opened as a session, laid out by the array engine, checked by the setup validator, and its
    /// licence data.
    /// </summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder, and Dispose
        /// deletes it.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static string ShippedFile()
        {
            // The shipped library has to lie beside the test assembly.
            return Path.Combine(Path.GetDirectoryName(typeof(SpeakerItem).Assembly.Location), "WelriZo-v2.gll");
        }

        private static SpeakerItem Shipped()
        {
            SpeakerItem item;
            // The assert here makes every test that uses the shipped file fail at this point when
            // it is missing.
            Assert.True(SpeakerItemLoader.TryLoad(ShippedFile(), out item));
            return item;
        }

        private static Box MakeBox(string name, double weight)
        {
            Box box = new Box(name, name + " label");
            box.Offset = weight;
            box.Start = new PositionVector(0, 0, -0.3);
            // The last argument has to match the source definition name "Point" so that the
            // section can be linked to it.
            box.Sections.Add(new Panel2("LF", "LF", 0, 0, -0.1, "Point"));
            InputConfiguration layer = new InputConfiguration("Std", "Standard");
            InputItem input = new InputItem();
            input.Add("LF", "");
            layer.Items.Add(input);
            box.Layers.Add(layer);
            return box;
        }

        /// <summary>
        /// Two box types, a flown frame with two pin points, a frame-to-box and a box-to-box
        /// connector, a cabinet limit and a spherical source definition.
        /// </summary>
        private static SpeakerItem MakeLibrary()
        {
            SpeakerItem item = new SpeakerItem();
            item.Name = "Test array";
            item.Category = SpeakerItem.SpeakerKind.LineArray;
            Specification set = item.Set;
            SourceDefinition point = new SourceDefinition();
            point.Name = "Point";
            point.FilePath = "<SPHERE>";
            set.Sources.Add(point);
            set.BoxTypes.Add(MakeBox("A", 20));
            set.BoxTypes.Add(MakeBox("B", 30));
            SettingsEntry frame = new SettingsEntry("F", "Frame");
            frame.Enabled = true;
            frame.Weight = 12.5;
            frame.Children.Add(new Bone("1", 0, -0.1, 0.1));
            frame.Children.Add(new Bone("2", 0, 0.1, 0.1));
            set.FilterGroups.Add(frame);
            // Frame F to box A. The list holds two angles, and both are checked after reading
            // back.
            LookupTable hang = new LookupTable("F", "A", "F");
            hang.Table.Add(new SplayAngleList.Item(0.0));
            hang.Table.Add(new SplayAngleList.Item(-0.05));
            set.Connectors.Add(hang);
            LookupTable link = new LookupTable("A", "B", "");
            link.Table.Add(new SplayAngleList.Item(0.1));
            set.Connectors.Add(link);
            FrameLimits limit = new FrameLimits();
            // At most six cabinets under frame F.
            limit.Kind = FrameLimits.EntryKind.MaximumCabinets;
            limit.b = "F";
            limit.Value = 6;
            set.Limits.Add(limit);
            return item;
        }

        [Fact]
        public void LibraryWrittenThroughTheLoaderReadsBackWithItsBoxTypesFramesConnectorsAndLimits()
        {
            string path = Path.Combine(folder, "test.gll");
            SpeakerItemLoader.Save(path, MakeLibrary());

            SpeakerItem back;
            Assert.True(SpeakerItemLoader.TryLoad(path, out back));
            Assert.Equal("Test array", back.Name);
            Assert.Equal(SpeakerItem.SpeakerKind.LineArray, back.Category);
            Specification set = back.Set;
            Assert.Equal(new[] { "A", "B" }, Enumerable.Range(0, set.BoxTypes.Count).Select(i => set.BoxTypes[i].Name));
            Assert.Equal("B label", set.BoxTypes[1].Name3);
            Assert.Equal(30, set.BoxTypes[1].Offset);
            Assert.Equal(-0.3, set.BoxTypes[0].Start[2]);
            Assert.Equal("Point", set.BoxTypes[0].Sections[0].Comment);
            Assert.Equal("Std", set.BoxTypes[0].Layers[0].Name);
            Assert.Equal(1, set.BoxTypes[0].Layers[0].Items.Count);

            Assert.Equal(1, set.FilterGroups.Count);
            SettingsEntry frame = set.FilterGroups[0];
            Assert.Equal("F", frame.Name);
            Assert.Equal("Frame", frame.Name2);
            Assert.True(frame.Enabled);
            Assert.Equal(12.5, frame.Weight);
            Assert.Equal(2, frame.Children.Count);
            Assert.Equal(0.1, frame.Children[1].Transform[1]);

            Assert.Equal(2, set.Connectors.Count);
            Assert.Equal(new[] { "F", "A", "F" }, new[] { set.Connectors[0].Identifier, set.Connectors[0].Category, set.Connectors[0].Description });
            Assert.Equal(new[] { 0.0, -0.05 }, Enumerable.Range(0, set.Connectors[0].Table.Count).Select(i => set.Connectors[0].Table[i].Angle));
            Assert.Equal("", set.Connectors[1].Description);
            // The connector with an empty third name is still found when a third name, "F", is
            // given.
            Assert.Equal(1, set.Connectors.FindIndex("A", "B", "F"));

            Assert.Equal(1, set.Limits.Count);
            Assert.Equal(0, set.Limits.IndexOfEntry("F", FrameLimits.EntryKind.MaximumCabinets));
            Assert.Equal(6, set.Limits[0].Value);
            Assert.Equal("<SPHERE>", set.Sources[0].FilePath);

            // Every record reads what it wrote: saved again, the library gives the same bytes.
            string again = Path.Combine(folder, "again.gll");
            SpeakerItemLoader.Save(again, back);
            // Byte equality shows that no field is lost or reordered between writing and reading.
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(again));
        }

        [Fact]
        public void FilesOfAnotherKindCutOffOrMissingAreRefused()
        {
            string path = Path.Combine(folder, "test.gll");
            SpeakerItemLoader.Save(path, MakeLibrary());
            byte[] whole = File.ReadAllBytes(path);
            SpeakerItem item;

            // A source definition file is a record file of another kind.
            string other = Path.Combine(folder, "other.gss");
            GssFile.Save(other, new ArrayFile2());
            Assert.False(SpeakerItemLoader.TryLoad(other, out item));
            Assert.Null(item);

            string cut = Path.Combine(folder, "cut.gll");
            // Ten bytes short. The loader returns false with a null item, while SessionFactory
            // throws.
            File.WriteAllBytes(cut, whole.Take(whole.Length - 10).ToArray());
            Assert.False(SpeakerItemLoader.TryLoad(cut, out item));
            Assert.Null(item);
            // SessionFactory reports a damaged file as InvalidDataException, not as a false
            // result.
            Assert.Throws<InvalidDataException>(() => SessionFactory.Open(new FileInfo(cut)));

            Assert.False(SpeakerItemLoader.TryLoad(Path.Combine(folder, "missing.gll"), out item));
            Assert.Throws<FileNotFoundException>(() => SessionFactory.Open(new FileInfo(Path.Combine(folder, "missing.gll"))));

            // A readable library that is not a line array does not open as a session.
            SpeakerItem single = MakeLibrary();
            single.Category = SpeakerItem.SpeakerKind.Loudspeaker;
            string loudspeaker = Path.Combine(folder, "single.gll");
            SpeakerItemLoader.Save(loudspeaker, single);
            Assert.True(SpeakerItemLoader.TryLoad(loudspeaker, out item));
            Assert.Throws<ArgumentException>(() => SessionFactory.Open(new FileInfo(loudspeaker)));
        }

        [Fact]
        public void ShippedFileOpensThroughSessionFactoryWithItsBoxTypesAndFrames()
        {
            SessionLoader loader = SessionFactory.Open(new FileInfo(ShippedFile()));

            Assert.Equal(new[] { "key_10N", "key_10W", "key_5B", "key_5W" }, loader.SoundSources.Keys.OrderBy(k => k));
            IBand wide = loader.SoundSources["key_10W"];
            Assert.Equal(new[] { "LF", "HF" }, wide.Properties.Keys);
            // One input preset for each filter name the filter settings build, each input fed
            // through the file's filter group.
            Assert.Equal(88, wide.Tags.Count);
            ISection input = wide.Tags["10LC + 10LS02 + 10-STRAI"].Tokens.Single();
            Assert.True(input.Visible);
            Assert.Equal(new[] { 0, 1 }, input.Indexes);
            // Sections are linked to their source definition on opening.
            Assert.Equal("Point", loader.Gll.Set.BoxTypes[0].Sections[0].Auxiliary.Name);

            Assert.Equal(new[] { "FFrame", "FFrame1", "SFrame", "SFrame1" }, loader.Configuration.Keys.OrderBy(k => k));
            LabelEntry flown = loader.Configuration["FFrame"];
            Assert.True(flown.IsValid);
            Assert.Equal(8, flown.Entries.Count());
            Assert.Equal(20.0, flown.Weight);
            Assert.Equal(24, flown.Left.Value);
            LabelEntry stacked = loader.Configuration["SFrame"];
            // The stacking frame has no default layout, so it has no entries and is not valid.
            Assert.False(stacked.IsValid);
            Assert.Empty(stacked.Entries);
        }

        [Fact]
        public void ArrayEngineLaysOutTheShippedLibraryAndRefusesLayoutsThatBreakItsRules()
        {
            SpeakerItem item = Shipped();
            SpeakerArray3 array = new SpeakerArray3();
            array.UpdateFromRequest(item);
            TrackSequence layout = array.Configuration;
            Assert.Equal("FFrame", layout.GetBoxName());
            Assert.Equal(8, layout.Frames.Count);
            Assert.All(Enumerable.Range(0, 8), i => Assert.Equal("key_10N", layout.Frames[i].GetName()));
            array.Recalculate(item);
            Assert.Equal(8, array.Cabinets.Count);
            // The boxes hang one below the other.
            Assert.True(array.GetCabinetPosition(7)[2] < array.GetCabinetPosition(0)[2]);

            string message;
            // Validation gets copies. A layout that fails leaves array.Configuration untouched (8
            // frames below), and one that passes is taken over (SFrame further down).
            Assert.True(array.ValidateConfiguration(item, layout.Duplicate(), out message));

            TrackSequence tooMany = layout.Duplicate();
            // Twenty-five cabinets is more than the shipped library allows.
            tooMany.TrimFrames(item.Set, 25);
            Assert.Equal(25, tooMany.Frames.Count);
            Assert.False(array.ValidateConfiguration(item, tooMany, out message));
            Assert.Equal("The configuration contains more loudspeaker cabinets than allowed.", message);
            Assert.Equal(8, array.Configuration.Frames.Count);

            // Only the wide box stands on the stacking frame.
            TrackSequence stacked = layout.Duplicate();
            stacked.ApplyConnections(item.Set, item.Set.FilterGroups.IndexOf("SFrame"));
            stacked.TrimFrames(item.Set, 3);
            stacked.Frames[0].Reinitialize("key_10N", 2);
            Assert.False(array.ValidateConfiguration(item, stacked, out message));
            Assert.Equal("The configuration contains a combination of Box Types that is not allowed.", message);
            stacked.Frames[0].Reinitialize("key_10W", 2);
            Assert.True(array.ValidateConfiguration(item, stacked, out message));
            Assert.Equal("SFrame", array.Configuration.GetBoxName());

            // Every pair counts: the frame with a single cabinet, and the last two cabinets.
            TrackSequence single = stacked.Duplicate();
            // With one cabinet, the frame-to-box pair alone decides the result.
            single.TrimFrames(item.Set, 1);
            single.Frames[0].Reinitialize("key_10N", 2);
            Assert.False(array.ValidateConfiguration(item, single, out message));
            TrackSequence flown = layout.Duplicate();
            flown.ApplyConnections(item.Set, item.Set.FilterGroups.IndexOf("FFrame1"));
            flown.TrimFrames(item.Set, 3);
            flown.Frames[0].Reinitialize("key_5W", 2);
            flown.Frames[1].Reinitialize("key_5W", 2);
            flown.Frames[2].Reinitialize("key_5B", 2);
            // The first pair, 5W over 5W, is allowed; the last pair, 5W over 5B, is not, and that
            // is enough to refuse.
            Assert.False(array.ValidateConfiguration(item, flown, out message));
            Assert.Equal("The configuration contains a combination of Box Types that is not allowed.", message);
            flown.Frames[2].Reinitialize("key_5W", 2);
            Assert.True(array.ValidateConfiguration(item, flown, out message));

            TrackSequence unknown = layout.Duplicate();
            unknown.Frames[1].Reinitialize("key_5N", 2);
            Assert.False(array.ValidateConfiguration(item, unknown, out message));
            // The message names the unknown box type.
            Assert.Equal("The configuration refers to an unknown Box Type: key_5N", message);

            // A library preset that keeps the rules is laid out instead of the default; one that
            // breaks them gives way to the default.
            AdditionalDataFileList.Preset preset = new AdditionalDataFileList.Preset("Stack", "stack.xglc");
            preset.Configuration = stacked;
            item.Set.AdditionalDataFiles.Add(preset);
            SpeakerArray3 fromPreset = new SpeakerArray3();
            // A preset that passes validation replaces the default layout.
            fromPreset.UpdateFromRequest(item);
            Assert.Equal("SFrame", fromPreset.Configuration.GetBoxName());
            Assert.Equal(3, fromPreset.Configuration.Frames.Count);
            preset.Configuration = tooMany;
            // The same array is reused; an invalid preset puts it back to the default FFrame
            // layout of eight.
            fromPreset.UpdateFromRequest(item);
            Assert.Equal("FFrame", fromPreset.Configuration.GetBoxName());
            Assert.Equal(8, fromPreset.Configuration.Frames.Count);
        }

        [Fact]
        public void SetupValidatorPassesTheShippedLibraryAndReportsAMissingSideFile()
        {
            string warnings = "", errors = "";
            SpeakerItem item = Shipped();
            Assert.Equal(SetupValidator.ValidationResult.Success, new SetupValidator(item).ValidateAll(ref warnings, ref errors));
            Assert.Equal(SetupValidator.ValidationResult.Success, new SetupValidator(item).ValidateSources(ShippedFile(), ref warnings, ref errors));
            // warnings and errors are passed by ref and only added to, so they are cleared before
            // each failure the test expects.
            Assert.Equal("", errors);

            // A source definition whose file is not beside the library.
            string library = Path.Combine(folder, "test.gll");
            item.Set.Sources[0].FilePath = "horn.gss";
            Assert.Equal(SetupValidator.ValidationResult.Failure, new SetupValidator(item).ValidateSources(library, ref warnings, ref errors));
            Assert.Contains("Source Definition Point", errors);
            Assert.Contains("horn.gss", errors);
            Assert.Contains("could not be read", errors);
            // A failed read leaves the balloon unset.
            Assert.Null(item.Set.Sources[0].Balloon);

            // Once the file is there it is read into the source definition.
            GssFile.Save(Path.Combine(folder, "horn.gss"), new ArrayFile2());
            errors = "";
            Assert.Equal(SetupValidator.ValidationResult.Success, new SetupValidator(item).ValidateSources(library, ref warnings, ref errors));
            Assert.NotNull(item.Set.Sources[0].Balloon);

            // A preset whose layout file is missing, then there and read into the preset.
            SpeakerArray3 array = new SpeakerArray3();
            array.UpdateFromRequest(item);
            array.Configuration.TrimFrames(item.Set, 3);
            ByteBuffer layout = new ByteBuffer(true);
            array.Configuration.Write(layout);
            item.Set.AdditionalDataFiles.Add(new AdditionalDataFileList.Preset("Short", "short.xglc"));
            errors = "";
            Assert.Equal(SetupValidator.ValidationResult.Failure, new SetupValidator(item).ValidatePresets(library, ref warnings, ref errors));
            Assert.Contains("Preset Short", errors);
            Assert.Contains("The file could not be read.", errors);
            // The layout file is written only after the failing run, so the same preset first
            // fails and then passes.
            File.WriteAllBytes(Path.Combine(folder, "short.xglc"), layout.ToArray());
            errors = "";
            Assert.Equal(SetupValidator.ValidationResult.Success, new SetupValidator(item).ValidatePresets(library, ref warnings, ref errors));
            Assert.Equal(3, item.Set.AdditionalDataFiles[0].Configuration.Frames.Count);

            // A connector naming a box type the library does not have.
            item.Set.Connectors.Add(new LookupTable("key_10W", "key_5N", ""));
            // errors still holds earlier text here; Contains checks only the new message.
            Assert.Equal(SetupValidator.ValidationResult.Failure, new SetupValidator(item).ValidateAll(ref warnings, ref errors));
            Assert.Contains("refers to unknown lower box or frame", errors);
        }

        [Fact]
        public void LicenceBlobIsRefusedAndALibraryWithoutALicenceStillLoads()
        {
            // Sixty-four bytes counting up from 0 do not form a valid chain.
            byte[] blob = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray();
            Assert.False(new LicenseVerifier().VerifyChain(blob));

            SpeakerItem item = MakeLibrary();
            SampleItem licence = new SampleItem();
            licence.Data = blob;
            item.Set.FrameSetups.Add(licence);
            string path = Path.Combine(folder, "licensed.gll");
            SpeakerItemLoader.Save(path, item);

            // The blob comes back with the library, but no licence is built from it.
            SessionLoader loader = SessionFactory.Open(new FileInfo(path));
            SpeakerItem back = loader.Gll;
            Assert.Equal(blob, back.Set.FrameSetups[0].Data);
            // A blob that fails verification gives no sections, no coverage and no listing.
            Assert.Empty(back.Sections);
            Assert.False(back.Covers(LicenseVerifier.LicenseKind.Beta));
            Assert.False(back.IsListed());

            // Opening and laying out the library are not blocked by the missing licence.
            Assert.Equal(2, loader.SoundSources.Count);
            SpeakerArray3 array = new SpeakerArray3();
            array.UpdateFromRequest(back);
            // With no presets, the default layout uses frame F, the library's only frame.
            Assert.Equal("F", array.Configuration.GetBoxName());
            Assert.True(array.Configuration.Frames.Count > 0);
        }
    }
}
