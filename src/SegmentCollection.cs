using System;

namespace BrivaTia {
	
	/// <summary>
	/// The segments of an array analysis: groups of measurement points of one cabinet that share
	/// a position (ArrayRecord: cabinet number, point indices, placement).
	/// </summary>
	public class SegmentCollection : ItemCollection<ArrayRecord> {
		
		public SegmentCollection Copy() {
			SegmentCollection copy = new SegmentCollection();
			this.CopyTo(copy);
			return copy;
		}
		
		public SegmentCollection() {
		}
	}
}
