/*
 * Reads and writes several fixed-layout binary records through IIntegerReader and IIntegerWriter.
 * MotionClip and PatchData mirror their fields one for one, with fixed array sizes and padded
 * strings. FrameFile loads and saves a FrameSet file: a FileHeader, a placeholder set, then the
 * real set. FrameListFile handles list files: a header, a small counter block, a name table and a
 * leading record, then header.Entries records. SaveList writes its header twice so that TotalSize
 * can record where the name table ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BrivaTia
{
    /// <summary>
    /// One fixed-size record whose Process and Write handle the same fields in the same order.
    /// </summary>
    public class MotionClip : ISampleProcessor, ISampleWriter
    {
        public MotionHeader data;

        /// <summary>
        /// Fills every array and string so Write works on a fresh instance. Labels get 16 spaces
        /// and Payload 242, matching the fixed lengths Process reads and Write pads to.
        /// </summary>
        public MotionClip()
        {
            this.data.Title = "";
            this.data.Description = "";
            this.data.Position = new float[3];
            this.data.Rotation = new float[3];
            this.data.Scale = new float[3];
            this.data.Offset = new float[3];
            this.data.Note = "";
            this.data.Tracks = new MotionTrack[21];
            for (int i = 0; i < this.data.Tracks.Length; i++)
            {
                this.data.Tracks[i] = new MotionTrack();
                this.data.Tracks[i].Samples = new float[3];
                this.data.Tracks[i].Label = new string(' ', 16);
                this.data.Tracks[i].Curve = new short[72, 3];
                this.data.Tracks[i].Tag = "";
            }
            this.data.Payload = new string(' ', 242);
        }

        public bool IsEnabled
        {
            get
            {
                // Tests bit 7 (value 128) of Flags.
                return (this.data.Flags & 128) != 0;
            }
        }


        public bool IsItemEnabled(int index)
        {
            // Tests the lowest bit of the track's Index field.
            return (this.data.Tracks[index].Index & 1) != 0;
        }


        /// <summary>
        /// Always returns 0; nothing read is checked against a range.
        /// </summary>
        public int Process(IIntegerReader reader)
        {
            this.data.Title = reader.ReadString();
            this.data.Description = reader.ReadString();
            this.data.Flags = (int)reader.ReadInt32();
            this.data.Kind = reader.ReadInt16();
            this.data.Position = new float[3];
            for (int i = 0; i < 3; i++)
            {
                this.data.Position[i] = reader.ReadSingle();
            }
            this.data.Rotation = new float[3];
            for (int i = 0; i < 3; i++)
            {
                this.data.Rotation[i] = reader.ReadSingle();
            }
            this.data.Scale = new float[3];
            for (int i = 0; i < 3; i++)
            {
                this.data.Scale[i] = reader.ReadSingle();
            }
            this.data.Mode = (int)reader.ReadInt32();
            this.data.Param1 = reader.ReadInt16();
            this.data.Param2 = reader.ReadInt16();
            this.data.Offset = new float[3];
            for (int i = 0; i < 3; i++)
            {
                this.data.Offset[i] = reader.ReadSingle();
            }
            this.data.Note = reader.ReadString();
            this.data.StartFrame = (int)reader.ReadInt32();
            this.data.EndFrame = (int)reader.ReadInt32();
            // The array is allocated before use; MotionTrack is a struct, so each element already
            // exists and its fields can be assigned in place.
            this.data.Tracks = new MotionTrack[21];
            for (int track = 0; track < 21; track++)
            {
                this.data.Tracks[track].Minimum = reader.ReadSingle();
                this.data.Tracks[track].Maximum = reader.ReadSingle();
                this.data.Tracks[track].Value = reader.ReadSingle();
                this.data.Tracks[track].Weight = reader.ReadSingle();
                this.data.Tracks[track].Bias = reader.ReadSingle();
                this.data.Tracks[track].Gain = reader.ReadSingle();
                this.data.Tracks[track].Samples = new float[3];
                for (int i = 0; i < 3; i++)
                {
                    this.data.Tracks[track].Samples[i] = reader.ReadSingle();
                }
                this.data.Tracks[track].Label = reader.ReadStringLength(16);
                this.data.Tracks[track].Curve = new short[72, 3];
                // Reads the curve column by column, all 72 rows of column 0 first; Write uses the
                // same order.
                for (int column = 0; column < 3; column++)
                {
                    for (int row = 0; row < 72; row++)
                    {
                        this.data.Tracks[track].Curve[row, column] = reader.ReadInt16();
                    }
                }
                this.data.Tracks[track].Index = (int)reader.ReadInt32();
                this.data.Tracks[track].TrackKind = (int)reader.ReadInt32();
                this.data.Tracks[track].Tag = reader.ReadString();
            }
            this.data.Marker1 = (int)reader.ReadInt32();
            this.data.Marker2 = (int)reader.ReadInt32();
            this.data.LoopCount = (int)reader.ReadInt32();
            this.data.Speed = reader.ReadInt16();
            this.data.Payload = reader.ReadStringLength(242);
            return 0;
        }


        /// <summary>
        /// Writes the fields in Process's order. Position, Rotation, Scale, Offset, each track's
        /// Samples and Curve must be allocated with the expected sizes, as the constructor does.
        /// </summary>
        public void Write(IIntegerWriter writer)
        {
            writer.WriteString(this.data.Title);
            writer.WriteString(this.data.Description);
            writer.WriteInt32(this.data.Flags);
            writer.WriteInt16(this.data.Kind);
            for (int i = 0; i < 3; i++)
            {
                writer.WriteSingle(this.data.Position[i]);
            }
            for (int i = 0; i < 3; i++)
            {
                writer.WriteSingle(this.data.Rotation[i]);
            }
            for (int i = 0; i < 3; i++)
            {
                writer.WriteSingle(this.data.Scale[i]);
            }
            writer.WriteInt32(this.data.Mode);
            writer.WriteInt16(this.data.Param1);
            writer.WriteInt16(this.data.Param2);
            for (int i = 0; i < 3; i++)
            {
                writer.WriteSingle(this.data.Offset[i]);
            }
            writer.WriteString(this.data.Note);
            writer.WriteInt32(this.data.StartFrame);
            writer.WriteInt32(this.data.EndFrame);
            for (int track = 0; track < 21; track++)
            {
                writer.WriteSingle(this.data.Tracks[track].Minimum);
                writer.WriteSingle(this.data.Tracks[track].Maximum);
                writer.WriteSingle(this.data.Tracks[track].Value);
                writer.WriteSingle(this.data.Tracks[track].Weight);
                writer.WriteSingle(this.data.Tracks[track].Bias);
                writer.WriteSingle(this.data.Tracks[track].Gain);
                for (int i = 0; i < 3; i++)
                {
                    writer.WriteSingle(this.data.Tracks[track].Samples[i]);
                }
                // Label and Payload are written at fixed counts of 16 and 242 to match
                // ReadStringLength in Process.
                writer.WriteTextCount(this.data.Tracks[track].Label, 16);
                for (int column = 0; column < 3; column++)
                {
                    for (int row = 0; row < 72; row++)
                    {
                        writer.WriteInt16(this.data.Tracks[track].Curve[row, column]);
                    }
                }
                writer.WriteInt32(this.data.Tracks[track].Index);
                writer.WriteInt32(this.data.Tracks[track].TrackKind);
                writer.WriteString(this.data.Tracks[track].Tag);
            }
            writer.WriteInt32(this.data.Marker1);
            writer.WriteInt32(this.data.Marker2);
            writer.WriteInt32(this.data.LoopCount);
            writer.WriteInt16(this.data.Speed);
            writer.WriteTextCount(this.data.Payload, 242);
        }


        /// <summary>
        /// One of the 21 per-clip tracks; a struct, so copying it shares its arrays.
        /// </summary>
        public struct MotionTrack
        {
            public float Minimum;

            public float Maximum;

            public float Value;

            public float Weight;

            public float Bias;

            public float Gain;

            public float[] Samples;

            public string Label;

            public short[,] Curve;

            public int Index;

            public int TrackKind;

            public string Tag;
        }


        /// <summary>
        /// All clip fields in file order; also a struct holding references to its arrays.
        /// </summary>
        public struct MotionHeader
        {
            public string Title;

            public string Description;

            public int Flags;

            public short Kind;

            public float[] Position;

            public float[] Rotation;

            public float[] Scale;

            public int Mode;

            public short Param1;

            public short Param2;

            public float[] Offset;

            public string Note;

            public int StartFrame;

            public int EndFrame;

            public MotionTrack[] Tracks;

            public int Marker1;

            public int Marker2;

            public int LoopCount;

            public short Speed;

            public string Payload;
        }
    }


    /// <summary>
    /// Reads and writes files holding one FrameSet after a FileHeader and a placeholder set.
    /// </summary>
    public class FrameFile
    {
        public const string FrdExtension = "frd";

        /// <summary>
        /// Returns false with error set on failure. The default error covers a missing or empty
        /// file. The header must have Code 0 or 1, non-negative Entries and the expected TotalSize.
        /// Code 0 files are read as SpeakerData, from which only Flag and Sensitivity are copied.
        /// </summary>
        public static bool TryLoad(string path, out FrameSet frameSet, out string error)
        {
            frameSet = new FrameSet();
            error = path + " - file does not exist or is empty";
            byte[] array;
            if (!FileStore2.TryReadAllBytes(path, out array))
            {
                return false;
            }
            if (array.Length == 0)
            {
                return false;
            }

            ByteBuffer buffer = new ByteBuffer();
            buffer.Load(array);
            buffer.SeekInt64(0L);

            FileHeader header = new FileHeader();
            header.Process(buffer);

            if (header.Code != 1 && header.Code != 0)
            {
                error = "Unknown file version.";
                return false;
            }
            // The load requires field TotalSize to be exactly 31; Save writes that same value.
            if (header.Entries < 0 || header.TotalSize != 31)
            {
                error = "Unknown file format.";
                return false;
            }
            switch (header.Code)
            {
                case 0:
                    {
                        // Reads twice because the first set in the file is the placeholder Save
                        // writes; the second overwrites it.
                        SpeakerData speakerData = new SpeakerData();
                        speakerData.Process(buffer);
                        speakerData.Process(buffer);
                        frameSet.Flag = speakerData.Flag;
                        frameSet.Sensitivity = speakerData.Sensitivity;
                        break;
                    }
                case 1:
                    frameSet.Process(buffer);
                    frameSet.Process(buffer);
                    break;
            }
            return true;
        }


        /// <summary>
        /// Writes the header, then an empty FrameSet as the placeholder TryLoad skips, then the
        /// given set.
        /// </summary>
        public static void Save(string path, FrameSet frameSet)
        {
            ByteBuffer buffer = new ByteBuffer();

            FileHeader header = new FileHeader();
            header.Signature = "EASE\u0003\0";
            header.Revision = 1;
            header.Mode = 20;
            header.Label = "rd";
            header.Code = 1;
            header.Width = 3;
            header.Entries = 1;
            header.Stride = 20 + 864;
            header.TotalSize = 31;
            header.Write(buffer);

            FrameSet empty = new FrameSet();
            empty.Write(buffer);

            // Entries is 1 here, so exactly one real set follows the placeholder.
            for (short num = 1; num <= header.Entries; num += 1)
            {
                frameSet.Write(buffer);
            }
            byte[] array = buffer.ToArray();
            FileStore2.WriteAllBytes(path, array);
        }


        /// <summary>
        /// Round-trips one file: loads it and, if that works, saves it under the same path with "_"
        /// appended.
        /// </summary>
        public static void LoadDemo()
        {
            string text = "u:/EASE40Data/Amphitheatre-Arraytest/amphitheatre-arraytest-jdoe.frd";
            string text2 = text + "_";
            FrameSet frameSet;
            string text3;
            bool flag = FrameFile.TryLoad(text, out frameSet, out text3);
            if (!flag)
            {
                return;
            }
            FrameFile.Save(text2, frameSet);
        }
    }


    public class FrameListFile
    {
        /// <summary>
        /// A frame list is a header, a name table, a leading record and then header.Entries records.
        /// version must equal the header's Code field.
        /// </summary>
        public static bool TryLoadList(string path, int version, out List<FrameRecord> records, out string[] names, out string error)
        {
            records = new List<FrameRecord>();
            names = new string[0];
            error = path + " - file does not exist or is empty";
            byte[] array;
            if (!FileStore2.TryReadAllBytes(path, out array))
            {
                return false;
            }
            if (array.Length == 0)
            {
                return false;
            }
            ByteBuffer buffer = new ByteBuffer();
            buffer.Load(array);
            buffer.SeekInt64(0L);
            FileHeader header = new FileHeader();
            header.Process(buffer);
            // Unlike FrameFile, this check accepts any TotalSize of 31 or more.
            if (header.Entries < 0 || header.TotalSize < 31)
            {
                error = "Unknown file format.";
                return false;
            }
            if (header.Code != (short)version)
            {
                error = "Unknown file version.";
                return false;
            }
            buffer.ReadInt16();
            buffer.ReadInt32();
            int num = (int)buffer.ReadInt32();
            buffer.ReadInt32();
            if (num < 0 || num >= array.Length)
            {
                error = "Unknown file format.";
                return false;
            }
            // The stored count is one less than the number of names: a stored 2 means three
            // strings. SaveList writes names.Length - 1 for the same reason.
            names = new string[num + 1];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = buffer.ReadString();
            }
            // The leading record is read to move past it but is not returned; SaveList writes
            // firstRecord in this place.
            FrameRecord record = new FrameRecord();
            record.Process(buffer);
            for (int j = 0; j < (int)header.Entries; j++)
            {
                record = new FrameRecord();
                record.Process(buffer);
                records.Add(record);
            }
            return true;
        }


        /// <summary>
        /// Writes the header first with TotalSize 0, then the counter block and the name table. It
        /// then patches the header, and finally writes firstRecord and every record.
        /// </summary>
        public static void SaveList(string path, int version, List<FrameRecord> records, string[] names, string title, FrameRecord firstRecord)
        {
            ByteBuffer buffer = new ByteBuffer();

            FileHeader header = new FileHeader();
            header.Signature = "EASE\u0003\0";
            header.Revision = 2;
            header.Mode = 20;
            header.Label = title;
            header.Code = (short)version;
            header.Width = 1;
            header.Entries = records.Count;
            header.Stride = 154;
            header.TotalSize = 0;
            header.Write(buffer);

            // A 16-bit total of 16 plus each name's length plus 2: names "A" and "BC" give 16 + 3
            // + 4 = 23.
            short num = 16;
            for (int i = 0; i < names.Length; i++)
            {
                num += (short)(names[i].Length + 2);
            }
            buffer.WriteInt16(num);

            int num2 = 1;
            buffer.WriteInt32(num2);

            int num3 = names.Length - 1;
            buffer.WriteInt32(num3);

            int num4 = 0;
            buffer.WriteInt32(num4);

            for (int j = 0; j < names.Length; j++)
            {
                buffer.WriteString(names[j]);
            }
            // Takes the current 64-bit position and adds 1, then rewinds to offset 0 and rewrites
            // the header with TotalSize set. It then seeks back to TotalSize - 1, which is the end of the
            // name table, so the records follow there.
            header.TotalSize = (int)(buffer.ReadInt64() + 1L);
            buffer.WriteInt64(0L);
            header.Write(buffer);
            buffer.WriteInt64(header.TotalSize - 1L);
            firstRecord.Write(buffer);

            for (int k = 0; k < records.Count; k++)
            {
                records[k].Write(buffer);
            }
            byte[] array = buffer.ToArray();
            FileStore2.WriteAllBytes(path, array);
        }
    }


    /// <summary>
    /// Fixed-size record with a name, a few scalars and a 37 by 72 grid of Int16 values.
    /// </summary>
    public class PatchData : ISampleProcessor, ISampleWriter
    {
        public PatchHeader header;

        /// <summary>
        /// Allocates the grid so Write works before any Process call.
        /// </summary>
        public PatchData()
        {
            this.header.Grid = new short[37, 72];
        }

        /// <summary>
        /// Always returns 0. The grid is read with the 72 index outer and the 37 index inner, so
        /// values 0 to 36 fill the first column.
        /// </summary>
        public int Process(IIntegerReader reader)
        {
            this.header.Name = reader.ReadStringLength(16);
            this.header.Id = (int)reader.ReadInt32();
            this.header.Start = reader.ReadSingle();
            this.header.End = reader.ReadSingle();
            this.header.Kind = reader.ReadInt16();
            this.header.Layer = reader.ReadInt16();
            this.header.Count = (int)reader.ReadInt32();
            this.header.Grid = new short[37, 72];
            for (int i = 0; i < 72; i++)
            {
                for (int j = 0; j < 37; j++)
                {
                    this.header.Grid[j, i] = reader.ReadInt16();
                }
            }
            return 0;
        }


        /// <summary>
        /// Writes the fields in the order Process reads them, the grid again 37 values for each of
        /// the 72 columns.
        /// </summary>
        public void Write(IIntegerWriter writer)
        {
            // A null Name is written as an empty string padded to the fixed 16 characters.
            writer.WriteTextCount(this.header.Name ?? "", 16);
            writer.WriteInt32(this.header.Id);
            writer.WriteSingle(this.header.Start);
            writer.WriteSingle(this.header.End);
            writer.WriteInt16(this.header.Kind);
            writer.WriteInt16(this.header.Layer);
            writer.WriteInt32(this.header.Count);
            for (int i = 0; i < 72; i++)
            {
                for (int j = 0; j < 37; j++)
                {
                    writer.WriteInt16(this.header.Grid[j, i]);
                }
            }
        }


        /// <summary>
        /// All patch fields in file order; Grid is indexed [0..36, 0..71].
        /// </summary>
        public struct PatchHeader
        {
            public string Name;

            public int Id;

            public float Start;

            public float End;

            public short Kind;

            public short Layer;

            public int Count;

            public short[,] Grid;
        }
    }
}
