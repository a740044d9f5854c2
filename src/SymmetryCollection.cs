namespace BrivaTia
{
	/// <summary>
	/// The faces of a skeleton.
	/// </summary>
	public class SymmetryCollection : ItemCollection<FaceEntry>
	{
		public SymmetryCollection Clone()
		{
			SymmetryCollection collection = new SymmetryCollection();
			this.CopyTo(collection);
			return collection;
		}

		/// <summary>
		/// Index is 1-based and signed: positive returns the stored face, negative returns a
		/// mirrored copy whose corners point at the mirror images of mirrored joints. Zero throws.
		/// </summary>
		public FaceEntry GetSymmetric(int index, ArrayConstraint constraint, SymmetryCollection2 joints)
		{
			FaceEntry item = this[System.Math.Abs(index) - 1];
			if (index > 0)
			{
				return item;
			}
			if (index < 0)
			{
				item = item.Clone();
				for (int corner = 0; corner < item.CornerIds.Length; corner++)
				{
					if (joints.GetMirrored(item.CornerIds[corner], constraint).IsMirrored)
					{
						item.CornerIds[corner] = -item.CornerIds[corner];
					}
				}
				item.NeedsMirror = false;
				return item;
			}
			throw new System.Exception("Symmetry Index cannot be zero!");
		}

		/// <summary>
		/// Marks each face that needs a mirrored copy: one with a mirrored corner whose mirror image
		/// is not part of the same face. Joints must be up to date.
		/// </summary>
		public void ApplyAll(ArrayConstraint constraint, SymmetryCollection2 joints)
		{
			for (int i = 0; i < this.Count; i++)
			{
				FaceEntry item = this[i];
				item.NeedsMirror = constraint.HasConflictingPairs(item.CornerIds, joints);
			}
		}
	}
}
