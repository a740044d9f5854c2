/*
 * Holds thirteen collections that make up a specification and keeps the names that link them
 * consistent. Process and Write move all of them in one fixed order inside a versioned record,
 * Clone copies each one, and GetCollection and DescribeKind map an ItemKind to a collection and a
 * label. Most Rename methods update exactly the fields that a matching Check method inspects, so a
 * new kind of reference has to be added to both.
 */
using System;

namespace BrivaTia
{
	public class Specification : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		/// <summary>
		/// Each collection is copied through its own Clone, Copy or Duplicate, so how deep the copy
		/// goes depends on those methods.
		/// </summary>
		public Specification Clone()
		{
			var copy = new Specification();
			copy.boxTypes = boxTypes.Copy();
			copy.filterGroups = filterGroups.Clone();
			copy.connectors = connectors.Clone();
			copy.limits = limits.Duplicate();
			copy.sources = sources.Clone();
			copy.frames = frames.Duplicate();
			copy.warnings = warnings.Clone();
			copy.clusterSetups = clusterSetups.Clone();
			copy.presets = presets.Clone();
			copy.additionalDataFiles = additionalDataFiles.Clone();
			copy.authorizationFiles = authorizationFiles.Clone();
			copy.frameSetups = frameSetups.Duplicate();
			copy.transformers = transformers.Duplicate();
			return copy;
		}

		/// <summary>
		/// Builds a label for a kind, adding "s" when plural is true: BoxType with plural gives
		/// "Box Types". An unlisted kind gives "ERROR", or "ERRORs" when plural.
		/// </summary>
		public static string DescribeKind(ItemKind kind, bool plural)
		{
			string text = "";
			switch (kind)
			{
			case ItemKind.BoxType:
				text = "Box Type";
				break;
			case ItemKind.FilterGroup:
				text = "Filter Group";
				break;
			case ItemKind.SourceDefinition:
				text = "Source Definition";
				break;
			case ItemKind.Frame:
				text = "Frame";
				break;
			case ItemKind.Connector:
				text = "Connector";
				break;
			case ItemKind.Limit:
				text = "Limit";
				break;
			case ItemKind.Warning:
				text = "Warning";
				break;
			case ItemKind.ClusterSetup:
				text = "Cluster Setup";
				break;
			case ItemKind.Preset:
				text = "Preset";
				break;
			case ItemKind.AdditionalDataFile:
				text = "Additional Data File";
				break;
			case ItemKind.AuthorizationFile:
				text = "Authorization File";
				break;
			case ItemKind.Transformer:
				text = "Transformer";
				break;
			default:
				text = "ERROR";
				break;
			}
			if (plural)
			{
				text += "s";
			}
			return text;
		}

		/// <summary>
		/// The pairing follows the same scheme as the Rename and Set methods rather than the field
		/// names: FilterGroup yields clusterSetups, Frame yields filterGroups, and ClusterSetup
		/// yields presets. The frames collection is never returned, and an unlisted kind returns
		/// null.
		/// </summary>
		public IIndexedList GetCollection(ItemKind kind)
		{
			switch (kind)
			{
			case ItemKind.BoxType:
				return boxTypes;
			case ItemKind.FilterGroup:
				return clusterSetups;
			case ItemKind.SourceDefinition:
				return sources;
			case ItemKind.Frame:
				return filterGroups;
			case ItemKind.Connector:
				return connectors;
			case ItemKind.Limit:
				return limits;
			case ItemKind.Warning:
				return warnings;
			case ItemKind.ClusterSetup:
				return presets;
			case ItemKind.Preset:
				return additionalDataFiles;
			case ItemKind.AdditionalDataFile:
				return authorizationFiles;
			case ItemKind.AuthorizationFile:
				return frameSetups;
			case ItemKind.Transformer:
				return transformers;
			}
			return null;
		}

		public QrList BoxTypes
		{
			get
			{
				return this.boxTypes;
			}
			set
			{
				this.boxTypes = value;
			}
		}

		public FilterGroupList FilterGroups
		{
			get
			{
				return this.filterGroups;
			}
			set
			{
				this.filterGroups = value;
			}
		}

		public NamedItemList Connectors
		{
			get
			{
				return this.connectors;
			}
			set
			{
				this.connectors = value;
			}
		}

		public NamedEntryCollection Limits
		{
			get
			{
				return this.limits;
			}
			set
			{
				this.limits = value;
			}
		}

		public ProfileSnapshot Sources
		{
			get
			{
				return this.sources;
			}
			set
			{
				this.sources = value;
			}
		}

		public SampleItemCollection Frames
		{
			get
			{
				return this.frames;
			}
			set
			{
				this.frames = value;
			}
		}

		public WarningList Warnings
		{
			get
			{
				return this.warnings;
			}
			set
			{
				this.warnings = value;
			}
		}

		public ClusterSetupList ClusterSetups
		{
			get
			{
				return this.clusterSetups;
			}
			set
			{
				this.clusterSetups = value;
			}
		}

		public PresetList Presets
		{
			get
			{
				return this.presets;
			}
			set
			{
				this.presets = value;
			}
		}

		public AdditionalDataFileList AdditionalDataFiles
		{
			get
			{
				return this.additionalDataFiles;
			}
			set
			{
				this.additionalDataFiles = value;
			}
		}

		public AuthorizationFileList AuthorizationFiles
		{
			get
			{
				return this.authorizationFiles;
			}
			set
			{
				this.authorizationFiles = value;
			}
		}

		public SampleItemCollection FrameSetups
		{
			get
			{
				return this.frameSetups;
			}
			set
			{
				this.frameSetups = value;
			}
		}

		public ListItemCollection Transformers
		{
			get
			{
				return this.transformers;
			}
			set
			{
				this.transformers = value;
			}
		}

		/// <summary>
		/// Reads the collections in the same order Write uses. The chain of || stops at the first
		/// collection that returns nonzero; collections already read keep their new contents and
		/// the rest keep their old ones. Newer lists are gated by version: a version 1 record reads
		/// ten lists and leaves authorizationFiles, frameSetups and transformers untouched. A
		/// negative version reads nothing and returns 0.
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
			if (version >= 0
				&& (this.frames.Process(reader) != 0
					|| this.boxTypes.Process(reader) != 0
					|| this.filterGroups.Process(reader) != 0
					|| this.connectors.Process(reader) != 0
					|| this.limits.Process(reader) != 0
					|| this.sources.Process(reader) != 0
					|| this.warnings.Process(reader) != 0
					|| this.clusterSetups.Process(reader) != 0
					|| this.presets.Process(reader) != 0
					|| (version >= 1 && this.additionalDataFiles.Process(reader) != 0)
					|| (version >= 2 && this.authorizationFiles.Process(reader) != 0)
					|| (version >= 2 && this.frameSetups.Process(reader) != 0)
					|| (version >= 3 && this.transformers.Process(reader) != 0)))
			{
				reader.SeekInt64(start + length);
				return -1;
			}
			reader.SeekInt64(start + length);
			return 0;
		}

		/// <summary>
		/// Always writes version 3 with all thirteen collections; this order must stay identical to
		/// the read order in Process.
		/// </summary>
		public void Write(IIntegerWriter writer)
		{
			var scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			short version = (short)3;
			writer.WriteInt16(version);
			this.frames.Write(writer);
			this.boxTypes.Write(writer);
			this.filterGroups.Write(writer);
			this.connectors.Write(writer);
			this.limits.Write(writer);
			this.sources.Write(writer);
			this.warnings.Write(writer);
			this.clusterSetups.Write(writer);
			this.presets.Write(writer);
			this.additionalDataFiles.Write(writer);
			this.authorizationFiles.Write(writer);
			this.frameSetups.Write(writer);
			this.transformers.Write(writer);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			Specification copy = this.Clone();
			return copy;
		}

		/// <summary>
		/// Renames the box type, then rewrites every reference to it in connectors, limits and
		/// preset items, the same fields CheckBoxTypeInUse checks. If the old name is not found,
		/// nothing changes, including the references.
		/// </summary>
		public void RenameBoxTypeReferences(string oldName, string newName)
		{
			var index = this.boxTypes.IndexOf(oldName);
			if (index < 0)
			{
				return;
			}
			this.boxTypes[index].Name = newName;
			for (var i = 0; i < this.connectors.Count; i++)
			{
				if (this.connectors[i].Identifier == oldName)
				{
					this.connectors[i].Identifier = newName;
				}
				if (this.connectors[i].Category == oldName)
				{
					this.connectors[i].Category = newName;
				}
			}
			for (var i = 0; i < this.limits.Count; i++)
			{
				if (this.limits[i].d == oldName)
				{
					this.limits[i].d = newName;
				}
			}
			for (var i = 0; i < this.presets.Count; i++)
			{
				for (var j = 0; j < this.presets[i].Details.Items.Count; j++)
				{
					if (this.presets[i].Details.Items[j].BoxName == oldName)
					{
						this.presets[i].Details.Items[j].BoxName = newName;
					}
				}
			}
		}

		/// <summary>
		/// Renames the entry in filterGroups, then its references in three connector fields, the
		/// limit field b and warning frame names, which are the fields CheckFrameInUse inspects.
		/// </summary>
		public void RenameFilterGroupReferences(string oldName, string newName)
		{
			var index = this.filterGroups.IndexOf(oldName);
			if (index < 0)
			{
				return;
			}
			this.filterGroups[index].Name = newName;
			for (var i = 0; i < this.connectors.Count; i++)
			{
				if (this.connectors[i].Identifier == oldName)
				{
					this.connectors[i].Identifier = newName;
				}
				if (this.connectors[i].Category == oldName)
				{
					this.connectors[i].Category = newName;
				}
				if (this.connectors[i].Description == oldName)
				{
					this.connectors[i].Description = newName;
				}
			}
			for (var i = 0; i < this.limits.Count; i++)
			{
				if (this.limits[i].b == oldName)
				{
					this.limits[i].b = newName;
				}
			}
			for (var i = 0; i < this.warnings.Count; i++)
			{
				if (this.warnings[i].FrameName == oldName)
				{
					this.warnings[i].FrameName = newName;
				}
			}
		}

		/// <summary>
		/// Renames the entry in sources and every box type section whose Comment holds the old
		/// name, the same link that CheckSourceInUse and LinkFilterGroups follow.
		/// </summary>
		public void RenameSourceReferences(string oldName, string newName)
		{
			var index = this.sources.IndexOf(oldName);
			if (index < 0)
			{
				return;
			}
			this.sources[index].Name = newName;
			for (var i = 0; i < this.boxTypes.Count; i++)
			{
				for (var j = 0; j < this.boxTypes[i].Sections.Count; j++)
				{
					if (this.boxTypes[i].Sections[j].Comment == oldName)
					{
						this.boxTypes[i].Sections[j].Comment = newName;
					}
				}
			}
		}

		/// <summary>
		/// Renames the entry in clusterSetups and passes both names to every layer of every box
		/// type through ApplyPrimary.
		/// </summary>
		public void RenameFrameReferences(string oldName, string newName)
		{
			var index = this.clusterSetups.IndexOf(oldName);
			if (index < 0)
			{
				return;
			}
			this.clusterSetups[index].Name = newName;
			for (var i = 0; i < this.boxTypes.Count; i++)
			{
				for (var j = 0; j < this.boxTypes[i].Layers.Count; j++)
				{
					this.boxTypes[i].Layers[j].ApplyPrimary(oldName, newName);
				}
			}
		}

		/// <summary>
		/// These three only rename the entry itself and update no references; a missing old name is
		/// ignored without a result.
		/// </summary>
		public void SetPresetName(string oldName, string newName)
		{
			var index = this.additionalDataFiles.IndexOf(oldName);
			if (index >= 0)
			{
				this.additionalDataFiles[index].Name = newName;
			}
		}

		public void SetAdditionalDataFileName(string oldName, string newName)
		{
			var index = this.authorizationFiles.IndexOf(oldName);
			if (index >= 0)
			{
				this.authorizationFiles[index].Name = newName;
			}
		}

		public void SetTransformerName(string oldName, string newName)
		{
			var index = this.transformers.IndexOf(oldName);
			if (index >= 0)
			{
				this.transformers[index].Name = newName;
			}
		}

		/// <summary>
		/// Returns false with a message at the first reference found, checking connectors, then
		/// limits, then preset items. Numbers in the message count from one, so a match at
		/// connector index 2 reports "Connector #3"; a preset match is reported by the preset's
		/// name.
		/// </summary>
		public bool CheckBoxTypeInUse(string name, out string message)
		{
			for (var i = 0; i < this.connectors.Count; i++)
			{
				if (this.connectors[i].Identifier == name)
				{
					message = "Box Type " + name + " still refered to by Connector #" + (i + 1).ToString();
					return false;
				}
				if (this.connectors[i].Category == name)
				{
					message = "Box Type " + name + " still refered to by Connector #" + (i + 1).ToString();
					return false;
				}
			}
			for (var i = 0; i < this.limits.Count; i++)
			{
				if (this.limits[i].d == name)
				{
					message = "Box Type " + name + " still refered to by Limit #" + (i + 1).ToString();
					return false;
				}
			}
			for (var i = 0; i < this.presets.Count; i++)
			{
				for (var j = 0; j < this.presets[i].Details.Items.Count; j++)
				{
					if (this.presets[i].Details.Items[j].BoxName == name)
					{
						message = "Box Type " + name + " still refered to by Cluster Setup " + this.presets[i].Name;
						return false;
					}
				}
			}
			message = "";
			return true;
		}

		/// <summary>
		/// Checks the same connector, limit and warning fields that RenameFilterGroupReferences
		/// rewrites, reporting the first hit with a one-based number.
		/// </summary>
		public bool CheckFrameInUse(string name, out string message)
		{
			for (var i = 0; i < this.connectors.Count; i++)
			{
				if (this.connectors[i].Identifier == name)
				{
					message = "Frame " + name + " still refered to by Connector #" + (i + 1).ToString();
					return false;
				}
				if (this.connectors[i].Category == name)
				{
					message = "Frame " + name + " still refered to by Connector #" + (i + 1).ToString();
					return false;
				}
				if (this.connectors[i].Description == name)
				{
					message = "Frame " + name + " still refered to by Connector #" + (i + 1).ToString();
					return false;
				}
			}
			for (var i = 0; i < this.limits.Count; i++)
			{
				if (this.limits[i].b == name)
				{
					message = "Frame " + name + " still refered to by Limit #" + (i + 1).ToString();
					return false;
				}
			}
			for (var i = 0; i < this.warnings.Count; i++)
			{
				if (this.warnings[i].FrameName == name)
				{
					message = "Frame " + name + " still refered to by Warning #" + (i + 1).ToString();
					return false;
				}
			}
			message = "";
			return true;
		}

		/// <summary>
		/// Fails on the first box type section whose Comment equals the name and reports that box
		/// type by name.
		/// </summary>
		public bool CheckSourceInUse(string name, out string message)
		{
			for (var i = 0; i < this.boxTypes.Count; i++)
			{
				for (var j = 0; j < this.boxTypes[i].Sections.Count; j++)
				{
					if (this.boxTypes[i].Sections[j].Comment == name)
					{
						message = "Source Definition " + name + " still refered to by Box Type " + this.boxTypes[i].Name;
						return false;
					}
				}
			}
			message = "";
			return true;
		}

		/// <summary>
		/// Passes the name to ValidateItems on every layer of every box type and prefixes the first
		/// failure message with the box type name.
		/// </summary>
		public bool CheckBoxTypeContents(string name, out string message)
		{
			for (var i = 0; i < this.boxTypes.Count; i++)
			{
				for (var j = 0; j < this.boxTypes[i].Layers.Count; j++)
				{
					if (!this.boxTypes[i].Layers[j].ValidateItems(name, out message))
					{
						message = "Box Type " + this.boxTypes[i].Name + ": " + message;
						return false;
					}
				}
			}
			message = "";
			return true;
		}

		/// <summary>
		/// These three always succeed with an empty message, whatever name is given.
		/// </summary>
		public bool ValidateAdditionalDataFile(string name, out string message)
		{
			message = "";
			return true;
		}

		public bool ValidateAuthorization(string name, out string message)
		{
			message = "";
			return true;
		}

		public bool ValidateTransformer(string name, out string message)
		{
			message = "";
			return true;
		}

		/// <summary>
		/// Sets each section's Auxiliary to the source found by the name in its Comment at call
		/// time, so later changes to a Comment or to sources take effect only after another call.
		/// </summary>
		public void LinkFilterGroups()
		{
			for (var i = 0; i < this.boxTypes.Count; i++)
			{
				var box = this.boxTypes[i];
				for (var j = 0; j < box.Sections.Count; j++)
				{
					var section = box.Sections[j];
					section.Auxiliary = this.sources.Find(box.Sections[j].Comment);
				}
			}
		}

		/// <summary>
		/// All collections start as empty instances, so a new Specification can be written, read
		/// into or cloned without further setup.
		/// </summary>
		private QrList boxTypes = new QrList();

		private FilterGroupList filterGroups = new FilterGroupList();

		private NamedItemList connectors = new NamedItemList();

		private NamedEntryCollection limits = new NamedEntryCollection();

		private ProfileSnapshot sources = new ProfileSnapshot();

		private SampleItemCollection frames = new SampleItemCollection();

		private WarningList warnings = new WarningList();

		private ClusterSetupList clusterSetups = new ClusterSetupList();

		private PresetList presets = new PresetList();

		private AdditionalDataFileList additionalDataFiles = new AdditionalDataFileList();

		private AuthorizationFileList authorizationFiles = new AuthorizationFileList();

		private SampleItemCollection frameSetups = new SampleItemCollection();

		private ListItemCollection transformers = new ListItemCollection();

		/// <summary>
		/// Chooses the first layer, or -1 when the box type has no layers, which makes
		/// ApplyConnector clear the label.
		/// </summary>
		public void LoadConnector(JobConfig job)
		{
			var box = this.BoxTypes.Find(job.GetName());
			int index = 0;
			if (box.Layers.Count == 0)
			{
				index = -1;
			}
			this.ApplyConnector(job, index);
		}

		/// <summary>
		/// An index outside the layers blanks the job label and changes nothing else. For each item
		/// of the chosen layer, the job's section is cleared and its primary and secondary values
		/// reset, the entries of its linked sections are cleared, and then the section takes the
		/// name of the first option of the item's cluster setup if that setup exists and has
		/// options.
		/// </summary>
		public void ApplyConnector(JobConfig job, int index)
		{
			var box = this.BoxTypes.Find(job.GetName());
			if (index < 0 || index >= box.Layers.Count)
			{
				job.Label = "";
				return;
			}
			job.Label = box.Layers[index].Name;
			for (var i = 0; i < box.Layers[index].Items.Count; i++)
			{
				string sectionName;
				string setupName;
				box.Layers[index].Items[i].GetNames(out sectionName, out setupName);
				var sectionIndex = box.Sections.IndexOf(sectionName);
				job.SetNameAt(sectionIndex, "");
				job.GetPrimary(sectionIndex).Reset();
				job.GetSecondary(sectionIndex).Reset();
				var names = box.Layers[index].Items[i].GetLinkedSections();
				for (var j = 0; j < names.Length; j++)
				{
					var entryIndex = box.Sections.IndexOf(names[j]);
					job.ClearEntry(entryIndex);
				}
				var setupIndex = this.ClusterSetups.IndexOf(setupName);
				if (setupIndex >= 0 && this.ClusterSetups[setupIndex].Options.Count > 0)
				{
					job.SetNameAt(sectionIndex, this.ClusterSetups[setupIndex].Options[0].Name);
				}
			}
		}

		/// <summary>
		/// Passes first and second to FindIndex in that order when the named filter group is
		/// enabled, and swapped when it is not.
		/// </summary>
		public int ChooseOrder(string first, string second, string groupName)
		{
			var index = this.FilterGroups.IndexOf(groupName);
			if (this.FilterGroups[index].Enabled)
			{
				return this.Connectors.FindIndex(first, second, groupName);
			}
			return this.Connectors.FindIndex(second, first, groupName);
		}

		/// <summary>
		/// DescribeKind and GetCollection both switch over every member of this enum, so a new kind
		/// needs a case in each.
		/// </summary>
		public enum ItemKind
		{
			BoxType,
			FilterGroup,
			SourceDefinition,
			Frame,
			Connector,
			Limit,
			Warning,
			ClusterSetup,
			Preset,
			AdditionalDataFile,
			AuthorizationFile,
			Transformer
		}
	}
}
