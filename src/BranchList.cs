namespace BrivaTia
{
	/// <summary>
	/// The segments of a skeleton.
	/// </summary>
	public class BranchList : ItemCollection<VertexEntry>
	{
		public BranchList Clone()
		{
			BranchList copy = new BranchList();
			this.CopyTo(copy);
			return copy;
		}

		/// <summary>
		/// Index is 1-based and signed like the joint ids: positive returns the stored segment,
		/// negative returns a mirrored copy whose ends point at the mirror images of mirrored
		/// joints (joints on the symmetry plane keep their id). Zero throws.
		/// </summary>
		public VertexEntry GetSymmetric(int index, ArrayConstraint constraint, SymmetryCollection2 joints)
		{
			VertexEntry item = this[System.Math.Abs(index) - 1];
			if (index > 0)
			{
				return item;
			}
			if (index < 0)
			{
				item = item.Clone();
				for (int end = 0; end < 2; end++)
				{
					if (joints.GetMirrored(item.GetJointId(end), constraint).IsMirrored)
					{
						item.SetJointId(end, -item.GetJointId(end));
					}
				}
				item.NeedsMirror = false;
				return item;
			}
			throw new System.Exception("Symmetry Index cannot be zero!");
		}

		/// <summary>
		/// Marks each segment that needs a mirrored copy: one that touches a mirrored joint and does
		/// not already join a joint to its own mirror image. Joints must be up to date.
		/// </summary>
		public void ApplyAll(ArrayConstraint constraint, SymmetryCollection2 joints)
		{
			for (int i = 0; i < this.Count; i++)
			{
				VertexEntry item = this[i];
				item.NeedsMirror = constraint.Enabled && constraint.HasConflict(new int[] { item.GetJointId(0), item.GetJointId(1) }, joints);
			}
		}
	}
}
