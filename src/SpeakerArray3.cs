/*
 * Holds a loudspeaker array as a configuration of frames plus a parallel list of cabinet entries,
 * and works out where each cabinet sits and what each of its sections is fed. UpdateFromRequest
 * validates and applies a preset configuration, or resets the configuration for the item's
 * category. Recalculate then rebuilds the cabinets, their placements, their world-space geometry
 * and their per-section data. The cabinet queries and response methods index cabinets and
 * configuration.Frames with the same number, so they rely on Recalculate having run. Alongside sit
 * a serialisable cabinet record, a single-value constraint and a reader and writer for a headed
 * binary array file.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using S3;

namespace BrivaTia
{
	public class SpeakerArray3
	{
		/// <summary>
		/// Recalculate sets this to the matching FilterGroups entry for line arrays and to null for
		/// clusters and single loudspeakers. For line arrays it keeps its previous value if no
		/// group name matches.
		/// </summary>
		private SettingsEntry settings;

		private TrackSequence configuration = new TrackSequence();

		/// <summary>
		/// Cleared and refilled by Recalculate, one entry per cabinet, in the same order as
		/// configuration.Frames.
		/// </summary>
		private ValueList cabinets = new ValueList();

		public SpeakerArray3()
		{
		}

		/// <summary>
		/// The target gets its own configuration from Duplicate and its own cabinet list from Copy,
		/// while settings is assigned directly, so both arrays refer to the same settings entry.
		/// </summary>
		public void CopyTo(SpeakerArray3 target)
		{
			TrackSequence configurationCopy = configuration.Duplicate();
			target.configuration = configurationCopy;
			target.cabinets = cabinets.Copy();
			target.settings = settings;
		}

		public SpeakerArray3 Clone()
		{
			SpeakerArray3 copy = new SpeakerArray3();
			CopyTo(copy);
			return copy;
		}

		public TrackSequence Configuration
		{
			get
			{
				return configuration;
			}
		}

		public ValueList Cabinets
		{
			get
			{
				return cabinets;
			}
		}

		public SettingsEntry GetSettings()
		{
			return settings;
		}

		/// <summary>
		/// The box's End point is cloned into a scratch Payload, and TransformBy moves it by the
		/// cabinet's Placement, which gives the end point in array coordinates.
		/// </summary>
		public PositionVector GetCabinetPosition(int cabinet)
		{
			Payload payload = new Payload();
			payload.Position = cabinets[cabinet].Loudspeaker.End.Clone();
			payload.TransformBy(cabinets[cabinet].Placement);
			return payload.Position;
		}

		public AngleVector GetCabinetDirection(int cabinet)
		{
			return cabinets[cabinet].Placement.Direction;
		}

		public PositionVector GetCabinetPartPosition(int cabinet, int part)
		{
			// The section's placement inside the box is composed with the cabinet's placement,
			// which gives the part's position in array coordinates.
			Payload payload = cabinets[cabinet].Loudspeaker.Sections[part].Placement.Clone();
			payload.TransformBy(cabinets[cabinet].Placement);
			return payload.Position;
		}

		public AngleVector GetCabinetPartDirection(int cabinet, int part)
		{
			Payload payload = cabinets[cabinet].Loudspeaker.Sections[part].Placement.Clone();
			payload.TransformBy(cabinets[cabinet].Placement);
			return payload.Direction;
		}

		/// <summary>
		/// When the set carries additional data files, the first file's configuration is tried. On
		/// success ValidateConfiguration has already applied it, so the method returns. On failure,
		/// or when there are no files, the configuration is reset for the item's category, and the
		/// validation message is discarded. An unlisted category leaves the configuration
		/// unchanged.
		/// </summary>
		public void UpdateFromRequest(SpeakerItem item)
		{
			int presetCount = item.Set.AdditionalDataFiles.Count;
			if (presetCount > 0)
			{
				string message = "";
				if (ValidateConfiguration(item, item.Set.AdditionalDataFiles[0].Configuration, out message))
				{
					return;
				}
			}
			SpeakerItem.SpeakerKind kind = item.Category;
			switch (kind)
			{
				case SpeakerItem.SpeakerKind.Loudspeaker:
					configuration.ResetFrame(0, item);
					return;
				case SpeakerItem.SpeakerKind.Cluster:
					configuration.SetBox(0, item.Set);
					return;
				case SpeakerItem.SpeakerKind.LineArray:
					configuration.Initialize(item);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Checks run in order and the first failure returns false with its message. Passing every
		/// check also applies the candidate through ApplyConfiguration, so a true result changes
		/// this array. A single loudspeaker passes once the frame checks succeed.
		/// </summary>
		public bool ValidateConfiguration(SpeakerItem item, TrackSequence candidate, out string message)
		{
			message = "";
			if (candidate.Frames.Count < 1)
			{
				message = "The configuration does not contain any loudspeaker cabinets.";
				return false;
			}
			int index;
			// Every frame must name a box type in the set; one unknown name rejects the whole
			// candidate.
			for (index = 0; index < candidate.Frames.Count; index++)
			{
				string boxTypeName = candidate.Frames[index].GetName();
				if (item.Set.BoxTypes.IndexOf(boxTypeName) < 0)
				{
					message = "The configuration refers to an unknown Box Type: " + candidate.Frames[index].GetName();
					return false;
				}
			}
			switch (item.Category)
			{
				case SpeakerItem.SpeakerKind.Cluster:
					// Without a child, the parent name must be a known preset. With a child, the
					// child must be non-null and the item must allow user-defined setups.
					if (!candidate.HasChild)
					{
						string setupName = candidate.GetParentName();
						int setupIndex = item.Set.Presets.IndexOf(setupName);
						if (setupIndex < 0)
						{
							message = "The configuration refers to an unknown Cluster Setup: " + setupName;
							return false;
						}
					}
					else
					{
						if (candidate.GetChild() == null)
						{
							message = "The configuration does not include any cluster setup.";
							return false;
						}
						if (!item.IsEnabled)
						{
							message = "User-defined cluster setups are not allowed.";
							return false;
						}
					}
					break;
				case SpeakerItem.SpeakerKind.LineArray:
					string frameName = candidate.GetBoxName();
					int frameIndex = item.Set.FilterGroups.IndexOf(frameName);
					if (frameIndex < 0)
					{
						message = "The configuration refers to an unknown Frame: " + frameName;
						return false;
					}
					// When the set has no limit entry for this frame name, the default applies.
					// For example, a limit entry of 8 rejects a candidate with 9 frames.
					int maximumIndex = item.Set.Limits.IndexOfEntry(frameName, FrameLimits.EntryKind.MaximumCabinets);
					double maximum = (maximumIndex < 0) ? FrameLimits.DefaultMaximum(FrameLimits.EntryKind.MaximumCabinets) : item.Set.Limits[maximumIndex].Value;
					if (candidate.Frames.Count > maximum)
					{
						message = "The configuration contains more loudspeaker cabinets than allowed.";
						return false;
					}
					int minimumIndex = item.Set.Limits.IndexOfEntry(frameName, FrameLimits.EntryKind.MinimumCabinets);
					double minimum = (minimumIndex < 0) ? FrameLimits.DefaultMinimum(FrameLimits.EntryKind.MinimumCabinets) : item.Set.Limits[minimumIndex].Value;
					if (candidate.Frames.Count < minimum)
					{
						message = "The configuration contains less loudspeaker cabinets than allowed.";
						return false;
					}
					string connectionFrame = candidate.GetBoxName();
					string upperName = candidate.GetBoxName();
					string lowerName = candidate.Frames[0].GetName();
					bool reversed = false;
					// A frame group that is not Enabled swaps the order of each name pair, so the
					// connector lookup sees the lower box first.
					if (!item.Set.FilterGroups.Find(connectionFrame).Enabled)
					{
						reversed = true;
						upperName = candidate.Frames[0].GetName();
						lowerName = candidate.GetBoxName();
					}
					// Each pass checks the pair prepared by the previous pass. The first pass
					// checks the frame name against the first box type, in the order set by
					// `reversed`. Later passes check adjacent cabinets, the last pass the last two.
					for (int pair = 0; pair < candidate.Frames.Count; pair++)
					{
						// With three frames F0, F1 and F2 and no reversal, the passes check (frame
						// name, F0), then (F0, F1), then (F1, F2). Reversed, they check (F0, frame
						// name), then (F1, F0), then (F2, F1).
						int combination = item.Set.Connectors.FindIndex(upperName, lowerName, connectionFrame);
						if (combination < 0)
						{
							message = "The configuration contains a combination of Box Types that is not allowed.";
							return false;
						}
						// Leaving here on the last pass keeps the index pair + 1 inside Frames.
						if (pair + 1 == candidate.Frames.Count)
						{
							break;
						}
						if (!reversed)
						{
							upperName = candidate.Frames[pair].GetName();
							lowerName = candidate.Frames[(pair + 1)].GetName();
						}
						else
						{
							upperName = candidate.Frames[(pair + 1)].GetName();
							lowerName = candidate.Frames[pair].GetName();
						}
					}
					break;
			}
			// The configuration is changed only after every check has passed.
			ApplyConfiguration(item, candidate);
			return true;
		}

		/// <summary>
		/// Does the category-specific setup first, then replaces Frames with clones of the source's
		/// frames. Any frames left by the setup calls are discarded, and later edits to the source
		/// do not reach this configuration.
		/// </summary>
		private void ApplyConfiguration(SpeakerItem item, TrackSequence source)
		{
			SpeakerItem.SpeakerKind kind = item.Category;
			switch (kind)
			{
				case SpeakerItem.SpeakerKind.Loudspeaker:
					Configuration.ResetFrame(0, item);
					break;
				case SpeakerItem.SpeakerKind.Cluster:
					if (source.HasChild)
					{
						Configuration.SetChild(source.GetChild().Clone(), item.Set);
					}
					else
					{
						// For a cluster without a child, validation has already confirmed that
						// this preset name exists.
						int setupIndex = item.Set.Presets.IndexOf(source.GetParentName());
						Configuration.SetBox(setupIndex, item.Set);
					}
					break;
				case SpeakerItem.SpeakerKind.LineArray:
					Configuration.Initialize(item);
					int frameIndex = item.Set.FilterGroups.IndexOf(source.GetBoxName());
					Configuration.ApplyConnections(item.Set, frameIndex);
					break;
			}
			Configuration.Frames.Clear();
			for (int index = 0; index < source.Frames.Count; index++)
			{
				Configuration.Frames.Add(source.Frames[index].Clone());
			}
		}

		/// <summary>
		/// Works in three phases: build the cabinet list and placements for the category, build
		/// each cabinet's world-space geometry, then resolve each cabinet's section assignments
		/// into its frame data. It must run after the configuration changes and before any cabinet
		/// query.
		/// </summary>
		public void Recalculate(SpeakerItem item)
		{
			double angle;
			int index;
			int cabinet;
			int count = 0;
			Rotation3D rotation = new Rotation3D();
			PositionVector position = new PositionVector();
			PositionVector offset = new PositionVector();
			CabinetEntry entry = new CabinetEntry();
			SpeakerItem.SpeakerKind kind = item.Category;
			switch (kind)
			{
				case SpeakerItem.SpeakerKind.LineArray:
					for (index = 0; index < item.Set.FilterGroups.Count; index++)
					{
						if (configuration.GetBoxName() == item.Set.FilterGroups[index].Name)
						{
							settings = item.Set.FilterGroups[index];
							break;
						}
					}
					count = configuration.Frames.Count;
					cabinets.Clear();
					for (cabinet = 0; cabinet < count; cabinet++)
					{
						entry = new CabinetEntry();
						// When several box types share the frame's name, the last one found wins.
						// When none matches, Loudspeaker stays null.
						for (index = 0; index < item.Set.BoxTypes.Count; index++)
						{
							if (configuration.Frames[cabinet].GetName() == item.Set.BoxTypes[index].Name)
							{
								entry.Loudspeaker = item.Set.BoxTypes[index];
							}
						}
						cabinets.Add(entry);
					}
					// Cabinets are stacked from settings.PrimaryInputs, starting at the angle in
					// configuration.Speed. Each frame's Frequency is added to the angle when the
					// group is not Enabled and subtracted when it is. With Speed 0 and frames of 2
					// and 3, the angles are -2 then -5 when Enabled, and 2 then 5 otherwise.
					angle = configuration.Speed;
					position = settings.PrimaryInputs;
					for (cabinet = 0; cabinet < count; cabinet++)
					{
						if (!settings.Enabled)
						{
							angle += configuration.Frames[cabinet].Frequency;
						}
						else
						{
							angle -= configuration.Frames[cabinet].Frequency;
						}
						rotation.SetAngles(0.0, angle, 0.0);
						// When not Enabled, the negated Start offset is rotated and added before
						// the cabinet is placed. When Enabled, the rotated Start offset is added
						// after it is placed, so each cabinet is placed before the step to the
						// next one.
						if (!settings.Enabled)
						{
							offset = cabinets[cabinet].Loudspeaker.Start.Clone();
							offset.Set(-offset[0], -offset[1], -offset[2]);
							rotation.Transform(offset.Components(), false);
							position += offset;
						}
						cabinets[cabinet].Placement.Position = position.Clone();
						cabinets[cabinet].Placement.Direction.Set(0.0, angle, 0.0);
						if (settings.Enabled)
						{
							offset = cabinets[cabinet].Loudspeaker.Start.Clone();
							rotation.Transform(offset.Components(), false);
							position += offset;
						}
					}
					break;
				case SpeakerItem.SpeakerKind.Cluster:
					// Cluster placements come straight from the resolved curve rather than being
					// stacked.
					Curve curve = configuration.ResolveChild(item.Set);
					count = curve.Items.Count;
					settings = null;
					cabinets.Clear();
					for (cabinet = 0; cabinet < count; cabinet++)
					{
						entry = new CabinetEntry();
						for (index = 0; index < item.Set.BoxTypes.Count; index++)
						{
							if (curve.Items[cabinet].BoxName == item.Set.BoxTypes[index].Name)
							{
								entry.Loudspeaker = item.Set.BoxTypes[index];
							}
						}
						entry.Placement = curve.Items[cabinet].Placement.Clone();
						cabinets.Add(entry);
					}
					break;
				// A single loudspeaker becomes one cabinet using the first box type, at the origin
				// with zero direction.
				case SpeakerItem.SpeakerKind.Loudspeaker:
					count = configuration.Frames.Count;
					settings = null;
					cabinets.Clear();
					entry = new CabinetEntry();
					entry.Loudspeaker = item.Set.BoxTypes[0];
					entry.Placement.Direction.Set(0.0, 0.0, 0.0);
					entry.Placement.Position.Set(0.0, 0.0, 0.0);
					cabinets.Add(entry);
					break;
			}
			// The box's skeleton is cloned and, except for a single loudspeaker, reindexed. Each
			// joint is then rotated by the cabinet's direction and shifted by its position.
			// Segments and material settings are copied unchanged.
			for (cabinet = 0; cabinet < count; cabinet++)
			{
				Skeleton geometry = cabinets[cabinet].Loudspeaker.Options.Clone();
				if (item.Category != SpeakerItem.SpeakerKind.Loudspeaker)
				{
					geometry.Reindex();
				}
				rotation.SetFrom(cabinets[cabinet].Placement.Direction.ToRotation());
				cabinets[cabinet].Geometry.Joints.Clear();
				cabinets[cabinet].Geometry.Segments.Clear();
				cabinets[cabinet].Geometry.Materials.Enabled = geometry.Materials.Enabled;
				cabinets[cabinet].Geometry.Materials.Value = geometry.Materials.Value;
				for (index = 0; index < geometry.Joints.Count; index++)
				{
					offset = geometry.Joints[index].Position.Clone();
					rotation.Transform(offset.Components(), false);
					cabinets[cabinet].Geometry.Joints.Add(geometry.Joints[index].Clone());
					// Joints was cleared above, so the joint just added sits at the same index as
					// in the source skeleton.
					cabinets[cabinet].Geometry.Joints[index].Position = offset + cabinets[cabinet].Placement.Position;
				}
				for (index = 0; index < geometry.Segments.Count; index++)
				{
					cabinets[cabinet].Geometry.Segments.Add(geometry.Segments[index].Clone());
				}
			}
			// sourceIndex is refreshed whenever groupIndex is found, so the later test groupIndex
			// < 0 || sourceIndex < 0 never acts on a value left over from an earlier item.
			int sourceIndex = -1, groupIndex = -1, linkedSourceIndex = -1, linkedGroupIndex = -1;
			ArraySourceEntry source = new ArraySourceEntry();
			string sourceName = "";
			string linkedName = "";
			int layerIndex, assignment, section, other;
			bool[] assigned;
			for (cabinet = 0; cabinet < count; cabinet++)
			{
				// Marks which sections received data from the cabinet's layer. Sections left
				// unmarked are reset after the loop.
				assigned = new bool[cabinets[cabinet].Loudspeaker.Sections.Count];
				layerIndex = cabinets[cabinet].Loudspeaker.Layers.IndexOf(configuration.Frames[cabinet].Label);
				if (layerIndex >= 0)
				{
					for (assignment = 0; assignment < cabinets[cabinet].Loudspeaker.Layers[layerIndex].Items.Count; assignment++)
					{
						string sectionName;
						cabinets[cabinet].Loudspeaker.Layers[layerIndex].Items[assignment].GetNames(out sectionName, out linkedName);
						section = cabinets[cabinet].Loudspeaker.Sections.IndexOf(sectionName);
						groupIndex = item.Set.ClusterSetups.IndexOf(linkedName);
						assigned[section] = true;
						if (groupIndex >= 0)
						{
							sourceName = configuration.Frames[cabinet].GetNameAt(section);
							sourceIndex = item.Set.ClusterSetups[groupIndex].Options.IndexOf(sourceName);
							if (sourceIndex >= 0)
							{
								source = item.Set.ClusterSetups[groupIndex].Options[sourceIndex];
								// A set flag keeps the frame's own tertiary data; otherwise the
								// option's data is cloned in.
								if (!configuration.Frames[cabinet].GetFlag(section))
								{
									configuration.Frames[cabinet].SetPrimary(section, source.Data.Clone());
								}
								else
								{
									configuration.Frames[cabinet].SetPrimary(section, configuration.Frames[cabinet].GetTertiary(section).Clone());
								}
							}
						}
						// Each section linked to the driving section takes its primary data from
						// the linked group under the same source name, or is reset when there is
						// no source. It always takes a copy of the driving section's secondary
						// data.
						for (other = 0; other < cabinets[cabinet].Loudspeaker.Sections.Count; other++)
						{
							if (other != section && cabinets[cabinet].Loudspeaker.Layers[layerIndex].Items[assignment].TryGetLink(cabinets[cabinet].Loudspeaker.Sections[other].Name, out linkedName))
							{
								if (groupIndex < 0 || sourceIndex < 0)
								{
									configuration.Frames[cabinet].GetPrimary(other).Reset();
								}
								else
								{
									linkedGroupIndex = item.Set.ClusterSetups.IndexOf(linkedName);
									linkedSourceIndex = item.Set.ClusterSetups[linkedGroupIndex].Options.IndexOf(sourceName);
									source = item.Set.ClusterSetups[linkedGroupIndex].Options[linkedSourceIndex];
									if (!configuration.Frames[cabinet].GetFlag(other))
									{
										configuration.Frames[cabinet].SetPrimary(other, source.Data.Clone());
									}
									else
									{
										configuration.Frames[cabinet].SetPrimary(other, configuration.Frames[cabinet].GetTertiary(other).Clone());
									}
								}
								configuration.Frames[cabinet].SetSecondary(other, configuration.Frames[cabinet].GetSecondary(section).Clone());
								assigned[other] = true;
							}
						}
					}
				}
				// Sections that no layer item reached have both their primary and secondary data
				// reset.
				for (other = 0; other < cabinets[cabinet].Loudspeaker.Sections.Count; other++)
				{
					if (!assigned[other])
					{
						configuration.Frames[cabinet].GetPrimary(other).Reset();
						configuration.Frames[cabinet].GetSecondary(other).Reset();
					}
				}
				configuration.Frames[cabinet].ClearEnvironment();
			}
		}

		/// <summary>
		/// Passes null for parts. How null is treated is decided by the Box's AnalyzeSubset.
		/// </summary>
		public void ComputeResponse(int cabinet, PositionVector point, IExtendedGainControls gains, Spectrum spectrum, out Waveform result)
		{
			ComputeResponseAt(cabinet, point, gains, null, spectrum, out result);
		}

		public void ComputeResponseAt(int cabinet, PositionVector point, IExtendedGainControls gains, int[] parts, Spectrum spectrum, out Waveform result)
		{
			Payload payload = new Payload();
			payload.Position = point.Clone();
			// The listening point is moved into the cabinet's own coordinates by the inverse of
			// its placement before the box analyses it.
			payload.InverseTransformBy(cabinets[cabinet].Placement);
			cabinets[cabinet].Loudspeaker.AnalyzeSubset(payload.Position, gains, configuration.Frames[cabinet], parts, spectrum, out result);
		}

		public PointSet GetCabinetInfo(int cabinet)
		{
			return cabinets[cabinet].Loudspeaker.CollectItems();
		}

		public MainSection GetCabinetResult(int cabinet, Spectrum spectrum)
		{
			return cabinets[cabinet].Loudspeaker.MinimumResponse(configuration.Frames[cabinet], spectrum);
		}

		public MainSection GetCabinetResultByIndices(int cabinet, int[] parts, Spectrum spectrum)
		{
			return cabinets[cabinet].Loudspeaker.MinimumResponseSubset(configuration.Frames[cabinet], spectrum, parts);
		}

		/// <summary>
		/// Returns MinimumRatio's result and passes its level out unchanged.
		/// </summary>
		public double GetCabinetLevel(int cabinet, MainSection section, out double level)
		{
			return cabinets[cabinet].Loudspeaker.MinimumRatio(configuration.Frames[cabinet], section, out level);
		}

		public double GetCabinetAttenuation(int cabinet, int[] parts, MainSection section, out double level)
		{
			return cabinets[cabinet].Loudspeaker.MinimumRatioSubset(configuration.Frames[cabinet], section, out level, parts);
		}
	}

	/// <summary>
	/// Stores one cabinet's box, placement and world-space geometry. Copy shares the Box and clones
	/// the geometry and placement.
	/// </summary>
	public class CabinetEntry : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		private Box loudspeaker;

		private Payload placement = new Payload();

		private Skeleton geometry = new Skeleton();

		public CabinetEntry()
		{
			loudspeaker = null;
		}

		public CabinetEntry Copy()
		{
			CabinetEntry copy = new CabinetEntry();
			copy.Loudspeaker = loudspeaker;
			copy.Geometry = geometry.Clone();
			copy.Placement = placement.Clone();
			return copy;
		}

		public Box Loudspeaker
		{
			get
			{
				return loudspeaker;
			}
			set
			{
				loudspeaker = value;
			}
		}

		public Payload Placement
		{
			get
			{
				return placement;
			}
			set
			{
				placement = value;
			}
		}

		public Skeleton Geometry
		{
			get
			{
				return geometry;
			}
			set
			{
				geometry = value;
			}
		}

		/// <summary>
		/// The first Int64 read is the record's base, and every exit after the length check seeks
		/// to start + length. For example, start 100 and length 40 leave the reader at 140 even if
		/// fields are skipped. A non-positive length returns without seeking.
		/// </summary>
		public int Process(IIntegerReader reader)
		{
			long start = reader.ReadInt64();
			int length = reader.ReadInt32();
			if (length <= 0)
			{
				return -1;
			}
			short kind = reader.ReadInt16();
			if (kind < 0 || kind > 0)
			{
				reader.SeekInt64(start + length);
				return -1;
			}
			short version = reader.ReadInt16();
			// A negative version skips the body. Version 0 carries four Int32 values before the
			// position and two before the direction, which are read and discarded.
			if (version >= 0)
			{
				if (version == 0)
				{
					reader.ReadInt32();
					reader.ReadInt32();
					reader.ReadInt32();
					reader.ReadInt32();
				}
				if (placement.Position.Process(reader) != 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
				if (version == 0)
				{
					reader.ReadInt32();
					reader.ReadInt32();
				}
				if (placement.Direction.Process(reader) != 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
			}
			reader.SeekInt64(start + length);
			return 0;
		}

		/// <summary>
		/// Writes kind 0 and version 1, so the discarded version-0 fields are never produced. The
		/// scope wraps the record between Begin and End.
		/// </summary>
		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			short kind = 0;
			writer.WriteInt16(kind);
			short version = 1;
			writer.WriteInt16(version);
			placement.Write(writer);
			scope.End();
		}

		/// <summary>
		/// Boxing returns a copy, so changes to the boxed value do not reach this entry.
		/// </summary>
		object IBoxed.GetValue()
		{
			return Copy();
		}
	}

	public class ArrayConstraint
	{
		private bool enabled;

		private double value;

		public ArrayConstraint()
		{
		}

		public ArrayConstraint Copy()
		{
			ArrayConstraint copy = new ArrayConstraint();
			copy.Enabled = enabled;
			copy.Value = value;
			return copy;
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		public double Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// A disabled constraint is never violated. An enabled one is violated unless the point's
		/// first coordinate equals Value exactly, with no tolerance.
		/// </summary>
		public bool IsViolated(PositionVector point)
		{
			if (!Enabled)
			{
				return false;
			}
			return !(point[0] == Value);
		}

		/// <summary>
		/// Ignores Enabled and needs at least two indices. A pair that are negations of each other,
		/// such as 3 and -3, never conflicts. Otherwise there is a conflict if either index is
		/// mirrored.
		/// </summary>
		public bool HasConflict(int[] indices, SymmetryCollection2 symmetry)
		{
			int first = indices[0];
			int negatedSecond = -indices[1];
			if (first == negatedSecond)
			{
				return false;
			}
			if (!symmetry.GetMirrored(indices[0], this).IsMirrored)
			{
				if (!symmetry.GetMirrored(indices[1], this).IsMirrored)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true as soon as an index is mirrored and its negation is not in the array. With
		/// all indices mirrored, {3, -3, 5} returns true at 5. Index 0 matches itself, since -0
		/// equals 0. When enabled, an empty array returns true.
		/// </summary>
		public bool HasConflictingPairs(int[] indices, SymmetryCollection2 symmetry)
		{
			bool result = false;
			if (!Enabled)
			{
				return result;
			}
			result = true;
			for (int index = 0; index < indices.Length; index++)
			{
				if (!symmetry.GetMirrored(indices[index], this).IsMirrored)
				{
					result = false;
				}
				else
				{
					for (int other = 0; other < indices.Length; other++)
					{
						if (indices[index] == -indices[other])
						{
							result = false;
							break;
						}
					}
				}
				if (result)
				{
					return result;
				}
				if (index < indices.Length - 1)
				{
					result = true;
				}
			}
			return result;
		}
	}

	public class GssFile
	{
		public const string GssExtension = "gss";

		/// <summary>
		/// TryRead seeks straight to offset 8, past what Save writes as a four-character header and
		/// a zero Int32, then requires the signature, a positive size, version 1 or 2 and a
		/// non-negative revision before ArrayFile2 parses the rest.
		/// </summary>
		public static bool TryRead(string path, out ArrayFile2 file)
		{
			byte[] data = null;
			file = null;
			ByteBuffer buffer = new ByteBuffer(true);
			FileStore2.TryReadAllBytes(path, out data);
			buffer.Load(data);
			buffer.SeekInt64(8L);
			string signature = buffer.ReadString();
			if (signature != "EASE_GSS")
			{
				return false;
			}
			int size = buffer.ReadInt32();
			if (size <= 0)
			{
				return false;
			}
			short version = buffer.ReadInt16();
			if (version < 1 || version > 2)
			{
				return false;
			}
			short revision = buffer.ReadInt16();
			if (revision < 0)
			{
				return false;
			}
			file = new ArrayFile2();
			// The out parameter has already been set to the new file, so a failed parse returns
			// false with a partly filled object.
			if (file.Process(buffer) != 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes version 2 and revision 1 inside a writer scope around the file body, then writes
		/// the whole buffer out. It returns true whenever WriteAllBytes returns.
		/// </summary>
		public static bool Save(string path, ArrayFile2 file)
		{
			ByteBuffer buffer = new ByteBuffer(true);
			string header = "EASE";
			int headerLength = 4;
			buffer.WriteTextCount(header, headerLength);
			int reserved = 0;
			buffer.WriteInt32(reserved);
			string signature = "EASE_GSS";
			buffer.WriteString(signature);
			ByteWriterScope scope = new ByteWriterScope((IIntegerWriter)buffer);
			scope.Begin();
			short version = 2;
			buffer.WriteInt16(version);
			short revision = 1;
			buffer.WriteInt16(revision);
			file.Write(buffer);
			scope.End();
			byte[] data = buffer.ToArray();
			FileStore2.WriteAllBytes(path, data);
			return true;
		}

		public GssFile()
		{
		}
	}
}
