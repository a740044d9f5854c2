/*
 * Holds a tagged, named entry with a Curve and moves it to and from a versioned binary block.
 * Write emits version 1 with the tag, name and curve, and Process reads version 0 or 1 back into
 * the same fields. Duplicate and IBoxed.GetValue both return a new entry with a cloned Curve.
 * SampleItemCollection copies its items into a new collection.
 */
namespace BrivaTia
{
    public class SourceEntry : ISampleProcessor, ISampleWriter, IEditable, IBoxed, INamedValue, IDisplayable
    {
        
        private string name = "";
        private string tag = "";
        
        
        /// <summary>
        /// Reading a version 0 block replaces this with a new Curve; reading a version 1 block
        /// fills the existing one in place.
        /// </summary>
        private Curve details = new Curve();
        
        public SourceEntry()
        {
        }
        
        public SourceEntry(string name, string tag)
        {
            this.name = name;
            this.tag = tag;
        }
        
        public SourceEntry Duplicate()
        {
            SourceEntry copy = new SourceEntry();
            copy.Tag = this.Tag;
            copy.Name = this.Name;
            copy.Details = this.details.Clone();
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
        
        public Curve Details
        {
            get
            {
                return this.details;
            }
            set
            {
                this.details = value;
            }
        }
        
        /// <summary>
        /// Returns 0 on success and -1 on failure. Every exit after the size check seeks to start +
        /// size, so the reader lands after the block even when fields are skipped or a nested read
        /// fails. Size &lt;= 0 returns -1 without seeking. A negative flag leaves all fields
        /// unchanged and still returns 0.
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
            if (version < 0 || version > 1)
            {
                reader.SeekInt64(start + size);
                return -1;
            }
            short flag = reader.ReadInt16();
            if (flag >= 0)
            {
                // Version 0 stores a ConfigInfo instead of a full Curve. The ConfigInfo is wrapped
                // in a fresh Curve with an empty name, so both versions leave details in the same
                // shape.
                if (version == 0)
                {
                    this.tag = reader.ReadString();
                    this.name = reader.ReadString();
                    ConfigInfo config = new ConfigInfo();
                    if (config.Process(reader) != 0)
                    {
                        reader.SeekInt64(start + size);
                        return -1;
                    }
                    this.details = new Curve();
                    this.details.Items = config;
                    this.details.Name = "";
                }
                else
                {
                    this.tag = reader.ReadString();
                    this.name = reader.ReadString();
                    if (this.details.Process(reader) != 0)
                    {
                        reader.SeekInt64(start + size);
                        return -1;
                    }
                }
            }
            reader.SeekInt64(start + size);
            return 0;
        }
        
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            // Always written as version 1, so a block read as version 0 comes back as version 1 on
            // the next Write.
            short version = 1;
            writer.WriteInt16(version);
            short flag = 0;
            writer.WriteInt16(flag);
            writer.WriteString(this.tag);
            writer.WriteString(this.name);
            this.details.Write(writer);
            scope.End();
        }
        
        object IBoxed.GetValue()
        {
            return this.Duplicate();
        }
    }
    
    public class SampleItemCollection : ItemCollection<SampleItem>
    {
        
        public SampleItemCollection Duplicate()
        {
            SampleItemCollection copy = new SampleItemCollection();
            this.CopyTo(copy);
            return copy;
        }
    }
}
