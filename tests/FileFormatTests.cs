using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BrivaTia.Tests
{
    /// <summary>
    /// The host's legacy data files and the records inside them: what the code saves loads back
    /// the same, and files with another header are refused the way each reader says.
    /// </summary>
    public class FileFormatTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test writes into its own fresh
        /// folder and file names may repeat across tests.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fileformats-" + Guid.NewGuid().ToString("N"));

        public FileFormatTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            // The recursive delete removes everything a test wrote, including the companion files
            // the SPK saver puts beside its main file.
            Directory.Delete(this.folder, true);
        }

        private string PathOf(string name)
        {
            return Path.Combine(this.folder, name);
        }

        /// <summary>
        /// Serialises a record to bytes. The tests compare these arrays, so two records count as
        /// equal only when every field they write matches.
        /// </summary>
        private static byte[] Bytes(ISampleWriter record)
        {
            ByteBuffer buffer = new ByteBuffer();
            record.Write(buffer);
            return buffer.ToArray();
        }

        /// <summary>
        /// Returns what Process returns: 0 when the record was read, and -1 when its major version
        /// differs (see the framed-record test).
        /// </summary>
        private static int Read(ISampleProcessor record, byte[] bytes)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.Load(bytes);
            return record.Process(buffer);
        }

        // A file holding only the shared header, as the host writes it.
        private string HeaderFile(string name, string kind, int version, int format, int revision = 1)
        {
            // The file gets this header and nothing after it, so a loader that accepts it must
            // treat the body as empty. "version" lands in Code and "format" in TotalSize; the
            // loaders accept 31 there and refuse 32 with "Unknown file format."
            FileHeader header = new FileHeader();
            header.Signature = "EASE\u0003\0";
            header.Revision = revision;
            header.Mode = 20;
            header.Label = kind;
            header.Code = version;
            header.Width = 1;
            header.TotalSize = format;
            string path = this.PathOf(name);
            File.WriteAllBytes(path, Bytes(header));
            return path;
        }

        [Fact]
        public void FfcFileKeepsItsModels()
        {
            ModelFile wall = new ModelFile();
            wall.Title = "WALL";
            wall.Tag = "GROUP";
            wall.Row = 3;
            wall.Column = 4;
            wall.Level = 5;
            wall.IsVisible = true;
            wall.IsMarked = true;
            wall.Weights = new[] { 7, 8, 9 };
            string path = this.PathOf("room.ffc");
            // The second model keeps its defaults, so default values must survive the round trip
            // as well.
            ArrayFile.Save(path, new List<ModelFile> { wall, new ModelFile() });

            Assert.True(ArrayFile.TryLoad(path, out List<ModelFile> models, out string error), error);
            Assert.Equal(2, models.Count);
            Assert.Equal(Bytes(wall), Bytes(models[0]));
            Assert.Equal(Bytes(new ModelFile()), Bytes(models[1]));
        }

        [Fact]
        public void FarFileKeepsItsRoomsAndVersionZeroIsEmpty()
        {
            RoomData room = new RoomData();
            room.Code = "B7";
            room.Coefficients[3, 2] = 1.5f;
            string path = this.PathOf("rooms.far");
            FarFileStore.WriteFile(path, new List<RoomData> { room });

            Assert.True(FarFileStore.TryReadFile(path, out List<RoomData> rooms, out string error), error);
            Assert.Single(rooms);
            Assert.Equal(Bytes(room), Bytes(rooms[0]));

            // A header-only file of version 0 loads as a success with no rooms, not as a short or
            // broken file.
            Assert.True(FarFileStore.TryReadFile(this.HeaderFile("empty.far", "ar", 0, 31), out rooms, out error));
            Assert.Empty(rooms);
        }

        [Fact]
        public void FrameListFilesKeepTheirNamesAndFrames()
        {
            List<FrameRecord> frames = new List<FrameRecord> { new FrameRecord { Name = "R1", Type = "RADIATOR" }, new FrameRecord { Name = "R2", Type = "POINT" } };
            string[] names = { "first", "second" };
            string fra = this.PathOf("list.fra");
            string fhn = this.PathOf("list.fhn");
            // Both stores take the same frames and names. Only the version they stamp differs, and
            // the cross-checks below rely on that.
            FraFileStore.WriteFile(fra, frames, names);
            FhnFile.Save(fhn, frames, names);

            Assert.True(FraFileStore.TryReadFile(fra, out List<FrameRecord> read, out string[] readNames, out string error), error);
            Assert.Equal(names, readNames);
            Assert.Equal(new[] { "R1", "R2" }, read.ConvertAll(f => f.Name));
            Assert.Equal(new[] { "RADIATOR", "POINT" }, read.ConvertAll(f => f.Type));
            Assert.True(FhnFile.TryLoad(fhn, out read, out readNames, out error), error);
            Assert.Equal(names, readNames);
            Assert.Equal("R2", read[1].Name);

            // A sphere list (version 2) is not a radiator list (version 1), and the reverse.
            Assert.False(FraFileStore.TryReadFile(fhn, out read, out readNames, out error));
            Assert.Equal("Unknown file version.", error);
            Assert.False(FhnFile.TryLoad(fra, out read, out readNames, out error));
            Assert.Equal("Unknown file version.", error);
            // The body offset must lie behind the header, and a name table must hold a name.
            Assert.False(FraFileStore.TryReadFile(this.HeaderFile("short.fra", "ra", 1, 30, 2), out read, out readNames, out error));
            Assert.Equal("Unknown file format.", error);
        }

        [Fact]
        public void FbyFstAndFlmFilesKeepTheirRecords()
        {
            FbyRecord item = new FbyRecord();
            item.Data[0] = 1;
            item.Data[231] = 2;
            string fby = this.PathOf("a.fby");
            FbyFile.Save(fby, new List<FbyRecord> { item });
            Assert.True(FbyFile.TryLoad(fby, out List<FbyRecord> items, out string error), error);
            Assert.Equal(item.Data, Assert.Single(items).Data);

            // The record is built from raw bytes with one byte set deep inside it. The later byte
            // comparison then proves it writes back exactly what it read, position for position.
            byte[] shoebox = new byte[ShoeboxRecord.Size];
            shoebox[303] = 9;
            ShoeboxRecord box = new ShoeboxRecord();
            Read(box, shoebox);
            string fst = this.PathOf("a.fst");
            ShoeboxFileHandler.Save(fst, new List<ShoeboxRecord> { box, new ShoeboxRecord() });
            Assert.True(ShoeboxFileHandler.Load(fst, out List<ShoeboxRecord> boxes, out error), error);
            Assert.Equal(2, boxes.Count);
            Assert.Equal(shoebox, Bytes(boxes[0]));

            byte[] amphitheatre = new byte[FlmRecord.Size];
            amphitheatre[285] = 4;
            FlmRecord stand = new FlmRecord();
            Read(stand, amphitheatre);
            string flm = this.PathOf("a.flm");
            AmphitheatreFileHandler.Save(flm, new List<FlmRecord> { stand });
            Assert.True(AmphitheatreFileHandler.Load(flm, out List<FlmRecord> stands, out error), error);
            Assert.Equal(amphitheatre, Bytes(Assert.Single(stands)));
        }

        [Fact]
        public void FrdFileKeepsItsFrameSetAndReadsTheOldSpeakerRecord()
        {
            FrameSet set = new FrameSet();
            set.Flag = true;
            // 93.5 is exact in binary, so the equality check below needs no tolerance.
            set.Sensitivity = 93.5;
            string path = this.PathOf("a.frd");
            FrameFile.Save(path, set);
            Assert.True(FrameFile.TryLoad(path, out FrameSet read, out string error), error);
            Assert.True(read.Flag);
            Assert.Equal(93.5, read.Sensitivity);

            // Version 0: two fixed 604-byte speaker records, the second one counts; its enabled
            // flag sits at byte 90 and its sensitivity at byte 92.
            FileHeader header = new FileHeader();
            header.Signature = "EASE\u0003\0";
            header.Label = "rd";
            header.Entries = 1;
            header.TotalSize = 31;
            // The file holds 30 header bytes, then two 604-byte records. The second record starts
            // at 30 + 604 = 634, so its flag lands at byte 724 and its sensitivity at byte 726.
            byte[] file = new byte[30 + 2 * 604];
            Array.Copy(Bytes(header), file, 30);
            Array.Copy(BitConverter.GetBytes((short)-1), 0, file, 30 + 604 + 90, 2);
            // 88.25 is exact as a float, so widening it to double gives exactly 88.25.
            Array.Copy(BitConverter.GetBytes(88.25f), 0, file, 30 + 604 + 92, 4);
            File.WriteAllBytes(path, file);
            Assert.True(FrameFile.TryLoad(path, out read, out error), error);
            Assert.True(read.Flag);
            Assert.Equal(88.25, read.Sensitivity);
        }

        [Fact]
        public void SpkFileTrioKeepsHeaderLevelsAndPhases()
        {
            SpecFile spec = new SpecFile();
            spec.Header.data.Title = "LR14";
            spec.Header.data.Flags = 128;
            // Index 20 is the last of the 21 tracks and boxes, so the highest slot is covered by
            // the round trip.
            spec.Header.data.Tracks[20].Curve[71, 2] = -12;
            // The label is padded with spaces to 16 characters, and the header bytes must match
            // after loading.
            spec.Header.data.Tracks[3].Label = "1000 Hz         ";
            spec.Boxes[20].header.Name = "level";
            spec.Boxes[20].header.Grid[36, 71] = 42;
            spec.Phases[5].header.Grid[1, 2] = -7;
            string path = this.PathOf("lr14.spk");
            // Saving also writes .lob and .phs files beside the .spk under the same base name. The
            // next test uses them.
            Assert.True(SpecFile.TrySave(path, spec, out string error), error);

            Assert.True(SpecFile.TryLoad(path, out SpecFile read, out error), error);
            Assert.Equal(Bytes(spec.Header), Bytes(read.Header));
            Assert.Equal(21, read.Boxes.Length);
            for (int i = 0; i < 21; i++)
            {
                Assert.Equal(Bytes(spec.Boxes[i]), Bytes(read.Boxes[i]));
                Assert.Equal(Bytes(spec.Phases[i]), Bytes(read.Phases[i]));
            }
        }

        [Fact]
        public void SpkFileTrioNeedsItsLevelFileButNotItsPhaseFile()
        {
            string path = this.PathOf("b.spk");
            SpecFile spec = new SpecFile();
            spec.Boxes[0].header.Id = 5;
            Assert.True(SpecFile.TrySave(path, spec, out string error), error);
            // A level file in place of the phase file is refused; default phases stand in.
            File.Copy(this.PathOf("b.lob"), this.PathOf("b.phs"), true);
            Assert.True(SpecFile.TryLoad(path, out SpecFile read, out error), error);
            Assert.Equal(5, read.Boxes[0].header.Id);
            Assert.Equal(21, read.Phases.Length);
            Assert.Equal(0, read.Phases[0].header.Id);

            // Without its level file the trio does not load, even though a wrong phase file was
            // tolerated above.
            File.Delete(this.PathOf("b.lob"));
            Assert.False(SpecFile.TryLoad(path, out read, out error));
            Assert.False(SpecFile.TryLoad(this.PathOf("none.spk"), out read, out error));
        }

        [Fact]
        public void FedFileKeepsItsShapesAndReadsVersionZero()
        {
            ShapeFile shape = new ShapeFile();
            shape.Values[0] = 11;
            shape.Values[1] = 12;
            string path = this.PathOf("a.fed");
            SpeakerFile.Save(path, new List<ShapeFile> { shape });
            Assert.True(SpeakerFile.TryLoad(path, out List<ShapeFile> shapes, out string error), error);
            Assert.Equal(Bytes(shape), Bytes(Assert.Single(shapes)));

            // Version 0 holds two Int32 per shape behind a placeholder pair.
            FileHeader header = new FileHeader();
            header.Signature = "EASE\u0003\0";
            header.Label = "ed";
            header.Entries = 1;
            header.TotalSize = 31;
            ByteBuffer buffer = new ByteBuffer();
            header.Write(buffer);
            buffer.WriteInt32(0);
            buffer.WriteInt32(0);
            buffer.WriteInt32(21);
            buffer.WriteInt32(22);
            File.WriteAllBytes(path, buffer.ToArray());
            Assert.True(SpeakerFile.TryLoad(path, out shapes, out error), error);
            Assert.Equal(new[] { 21, 22 }, Assert.Single(shapes).Values);
        }

        [Fact]
        public void LoadersRefuseOtherVersionsAndFormats()
        {
            // Each loader is wrapped to return its result and message as one tuple, so a single
            // assertion checks both for every file kind.
            var loaders = new Dictionary<string, Func<string, Tuple<bool, string>>>
            {
                { "ffc", p => { bool ok = ArrayFile.TryLoad(p, out _, out string e); return Tuple.Create(ok, e); } },
                { "far", p => { bool ok = FarFileStore.TryReadFile(p, out _, out string e); return Tuple.Create(ok, e); } },
                { "fby", p => { bool ok = FbyFile.TryLoad(p, out _, out string e); return Tuple.Create(ok, e); } },
                { "frd", p => { bool ok = FrameFile.TryLoad(p, out _, out string e); return Tuple.Create(ok, e); } },
                { "fed", p => { bool ok = SpeakerFile.TryLoad(p, out _, out string e); return Tuple.Create(ok, e); } },
                { "fst", p => { bool ok = ShoeboxFileHandler.Load(p, out _, out string e); return Tuple.Create(ok, e); } },
                { "flm", p => { bool ok = AmphitheatreFileHandler.Load(p, out _, out string e); return Tuple.Create(ok, e); } },
            };
            foreach (var loader in loaders)
            {
                string ext = loader.Key;
                Assert.Equal(Tuple.Create(false, "Unknown file version."), loader.Value(this.HeaderFile("v." + ext, ext, 3, 31)));
                // The version is the one each loader accepts (2 for ffc, 1 for the rest). Only
                // TotalSize differs, so the format check is the one that fails.
                Assert.Equal(Tuple.Create(false, "Unknown file format."), loader.Value(this.HeaderFile("f." + ext, ext, ext == "ffc" ? 2 : 1, 32)));
                string missing = this.PathOf("missing." + ext);
                // The message begins with the full path exactly as it was passed in.
                Assert.Equal(Tuple.Create(false, missing + " - file does not exist or is empty"), loader.Value(missing));
            }
            // The old array file versions are no longer read.
            Assert.Equal(Tuple.Create(false, "Unknown file version."), loaders["ffc"](this.HeaderFile("old.ffc", "fc", 1, 31)));

            // The SPK header file must be of its own kind, with one record.
            Assert.False(SpecFile.TryLoad(this.HeaderFile("k.spk", "ob", 1, 31), out _, out string error));
            Assert.Equal("Unknown file format.", error);

            // The header alone, as the host's other files have it.
            HeaderReader reader = new HeaderReader();
            ByteBuffer buffer = new ByteBuffer();
            // HeaderReader takes a header of any kind; here it reads version 4 of an .fvt file.
            buffer.Load(File.ReadAllBytes(this.HeaderFile("h.fvt", "vt", 4, 31)));
            Assert.Equal(0, reader.Read(buffer));
            // Format reports the header's Code, Count its Entries (unset here, so 0) and Total its
            // TotalSize.
            Assert.Equal(4, reader.Format);
            Assert.Equal(0, reader.Count);
            Assert.Equal(31, reader.Total);
        }

        [Fact]
        public void FramedRecordsRoundTripAndSkipOtherVersions()
        {
            ArrayRecord group = new ArrayRecord();
            group.Revision = 3;
            group.Values = new[] { 4, 5, 6 };
            group.Payload.Position.Set(1, 2, 3);
            NamedValue value = new NamedValue("gain", -3.5);
            PositionedLabel label = new PositionedLabel("here", 1, 2, 3);
            label.Id = 8;
            NamedValue2 region = new NamedValue2("zone");
            region.Number = 12;
            Bone bone = new Bone("bone", 7, 8, 9);
            ParameterSet filter = new ParameterSet();
            filter.Gain = -6;
            ArraySourceEntry source = new ArraySourceEntry("name", "tag", filter);
            Skeleton skeleton = new Skeleton();
            skeleton.Materials.Enabled = true;
            skeleton.Materials.Value = 0.25;
            skeleton.Joints.FindIndex(new Node("j1", 1, 0, 0));
            skeleton.Joints.FindIndex(new Node("j2", 2, 0, 1));
            skeleton.Segments.Add(new VertexEntry("s", 1, 2));
            skeleton.Faces.Add(new FaceEntry("f", new[] { 1, 2 }));
            DetailedSkeleton detailed = new DetailedSkeleton();
            // The detailed skeleton is filled from the populated one, so it is not written empty.
            skeleton.CopyTo(detailed);

            ISampleWriter[] records = { group, value, label, region, bone, source, skeleton, detailed };
            foreach (ISampleWriter record in records)
            {
                byte[] bytes = Bytes(record);
                // Activator.CreateInstance with only a type needs a public parameterless
                // constructor, so every record type in the list must have one and must also
                // implement ISampleProcessor.
                ISampleProcessor copy = (ISampleProcessor)Activator.CreateInstance(record.GetType());
                Assert.Equal(0, Read(copy, bytes));
                // Writing the read copy must give the same bytes, so a round trip loses or
                // reorders nothing.
                Assert.Equal(bytes, Bytes((ISampleWriter)copy));

                // Another major version is skipped: -1, and the reader stands at the record's end.
                bytes[4] = 1;
                ByteBuffer buffer = new ByteBuffer();
                buffer.Load(bytes);
                Assert.Equal(-1, copy.Process(buffer));
                Assert.Equal(bytes.Length, buffer.ReadInt64());
            }
            ArrayRecord readGroup = new ArrayRecord();
            Read(readGroup, Bytes(group));
            Assert.Equal(new[] { 4, 5, 6 }, readGroup.Values);
            // Position is read back by index; index 1 holds the 2 from Set(1, 2, 3).
            Assert.Equal(2, readGroup.Payload.Position[1]);
        }

        [Fact]
        public void RecordListRoundTripsAndClonesItsItems()
        {
            NamedValueList values = new NamedValueList();
            values.Add(new NamedValue("a", 1));
            byte[] bytes = Bytes(values);
            NamedValueList copy = new NamedValueList();
            Assert.Equal(0, Read(copy, bytes));
            Assert.Equal(bytes, Bytes(copy));
            NamedValueList valuesCopy = values.Clone();
            // Clone copies the items themselves, not only the references to them.
            Assert.NotSame(values[0], valuesCopy[0]);
            Assert.Equal("a", valuesCopy[0].Label);
        }
    }
}
