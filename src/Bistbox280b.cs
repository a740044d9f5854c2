/*
 * Reads and writes two kinds of binary data. ArraySourceEntry stores a tag, a name and a
 * ParameterSet as a versioned block. The Shoebox and Amphitheatre handlers load and save whole
 * record files behind a FileHeader. Load checks the header's Code, Entries and TotalSize, skips
 * one leading record and then reads Entries records; Save writes the header, one default record
 * and then the list, so the two match. EntryList answers whether any LicenseVerifier in it passes
 * a given check, and ListItemCollection copies itself into a new instance.
 */
namespace BrivaTia
{
    public class ArraySourceEntry : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable
    {
        
        private string tag = "";
        private string name = "";
        
        
        /// <summary>
        /// Process fills this in place; Duplicate gives the copy a clone of it.
        /// </summary>
        private ParameterSet data = new ParameterSet();
        
        /// <summary>
        /// Not part of the binary block: Write and Process leave it out.
        /// </summary>
        private string note = "";
        
        public ArraySourceEntry()
        {
        }
        
        public ArraySourceEntry(string name, string tag, ParameterSet data)
        {
            this.name = name;
            this.tag = tag;
            this.data = data;
        }
        
        public ArraySourceEntry Duplicate()
        {
            ArraySourceEntry copy = new ArraySourceEntry();
            copy.Tag = this.Tag;
            copy.Name = this.Name;
            copy.Data = this.data.Clone();
            return copy;
        }
        
        public string Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }
        
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        
        public ParameterSet Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }
        
        public string Note
        {
            get
            {
                return this.note;
            }
            set
            {
                this.note = value;
            }
        }
        
        /// <summary>
        /// Only version 0 is accepted. Every exit after the size check seeks to start + size, so
        /// the reader always ends past the block. Size &lt;= 0 returns -1 without seeking. A
        /// negative flag keeps the current fields and returns 0.
        /// </summary>
        public int Process(IIntegerReader reader)
        {
            long start = reader.ReadInt64();
            int size = reader.ReadInt32();
            if (size <= 0)
            {
                return -1;
            }
            short version = reader.ReadInt16();
            if (version < 0 || version > 0)
            {
                reader.SeekInt64(start + size);
                return -1;
            }
            short flag = reader.ReadInt16();
            if (flag >= 0)
            {
                this.tag = reader.ReadString();
                this.name = reader.ReadString();
                // If the ParameterSet read fails, tag and name have already been overwritten. The
                // method still skips to the block end and returns -1.
                if (this.data.Process(reader) != 0)
                {
                    reader.SeekInt64(start + size);
                    return -1;
                }
            }
            reader.SeekInt64(start + size);
            return 0;
        }
        
        /// <summary>
        /// After start and size, fields go out in the order Process reads them: version, flag, tag,
        /// name, data.
        /// </summary>
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            short version = 0;
            writer.WriteInt16(version);
            short flag = 0;
            writer.WriteInt16(flag);
            writer.WriteString(this.tag);
            writer.WriteString(this.name);
            this.data.Write(writer);
            scope.End();
        }
        
        object IBoxed.GetValue()
        {
            return this.Duplicate();
        }
    }
    
    public class ShoeboxFileHandler
    {
        
        /// <summary>
        /// Format code for this file kind; Load and Save here do not read it.
        /// </summary>
        public const string ShoeboxFormatCode = "fst";
        
        
        /// <summary>
        /// error starts as the not-found message, so a missing or empty file returns false with
        /// that text. Only header Code 0 or 1 is accepted. With 0, no records are read and the method
        /// returns true with an empty list.
        /// </summary>
        public static bool Load(string path, out System.Collections.Generic.List<ShoeboxRecord> records, out string error)
        {
            records = new System.Collections.Generic.List<ShoeboxRecord>();
            string notFound = (path + " - file does not exist or is empty");
            error = notFound;
            byte[] bytes;
            // A failed read and a zero-length file both return false, with error left at the
            // not-found text.
            bool exists = FileStore2.TryReadAllBytes(path, out bytes);
            if (exists)
            {
                if (bytes.Length != 0)
                {
                    ByteBuffer buffer = new ByteBuffer();
                    buffer.Load(bytes);
                    buffer.SeekInt64(0L);
                    FileHeader header = new FileHeader();
                    // The return value of the header read is not checked. The Code, Entries and
                    // TotalSize it leaves behind decide the outcome.
                    header.Process(buffer);
                    if ((header.Code == 1 || header.Code == 0))
                    {
                        // Entries must not be negative and TotalSize must be 31. Save writes records.Count into
                        // Entries and 31 into TotalSize, so its own files pass this check.
                        if ((header.Entries >= 0 && header.TotalSize == 31))
                        {
                            switch (header.Code)
                            {
                                case 0:
                                {
                                    break;
                                }
                                case 1:
                                {
                                    // The first record after the header is read and discarded,
                                    // because Save writes a default ShoeboxRecord in that place.
                                    // Example: a file saved with 3 records holds the header, the
                                    // template, then 3 records. Entries is 3, so the loop reads
                                    // exactly those 3.
                                    ShoeboxRecord record = new ShoeboxRecord();
                                    record.Process(buffer);
                                    int index = 0;
                                    for (; (index < header.Entries); ++index)
                                    {
                                        // A new record for each entry, so every list element is a
                                        // separate object.
                                        record = new ShoeboxRecord();
                                        record.Process(buffer);
                                        records.Add(record);
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            error = "Unknown file format.";
                            return false;
                        }
                    }
                    else
                    {
                        error = "Unknown file version.";
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Writes Code = 1, so files from here always take the record-reading branch of Load. The
        /// remaining header values are fixed and written as they stand.
        /// </summary>
        public static void Save(string path, System.Collections.Generic.List<ShoeboxRecord> records)
        {
            ByteBuffer buffer = new ByteBuffer();
            FileHeader header = new FileHeader();
            header.Label = "st";
            header.Code = 1;
            header.Width = 1;
            // Entries is the only header value that depends on the input; Load uses it as its loop
            // count.
            header.Entries = records.Count;
            header.Stride = 304;
            header.TotalSize = 31;
            header.Mode = 20;
            header.Revision = 1;
            header.Signature = "EASE\u0003\0";
            header.Write(buffer);
            // Placeholder record that Load reads and drops before the list.
            ShoeboxRecord template = new ShoeboxRecord();
            template.Write(buffer);
            int index = 0;
            for (; (index < records.Count); ++index)
            {
                records[index].Write(buffer);
            }
            // The whole file is built in memory first and then written in one call.
            byte[] bytes = buffer.ToArray();
            FileStore2.WriteAllBytes(path, bytes);
            return;
        }
        
        /// <summary>
        /// Loads a fixed path and saves the records beside it with an underscore appended to the
        /// name, so the source file is not overwritten. If the load fails, nothing is written and
        /// the error text is dropped.
        /// </summary>
        public static void ConvertDefaultFile()
        {
            string path = "u:/EASE40Data/Shoe40b/shoebox.fst";
            System.Collections.Generic.List<ShoeboxRecord> records;
            string error;
            if (ShoeboxFileHandler.Load(path, out records, out error))
            {
                string target = (path + "_");
                ShoeboxFileHandler.Save(target, records);
            }
            return;
        }
    }
    
    /// <summary>
    /// Uses the same file layout and checks as ShoeboxFileHandler, but with FlmRecord records,
    /// label lm and stride 286 in the header.
    /// </summary>
    public class AmphitheatreFileHandler
    {
        
        public const string AmphitheatreFormatCode = "flm";
        
        
        /// <summary>
        /// Returns true with an empty list for header Code 0. Returns false with error text for a
        /// missing or empty file, a Code other than 0 or 1, negative Entries, or a TotalSize other
        /// than 31.
        /// </summary>
        public static bool Load(string path, out System.Collections.Generic.List<FlmRecord> records, out string error)
        {
            records = new System.Collections.Generic.List<FlmRecord>();
            string notFound = (path + " - file does not exist or is empty");
            error = notFound;
            byte[] bytes;
            bool exists = FileStore2.TryReadAllBytes(path, out bytes);
            if (exists)
            {
                if (bytes.Length != 0)
                {
                    ByteBuffer buffer = new ByteBuffer();
                    buffer.Load(bytes);
                    buffer.SeekInt64(0L);
                    FileHeader header = new FileHeader();
                    header.Process(buffer);
                    if ((header.Code == 1 || header.Code == 0))
                    {
                        if ((header.Entries >= 0 && header.TotalSize == 31))
                        {
                            switch (header.Code)
                            {
                                case 0:
                                {
                                    break;
                                }
                                case 1:
                                {
                                    // Read and discarded; it lines up with the default FlmRecord
                                    // that Save writes before the list.
                                    FlmRecord record = new FlmRecord();
                                    record.Process(buffer);
                                    int index = 0;
                                    for (; (index < header.Entries); ++index)
                                    {
                                        record = new FlmRecord();
                                        record.Process(buffer);
                                        records.Add(record);
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            error = "Unknown file format.";
                            return false;
                        }
                    }
                    else
                    {
                        error = "Unknown file version.";
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        
        public static void Save(string path, System.Collections.Generic.List<FlmRecord> records)
        {
            ByteBuffer buffer = new ByteBuffer();
            FileHeader header = new FileHeader();
            header.Label = "lm";
            header.Code = 1;
            header.Width = 1;
            header.Entries = records.Count;
            header.Stride = 286;
            header.TotalSize = 31;
            header.Mode = 20;
            header.Revision = 1;
            header.Signature = "EASE\u0003\0";
            header.Write(buffer);
            // Placeholder record that Load skips before reading Entries records.
            FlmRecord template = new FlmRecord();
            template.Write(buffer);
            int index = 0;
            for (; (index < records.Count); ++index)
            {
                records[index].Write(buffer);
            }
            byte[] bytes = buffer.ToArray();
            FileStore2.WriteAllBytes(path, bytes);
            return;
        }
        
        /// <summary>
        /// Copies a fixed file to a new file with an underscore appended to the name; nothing
        /// happens if Load fails.
        /// </summary>
        public static void ConvertDefaultFile()
        {
            string path = "u:/EASE40Data/Amphitheatre-Arraytest/amphitheatre-arraytest-sample.flm";
            System.Collections.Generic.List<FlmRecord> records;
            string error;
            if (AmphitheatreFileHandler.Load(path, out records, out error))
            {
                string target = (path + "_");
                AmphitheatreFileHandler.Save(target, records);
            }
            return;
        }
    }
    
    public class ListItemCollection : CopyableList<SolarArray>
    {
        
        /// <summary>
        /// The copy is a new list filled through CopyTo, so adding or removing items in it leaves
        /// this list as it is.
        /// </summary>
        public ListItemCollection Duplicate()
        {
            ListItemCollection copy = new ListItemCollection();
            this.CopyTo(copy);
            return copy;
        }
    }
    
    /// <summary>
    /// Each check walks the list in order and stops at the first verifier that answers true. An
    /// empty list gives false for every check.
    /// </summary>
    public class EntryList : System.Collections.Generic.List<LicenseVerifier>
    {
        
        public bool AnyMatchesFlags(LicenseVerifier.LicenseKind kind, SpeakerItem.SpeakerKind speakerKind)
        {
            int index = 0;
            for (; (index < this.Count); ++index)
            {
                bool matches = base[index].HasFeature(kind, speakerKind);
                if (matches)
                {
                    return true;
                }
            }
            return false;
        }
        
        public bool AnyMatchesNamed(LicenseVerifier.LicenseKind kind, string first, string second)
        {
            int index = 0;
            for (; (index < this.Count); ++index)
            {
                bool matches = base[index].ValidateEntry(kind, first, second);
                if (matches)
                {
                    return true;
                }
            }
            return false;
        }
        
        public bool AnyMatchesName(string licensee)
        {
            int index = 0;
            for (; (index < this.Count); ++index)
            {
                bool matches = base[index].IsLicensee(licensee);
                if (matches)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// True as soon as any verifier reports HasExtendedFeature. Verifiers after the first hit
        /// are not queried.
        /// </summary>
        public bool AnyFlagSet
        {
            get
            {
                int index = 0;
                for (; (index < this.Count); ++index)
                {
                    bool isSet = base[index].HasExtendedFeature;
                    if (isSet)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
