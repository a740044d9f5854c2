using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaTia
{
	/// <summary>
	/// Writes the plug-in's line-array library (WelriZo-v2.gll) with the library model's own
	/// Write code: the ten box types (key_10N, key_10W) with a flown frame with pin points (FFrame)
	/// and a stacked frame (SFrame), the five box types (key_5W, key_5B) with their flown frame
	/// (FFrame1) and stacked frame (SFrame1), the connectors with their splay angles, the limits
	/// and the input presets the filter settings choose from. Usage: GllMaker OUTPUT.gll
	/// </summary>
	internal static class GllMakerProgram
	{
		private static LookupTable Connector(string upper, string lower, string frame, params double[] degrees)
		{
			LookupTable table = new LookupTable(upper, lower, frame);
			foreach (double degree in degrees)
			{
				table.Table.Add(new SplayAngleList.Item(degree * Math.PI / 180.0));
			}
			return table;
		}

		/// <summary>
		/// A box type whose end length and centre of gravity are the ones the statics tables give
		/// for its key, with one input preset for each of the given names.
		/// </summary>
		private static Box MakeBox(string name, string label, double weight, double length, double centreDepth, double centreHeight, IEnumerable<string> presets)
		{
			Box box = new Box(name, label);
			box.Offset = weight;
			box.Start = new PositionVector(0, 0, -length);
			box.End = new PositionVector(0, 0, -length);
			box.Center = new PositionVector(0, centreDepth, -centreHeight);
			box.Sections.Add(new Panel2("LF", "LF", -0.05, 0, -0.15, "Point"));
			box.Sections.Add(new Panel2("HF", "HF", 0, 0, -0.15, "Point"));
			// The cabinet outline: one side (x = 0.35), mirrored to the other by the segments' flag.
			double[][] corners = { new[] { 0.35, 0.0, 0.0 }, new[] { 0.35, 0.4, 0.0 }, new[] { 0.35, 0.4, -length }, new[] { 0.35, 0.0, -length } };
			for (int corner = 0; corner < corners.Length; corner++)
			{
				box.Options.Joints.Add(new Node("j" + (corner + 1), corners[corner][0], corners[corner][1], corners[corner][2]));
			}
			for (int corner = 0; corner < corners.Length; corner++)
			{
				VertexEntry side = new VertexEntry("s" + (corner + 1), corner + 1, (corner + 1) % corners.Length + 1);
				side.NeedsMirror = true;
				box.Options.Segments.Add(side);
				box.Options.Segments.Add(new VertexEntry("c" + (corner + 1), corner + 1, -(corner + 1)));
			}
			box.Options.RebuildLinks();
			foreach (string preset in presets)
			{
				InputConfiguration layer = new InputConfiguration(preset, preset);
				InputItem input = new InputItem();
				input.Add("LF", "Filter");
				input.Add("HF", "Filter");
				layer.Items.Add(input);
				box.Layers.Add(layer);
			}
			return box;
		}

		/// <summary>
		/// Every filter name the filter settings can build for a top cabinet of the given size
		/// ("10", "5W"): low cut, low-shelf step, straight and high-boost parts.
		/// </summary>
		private static List<string> TopPresets(string size, params string[] lowShelfSteps)
		{
			List<string> presets = new List<string>();
			foreach (string lowCut in new[] { "FR", "LC" })
			{
				foreach (string lowShelf in new[] { "" }.Concat(lowShelfSteps.Select(step => " + " + step)))
				{
					foreach (string straight in new[] { "", " + " + size + "-STRAI" })
					{
						foreach (string highBoost in new[] { "", " + " + size + "-HIGHB" })
						{
							presets.Add(size + lowCut + lowShelf + straight + highBoost);
						}
					}
				}
			}
			return presets;
		}

		private static SettingsEntry MakeFrame(string name, string label, bool flown, double weight, int pinPoints, double firstPin)
		{
			SettingsEntry frame = new SettingsEntry(name, label);
			frame.Enabled = flown;
			frame.Weight = weight;
			frame.PrimaryInputs = new PositionVector(0, 0, 0);
			frame.SecondaryInputs = new PositionVector(0, 0, 0);
			for (int pin = 0; pin < pinPoints; pin++)
			{
				frame.Children.Add(new Bone((pin + 1).ToString(), 0, firstPin + pin * 0.1, 0.1));
			}
			return frame;
		}

		private static FrameLimits Limit(FrameLimits.EntryKind kind, string frame, string box, double value)
		{
			FrameLimits limit = new FrameLimits();
			limit.Kind = kind;
			limit.b = frame;
			limit.d = box;
			limit.Value = value;
			return limit;
		}

		private static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: GllMaker OUTPUT.gll");
				return 2;
			}
			SpeakerItem item = new SpeakerItem();
			item.Name = "Line array";
			item.Model = "10 N / 10 W / 5 W / 5 B";
			item.Category = SpeakerItem.SpeakerKind.LineArray;
			Specification set = item.Set;

			SourceDefinition point = new SourceDefinition();
			point.Name = "Point";
			point.FilePath = "<SPHERE>";
			set.Sources.Add(point);
			ConfigEntry filter = new ConfigEntry("Filter");
			filter.Options.Add(new ArraySourceEntry("Flat", "", new ParameterSet()));
			set.ClusterSetups.Add(filter);

			string[] boxes = { "key_10N", "key_10W" };
			List<string> tenPresets = TopPresets("10", "10LS01", "10LS02", "10LS03", "10LS04", "10LS05", "10LS06", "10LS07", "10LS08", "10LS09", "10LS10");
			set.BoxTypes.Add(MakeBox("key_10N", "10 N", 26.0, 0.305, 0.1889, 0.153, tenPresets));
			set.BoxTypes.Add(MakeBox("key_10W", "10 W", 28.0, 0.305, 0.1889, 0.153, tenPresets));
			set.BoxTypes.Add(MakeBox("key_5W", "5 W", 12.0, 0.308, 0.0772, 0.154, TopPresets("5W", "5W-LS2", "5W-LS3", "5W-LS4", "5W-LS5", "5W-LS6", "5W-LS7", "5W-LS8", "5W-LS911", "5W-LS12")));
			// The bass box takes the two bass filter names.
			set.BoxTypes.Add(MakeBox("key_5B", "5 B", 30.0, 0.472, 0.18525, 0.236, new[] { "5B", "5B + 5B-BASSB" }));
			set.FilterGroups.Add(MakeFrame("FFrame", "Flying Frame", true, 20.0, 8, -0.35));
			set.FilterGroups.Add(MakeFrame("SFrame", "Stacking Frame", false, 15.0, 0, 0));
			set.FilterGroups.Add(MakeFrame("FFrame1", "Flying Frame 5", true, 10.0, 6, -0.25));
			set.FilterGroups.Add(MakeFrame("SFrame1", "Stacking Frame 5", false, 8.0, 0, 0));

			// Flown: the frame takes either box type at 0° or -3°, each box either type below it
			// at 0° to 7°. Stacked: only the wide box stands on the frame, boxes stack at 0° to -5°.
			foreach (string upper in boxes)
			{
				set.Connectors.Add(Connector("FFrame", upper, "FFrame", 0, -3));
			}
			set.Connectors.Add(Connector("key_10W", "SFrame", "SFrame", 0, 5));
			foreach (string upper in boxes)
			{
				foreach (string lower in boxes)
				{
					set.Connectors.Add(Connector(upper, lower, "FFrame", 0, 1, 2, 3, 4, 5, 6, 7));
					set.Connectors.Add(Connector(upper, lower, "SFrame", 0, -1, -2, -3, -4, -5));
				}
			}

			// The five boxes, at the angles of the statics' hinge table. Flown: the frame takes the
			// top box at -9,6° to 7,4° and the bass box at 0°, -5° or -10°; a top box hangs below a top
			// box at 0° to 15° and below a bass box at 0° to 7°, a bass box below a bass box at 0°.
			// Stacked: the top box stands on the frame at the same angles as flown, the bass box at
			// 0°, -5° or -10°; above a box the angles are the flown ones turned negative.
			double[] topOnFrame = { -9.6, -7.7, -6.5, -5.7, -4.5, -3.3, -2.5, -1.3, 0, 0.8, 2, 3.3, 4, 5.3, 6.6, 7.4 };
			set.Connectors.Add(Connector("FFrame1", "key_5W", "FFrame1", topOnFrame));
			set.Connectors.Add(Connector("FFrame1", "key_5B", "FFrame1", 0, -5, -10));
			set.Connectors.Add(Connector("key_5W", "key_5W", "FFrame1", 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15));
			set.Connectors.Add(Connector("key_5B", "key_5W", "FFrame1", 0, 1, 2, 3, 4, 5, 6, 7));
			set.Connectors.Add(Connector("key_5B", "key_5B", "FFrame1", 0));
			set.Connectors.Add(Connector("key_5W", "SFrame1", "SFrame1", topOnFrame));
			set.Connectors.Add(Connector("key_5B", "SFrame1", "SFrame1", 0, -5, -10));
			set.Connectors.Add(Connector("key_5W", "key_5W", "SFrame1", 0, -1, -2, -3, -4, -5, -6, -7, -8, -9, -10, -11, -12, -13, -14, -15));
			set.Connectors.Add(Connector("key_5W", "key_5B", "SFrame1", 0, -1, -2, -3, -4, -5, -6, -7));
			set.Connectors.Add(Connector("key_5B", "key_5B", "SFrame1", 0));

			set.Limits.Add(Limit(FrameLimits.EntryKind.MaximumCabinets, "FFrame", "", 24));
			set.Limits.Add(Limit(FrameLimits.EntryKind.MinimumCabinets, "FFrame", "", 1));
			set.Limits.Add(Limit(FrameLimits.EntryKind.MaximumCabinets, "SFrame", "", 4));
			set.Limits.Add(Limit(FrameLimits.EntryKind.b, "SFrame", "key_10N", 2));
			set.Limits.Add(Limit(FrameLimits.EntryKind.MaximumCabinets, "FFrame1", "", 15));
			set.Limits.Add(Limit(FrameLimits.EntryKind.MinimumCabinets, "FFrame1", "", 1));
			set.Limits.Add(Limit(FrameLimits.EntryKind.MaximumCabinets, "SFrame1", "", 7));

			SpeakerItemLoader.Save(args[0], item);
			SpeakerItem back;
			if (!SpeakerItemLoader.TryLoad(args[0], out back))
			{
				Console.Error.WriteLine(args[0] + " does not read back.");
				return 1;
			}
			Console.WriteLine(args[0] + ": " + back.Set.BoxTypes.Count + " box types, " + back.Set.FilterGroups.Count + " frames, " + back.Set.Connectors.Count + " connectors, " + back.Set.Limits.Count + " limits");
			return 0;
		}
	}
}
