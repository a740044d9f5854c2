using System;
using System.Collections.Generic;

namespace BrivaTia
{
	/// <summary>
	/// Writes the plug-in's line-array library (WelriZo-v2.gll) with the library model's own
	/// Write code: two box types (key_10N, key_10W), a flown frame with pin points (FFrame), a
	/// stacked frame (SFrame), the connectors with their splay angles, the limits and the input
	/// presets the filter settings choose from. Usage: GllMaker OUTPUT.gll
	/// </summary>
	internal static class GllMakerProgram
	{
		private static LookupTable Connector(string upper, string lower, string frame, params double[] degrees)
		{
			LookupTable table = new LookupTable(upper, lower, frame);
			foreach (double degree in degrees)
			{
				table.Table.Add(new pb.Item(degree * Math.PI / 180.0));
			}
			return table;
		}

		private static Box MakeBox(string name, string label, double weight)
		{
			Box box = new Box(name, label);
			box.Offset = weight;
			box.Start = new PositionVector(0, 0, -0.305);
			box.End = new PositionVector(0, 0, -0.305);
			box.Center = new PositionVector(0, 0.1889, -0.153);
			box.Sections.Add(new Panel2("LF", "LF", -0.05, 0, -0.15, "Point"));
			box.Sections.Add(new Panel2("HF", "HF", 0, 0, -0.15, "Point"));
			// The cabinet outline: one side (x = 0.35), mirrored to the other by the segments' flag.
			double[][] corners = { new[] { 0.35, 0.0, 0.0 }, new[] { 0.35, 0.4, 0.0 }, new[] { 0.35, 0.4, -0.305 }, new[] { 0.35, 0.0, -0.305 } };
			for (int corner = 0; corner < corners.Length; corner++)
			{
				box.Options.Joints.Add(new Node("j" + (corner + 1), corners[corner][0], corners[corner][1], corners[corner][2]));
			}
			for (int corner = 0; corner < corners.Length; corner++)
			{
				VertexEntry side = new VertexEntry("s" + (corner + 1), corner + 1, (corner + 1) % corners.Length + 1);
				side.e = true;
				box.Options.Segments.Add(side);
				box.Options.Segments.Add(new VertexEntry("c" + (corner + 1), corner + 1, -(corner + 1)));
			}
			box.Options.RebuildLinks();
			// One input preset for every filter name the filter settings can build for a ten
			// cabinet: low cut, low-shelf step, straight and high-boost parts.
			foreach (string lowCut in new[] { "FR", "LC" })
			{
				foreach (string lowShelf in new[] { "", " + 10LS01", " + 10LS02", " + 10LS03", " + 10LS04", " + 10LS05", " + 10LS06", " + 10LS07", " + 10LS08", " + 10LS09", " + 10LS10" })
				{
					foreach (string straight in new[] { "", " + 10-STRAI" })
					{
						foreach (string highBoost in new[] { "", " + 10-HIGHB" })
						{
							string preset = "10" + lowCut + lowShelf + straight + highBoost;
							InputConfiguration layer = new InputConfiguration(preset, preset);
							InputItem input = new InputItem();
							input.Add("LF", "Filter");
							input.Add("HF", "Filter");
							layer.Items.Add(input);
							box.Layers.Add(layer);
						}
					}
				}
			}
			return box;
		}

		private static SettingsEntry MakeFrame(string name, string label, bool flown, double weight, int pinPoints)
		{
			SettingsEntry frame = new SettingsEntry(name, label);
			frame.Enabled = flown;
			frame.Weight = weight;
			frame.PrimaryInputs = new PositionVector(0, 0, 0);
			frame.SecondaryInputs = new PositionVector(0, 0, 0);
			for (int pin = 0; pin < pinPoints; pin++)
			{
				frame.Children.Add(new Bone((pin + 1).ToString(), 0, -0.35 + pin * 0.1, 0.1));
			}
			return frame;
		}

		private static FrameLimits Limit(FrameLimits.EntryKind kind, string frame, string box, double value)
		{
			FrameLimits limit = new FrameLimits();
			limit.a = kind;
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
			item.Model = "10 N / 10 W";
			item.Category = SpeakerItem.SpeakerKind.LineArray;
			Specification set = item.Set;

			pm point = new pm();
			point.Name = "Point";
			point.a = "<SPHERE>";
			set.Sources.Add(point);
			ConfigEntry filter = new ConfigEntry("Filter");
			filter.Options.Add(new ArraySourceEntry("Flat", "", new ParameterSet()));
			set.ClusterSetups.Add(filter);

			string[] boxes = { "key_10N", "key_10W" };
			set.BoxTypes.Add(MakeBox("key_10N", "10 N", 26.0));
			set.BoxTypes.Add(MakeBox("key_10W", "10 W", 28.0));
			set.FilterGroups.Add(MakeFrame("FFrame", "Flying Frame", true, 20.0, 8));
			set.FilterGroups.Add(MakeFrame("SFrame", "Stacking Frame", false, 15.0, 0));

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

			set.Limits.Add(Limit(FrameLimits.EntryKind.MaximumCabinets, "FFrame", "", 24));
			set.Limits.Add(Limit(FrameLimits.EntryKind.MinimumCabinets, "FFrame", "", 1));
			set.Limits.Add(Limit(FrameLimits.EntryKind.MaximumCabinets, "SFrame", "", 4));
			set.Limits.Add(Limit(FrameLimits.EntryKind.b, "SFrame", "key_10N", 2));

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
