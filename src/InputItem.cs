using System.Collections.Generic;

namespace BrivaTia
{
	/// <summary>
	/// One input of an input configuration: it feeds one or more sections (sources) of the box
	/// type, each through a filter group, or externally when the filter group name is empty. The
	/// first link is the input's primary section; the others are the sections linked to it.
	/// </summary>
	public class InputItem : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		private List<string> sections = new List<string>();

		private List<string> filterGroups = new List<string>();

		public InputItem()
		{
		}

		public InputItem Clone()
		{
			InputItem copy = new InputItem();
			copy.sections = new List<string>(this.sections);
			copy.filterGroups = new List<string>(this.filterGroups);
			return copy;
		}

		/// <summary>
		/// Adds a link from this input to a section through a filter group ("" = external). The
		/// first link added becomes the primary section.
		/// </summary>
		public void Add(string section, string filterGroup)
		{
			this.sections.Add(section);
			this.filterGroups.Add(filterGroup);
		}

		/// <summary>
		/// Returns the primary section and its filter group; false when the input links to no
		/// section at all.
		/// </summary>
		public bool GetNames(out string section, out string filterGroup)
		{
			if (this.sections.Count == 0)
			{
				section = "";
				filterGroup = "";
				return false;
			}
			section = this.sections[0];
			filterGroup = this.filterGroups[0];
			return true;
		}

		/// <summary>
		/// True when this input links to the named section (primary or not); the filter group of
		/// that link is returned.
		/// </summary>
		public bool TryGetLink(string section, out string filterGroup)
		{
			int index = this.sections.IndexOf(section);
			if (index < 0)
			{
				filterGroup = "";
				return false;
			}
			filterGroup = this.filterGroups[index];
			return true;
		}

		/// <summary>
		/// Names of the sections linked to the primary section, without the primary one.
		/// </summary>
		public string[] GetLinkedSections()
		{
			if (this.sections.Count <= 1)
			{
				return new string[0];
			}
			return this.sections.GetRange(1, this.sections.Count - 1).ToArray();
		}

		/// <summary>
		/// Renames a filter group reference.
		/// </summary>
		public void ApplyPrimary(string oldName, string newName)
		{
			for (int i = 0; i < this.filterGroups.Count; i++)
			{
				if (this.filterGroups[i] == oldName)
				{
					this.filterGroups[i] = newName;
				}
			}
		}

		/// <summary>
		/// Renames a section reference.
		/// </summary>
		public void ApplySecondary(string oldName, string newName)
		{
			for (int i = 0; i < this.sections.Count; i++)
			{
				if (this.sections[i] == oldName)
				{
					this.sections[i] = newName;
				}
			}
		}

		/// <summary>
		/// False when a link of this input still uses the filter group named key.
		/// </summary>
		public bool Validate(string key, out string message)
		{
			for (int i = 0; i < this.filterGroups.Count; i++)
			{
				if (this.filterGroups[i] == key)
				{
					message = "Filter Group " + key + " still refered to by the Input of Source " + this.sections[i];
					return false;
				}
			}
			message = "";
			return true;
		}

		/// <summary>
		/// False when this input still links to the section named key.
		/// </summary>
		public bool ValidateOther(string key, out string message)
		{
			if (this.sections.Contains(key))
			{
				message = "Source " + key + " still refered to by an Input";
				return false;
			}
			message = "";
			return true;
		}

		/// <summary>
		/// Record: length frame, marker 0, version 0, Int32 link count, then section and filter
		/// group name of each link.
		/// </summary>
		public int Process(IIntegerReader reader)
		{
			long start = reader.ReadInt64();
			int length = reader.ReadInt32();
			if (length <= 0)
			{
				return -1;
			}
			short marker = reader.ReadInt16();
			if (marker != 0)
			{
				reader.SeekInt64(start + length);
				return -1;
			}
			short version = reader.ReadInt16();
			if (version >= 0)
			{
				int count = reader.ReadInt32();
				if (count < 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
				this.sections.Clear();
				this.filterGroups.Clear();
				for (int i = 0; i < count; i++)
				{
					this.sections.Add(reader.ReadString());
					this.filterGroups.Add(reader.ReadString());
				}
			}
			reader.SeekInt64(start + length);
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			writer.WriteInt16(0);
			writer.WriteInt32(this.sections.Count);
			for (int i = 0; i < this.sections.Count; i++)
			{
				writer.WriteString(this.sections[i]);
				writer.WriteString(this.filterGroups[i]);
			}
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
