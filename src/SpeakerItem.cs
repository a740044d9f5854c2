/*
 * Represents one speaker entry: descriptive strings, a kind, an order, an enabled flag and a
 * nested Specification, serialized as a length-framed record. Process reads a start position and
 * length, checks a marker and a version, then reads fields in the order Write emits them. On every
 * exit after the length check it seeks to the record end, so a rejected record is skipped without
 * losing the stream position. Sections lazily builds a cached list of license entries from the
 * specification's frame setups, which IsListed, IsLoaded and Covers query.
 */
namespace BrivaTia
{
	public class SpeakerItem : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable
	{
		private SpeakerItem.SpeakerKind kind;

		private string name5 = "";

		private string name = "";

		private string filePath = "";

		private double power;

		private string comment = "";

		private string manufacturer = "";

		private string model = "";

		private string version = "";

		private string notes = "";

		private int order;

		private bool isEnabled = false;

		/// <summary>
		/// Null means not built yet: Sections fills it on first use and ClearSections resets it.
		/// </summary>
		private EntryList sections = null;

		private bool isFlagged;

		private byte[] payload;

		/// <summary>
		/// Process, Write and Clone all leave this value alone, so a new or cloned item starts at
		/// -1.
		/// </summary>
		private short sortKey = -1;

		public SpeakerItem()
		{
		}

		public enum SpeakerKind
		{

			[Label("Line Array")]
			LineArray,
			[Label("Cluster")]
			Cluster,
			[Label("Loudspeaker")]
			Loudspeaker
		}

		public string Name5
		{
			get
			{
				return this.name5;
			}
			set
			{
				this.name5 = value;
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

		public SpeakerItem.SpeakerKind Category
		{
			get
			{
				return this.kind;
			}
			set
			{
				this.kind = value;
			}
		}

		public string FilePath
		{
			get
			{
				return this.filePath;
			}
			set
			{
				this.filePath = value;
			}
		}

		public double Power
		{
			get
			{
				return this.power;
			}
			set
			{
				this.power = value;
			}
		}

		public string Comment
		{
			get
			{
				return this.comment;
			}
			set
			{
				this.comment = value;
			}
		}

		public string Manufacturer
		{
			get
			{
				return this.manufacturer;
			}
			set
			{
				this.manufacturer = value;
			}
		}

		public string Model
		{
			get
			{
				return this.model;
			}
			set
			{
				this.model = value;
			}
		}

		public string Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
			}
		}

		public string Notes
		{
			get
			{
				return this.notes;
			}
			set
			{
				this.notes = value;
			}
		}

		public int Order
		{
			get
			{
				return this.order;
			}
			set
			{
				this.order = value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return this.isEnabled;
			}
			set
			{
				this.isEnabled = value;
			}
		}

		/// <summary>
		/// True when any verified section matches the item's file path by name.
		/// </summary>
		public bool IsListed()
		{
			if (!(this.Sections.AnyMatchesName(this.filePath)))
			{
				return false;
			}
			return true;
		}

		public bool IsLoaded
		{
			get
			{
				return this.Sections.AnyFlagSet;
			}
		}

		/// <summary>
		/// Passes at once when some section matches the license kind together with the category.
		/// Otherwise every box type in the specification needs a section matching its Name3 and
		/// Name. One unmatched box type fails the check, while a specification with no box types
		/// passes.
		/// </summary>
		public bool Covers(LicenseVerifier.LicenseKind licenseKind)
		{
			if (!(this.Sections.AnyMatchesFlags(licenseKind, this.Category)))
			{
				for (int i = 0; i < this.specification.BoxTypes.Count; i++)
				{
					if (!this.Sections.AnyMatchesNamed(licenseKind, this.specification.BoxTypes[i].Name3, this.specification.BoxTypes[i].Name))
					{
						return false;
					}
				}
				return true;
			}
			return true;
		}

		/// <summary>
		/// Only frame setups whose data passes VerifyChain become entries. The list is cached and
		/// the Set setter does not clear it, so call ClearSections after replacing or editing the
		/// specification to make the next access rebuild it.
		/// </summary>
		public EntryList Sections
		{
			get
			{
				if (this.sections == null)
				{
					this.sections = new EntryList();
					for (int i = 0; i < this.specification.FrameSetups.Count; i++)
					{
						LicenseVerifier item = new LicenseVerifier();
						if (item.VerifyChain(this.specification.FrameSetups[i].Data))
						{
							this.sections.Add(item);
						}
					}
				}
				return this.sections;
			}
		}

		public void ClearSections()
		{
			this.sections = null;
		}

		private Specification specification = new Specification();

		public Specification Set
		{
			get
			{
				return this.specification;
			}
			set
			{
				this.specification = value;
			}
		}

		public bool IsFlagged
		{
			get
			{
				return this.isFlagged;
			}
			set
			{
				this.isFlagged = value;
			}
		}

		public byte[] Payload
		{
			get
			{
				return this.payload;
			}
			set
			{
				this.payload = value;
			}
		}

		public short SortKey
		{
			get
			{
				return this.sortKey;
			}
			set
			{
				this.sortKey = value;
			}
		}

		public int Process(IIntegerReader reader)
		{
			long position = reader.ReadInt64();
			int length = reader.ReadInt32();
			// A non-positive length returns -1 without seeking, since there is no record end to
			// seek to.
			if (length <= 0)
			{
				return -1;
			}
			short marker = reader.ReadInt16();
			// Only a marker of exactly 0 is accepted.
			if (marker < 0 || marker > 0)
			{
				reader.SeekInt64(position + length);
				return -1;
			}
			short fileVersion = reader.ReadInt16();
			// A negative version skips the record but reports success, leaving every field as it
			// was.
			if (fileVersion < 0)
			{
				reader.SeekInt64(position + length);
				return 0;
			}
			this.name5 = reader.ReadString();
			this.power = reader.ReadDouble();
			this.name = reader.ReadString();
			int kindValue = reader.ReadInt32();
			switch (kindValue)
			{
			case 0:
				this.kind = SpeakerItem.SpeakerKind.LineArray;
				break;
			case 1:
				this.kind = SpeakerItem.SpeakerKind.Cluster;
				break;
			case 2:
				this.kind = SpeakerItem.SpeakerKind.Loudspeaker;
				break;
			// An unknown kind value aborts the record with -1, but fields read before it, such as
			// the names and power, have already been overwritten.
			default:
				reader.SeekInt64(position + length);
				return -1;
			}
			this.filePath = reader.ReadString();
			this.comment = reader.ReadString();
			this.manufacturer = reader.ReadString();
			this.model = reader.ReadString();
			this.version = reader.ReadString();
			this.notes = reader.ReadString();
			this.order = reader.ReadInt32();
			if (this.specification.Process(reader) != 0)
			{
				reader.SeekInt64(position + length);
				return -1;
			}
			// Version 0 records carry no flags word, so they load as disabled; version 1 and above
			// take bit 0 of that word.
			this.isEnabled = false;
			if (fileVersion >= 1)
			{
				int flags = reader.ReadInt32();
				this.isEnabled = ((flags & 1) != 0);
			}
			// Seeking to position + length, instead of relying on the bytes consumed, keeps the
			// next record aligned even when the record holds more data than was read here.
			reader.SeekInt64(position + length);
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			short marker = 0;
			writer.WriteInt16(marker);
			// The version is written as 1, so the flags word at the end is present and Process
			// reads it.
			short value = 1;
			writer.WriteInt16(value);
			writer.WriteString(this.name5);
			writer.WriteDouble(this.power);
			writer.WriteString(this.name);
			int kindValue = 0;
			// A kind outside the three enum members keeps 0, so it reads back as LineArray.
			switch (this.kind)
			{
			case SpeakerItem.SpeakerKind.LineArray:
				kindValue = 0;
				break;
			case SpeakerItem.SpeakerKind.Cluster:
				kindValue = 1;
				break;
			case SpeakerItem.SpeakerKind.Loudspeaker:
				kindValue = 2;
				break;
			}
			writer.WriteInt32(kindValue);
			writer.WriteString(this.filePath);
			writer.WriteString(this.comment);
			writer.WriteString(this.manufacturer);
			writer.WriteString(this.model);
			writer.WriteString(this.version);
			writer.WriteString(this.notes);
			writer.WriteInt32(this.order);
			this.specification.Write(writer);
			int flags = 0;
			if (this.isEnabled)
			{
				flags = 1;
			}
			writer.WriteInt32(flags);
			scope.End();
		}

		/// <summary>
		/// Boxing returns a clone, so the caller can edit the result without touching this item.
		/// </summary>
		object IBoxed.GetValue()
		{
			return this.Clone();
		}

		/// <summary>
		/// The specification is cloned rather than shared. Payload and SortKey are not carried
		/// over, and the section cache is left to rebuild on first access.
		/// </summary>
		public SpeakerItem Clone()
		{
			SpeakerItem wa = new SpeakerItem();
			wa.Set = this.specification.Clone();
			wa.Name5 = this.name5;
			wa.Name = this.name;
			wa.Category = this.kind;
			wa.FilePath = this.filePath;
			wa.Power = this.power;
			wa.Comment = this.comment;
			wa.Manufacturer = this.manufacturer;
			wa.Model = this.model;
			wa.Version = this.version;
			wa.Notes = this.notes;
			wa.Order = this.order;
			wa.IsEnabled = this.isEnabled;
			wa.IsFlagged = this.isFlagged;
			return wa;
		}
	}
}
