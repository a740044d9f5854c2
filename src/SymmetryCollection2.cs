/*
 * Stores nodes and resolves signed one-based indices, where a negative index yields a mirrored
 * copy.
 */
namespace BrivaTia
{
	public class SymmetryCollection2 : ItemCollection<Node>
	{
		public SymmetryCollection2 Clone()
		{
			SymmetryCollection2 collection = new SymmetryCollection2();
			this.CopyTo(collection);
			return collection;
		}

		public int FindIndex(Node node)
		{
			return this.Add(node);
		}

		public Node GetMirrored(int index, ArrayConstraint constraint)
		{
			int itemIndex = System.Math.Abs(index) - 1;
			Node item = (Node)this.CaMyItems[itemIndex];
			if (index > 0)
			{
				return item;
			}
			if (index < 0)
			{
				item = item.Clone();
				// Reflects coordinate 0 about constraint.Value, so with Value 5 and x = 3 the copy
				// gets 7. A positive index returns the stored node itself, not a copy.
				item[0] = 2.0 * constraint.Value - item[0];
				return item;
			}
			throw new System.Exception("Symmetry Index cannot be zero!");
		}

		public void TransformAll(ArrayConstraint constraint)
		{
			for (int i = 0; i < CaMyItems.Count; i++)
			{
				((Node)this.CaMyItems[i]).UpdateMirrored(constraint);
			}
		}
	}
}
