/*
 * Reads a keyword text file of edge points into position vectors in metres, and averages such
 * points. The header keywords must hold FileType Edges, Format 4 and LengthUnit m or ft. Any
 * mismatch returns false with an empty list.
 */
using System;

namespace BrivaTia {
	using System.Collections.Generic;
	
	public class EdgeFileLoader {
		
		public EdgeFileLoader() {
		}
		
		public static bool TryLoadEdges(string fileName, out System.Collections.Generic.List<PositionVector> edges) {
			edges = new System.Collections.Generic.List<PositionVector>();
			
			KeywordFileReader reader = new KeywordFileReader(fileName);
			
			string value = null;
			if (!reader.FindKeyword("FileType", 2, out value))
				return false;
			if (reader.CurrentLine.GetText(2) != "Edges")
				return false;
			
			if (!reader.FindKeyword("Format", 2, out value))
				return false;
			if (reader.CurrentLine.GetNumber(2) != 4.0)
				return false;
			
			if (!reader.FindKeyword("LengthUnit", 2, out value))
				return false;
			string unit = reader.CurrentLine.GetText(2).ToLower();
			if (unit != "m" && unit != "ft")
				return false;
			// Converts feet to metres, so a coordinate of 10 ft becomes 3.048.
			double factor = unit == "m" ? 1.0 : 0.3048;
			while (reader.ReadLine(out value)) {
				string first = reader.CurrentLine.GetText(1);
				// After the header, only lines with exactly three tokens that do not start with
				// ';' are read as x, y and z; all other lines are skipped.
				if (first.Trim().StartsWith(";") || reader.CurrentLine.GetTokenCount() != 3)
					continue;
				PositionVector edge = new PositionVector();
				edge[0] = (float)(reader.CurrentLine.GetNumber(1) * factor);
				edge[1] = (float)(reader.CurrentLine.GetNumber(2) * factor);
				edge[2] = (float)(reader.CurrentLine.GetNumber(3) * factor);
				edges.Add(edge);
			}
			
			return true;
		}
		
		/// <summary>
		/// Adds each point scaled by 1/count. An empty list returns the newly constructed vector
		/// unchanged.
		/// </summary>
		public static PositionVector AveragePoint(System.Collections.Generic.List<PositionVector> edges) {
			PositionVector average = new PositionVector();
			for (int index = 0; index < edges.Count; index++) {
				average = average + edges[index] * (1.0 / edges.Count);
			}
			
			return average;
		}
		
		public static void LoadSampleCentroid() {
			string fileName = "U:/EASE40Data/CA1201-90X60.xed";
			System.Collections.Generic.List<PositionVector> edges;
			TryLoadEdges(fileName, out edges);
			PositionVector centroid = AveragePoint(edges);
		}
	}
}
