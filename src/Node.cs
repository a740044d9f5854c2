namespace BrivaTia
{
	/// <summary>
	/// One joint of a skeleton: a named position. IsMirrored marks a joint that lies off the
	/// symmetry plane while symmetry is on, so it stands for itself and its mirror image.
	/// </summary>
	public class Node : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		private PositionVector position = new PositionVector();

		private string name = "";

		private bool mirrored;

		public Node()
		{
		}

		public Node(string name, double x, double y, double z)
		{
			this.position = new PositionVector();
			this.name = name;
			this.position.Set(x, y, z);
		}

		public Node Clone()
		{
			Node copy = new Node();
			copy.Position = this.position.Clone();
			copy.name = this.name;
			copy.IsMirrored = this.mirrored;
			return copy;
		}

		public double this[int iCoord]
		{
			get
			{
				return this.position[iCoord];
			}
			set
			{
				this.position[iCoord] = value;
			}
		}

		public PositionVector Position
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}

		public bool IsMirrored
		{
			get
			{
				return this.mirrored;
			}
			set
			{
				this.mirrored = value;
			}
		}

		/// <summary>
		/// Brings the mirror flag up to date with the symmetry setting: with symmetry on, a joint
		/// that is not on the plane has a mirror image; with symmetry off no joint has one.
		/// </summary>
		public void UpdateMirrored(ArrayConstraint constraint)
		{
			this.mirrored = constraint.IsViolated(this.position);
		}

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
				this.mirrored = reader.ReadInt32() != 0;
				if (this.position.Process(reader) != 0)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
				this.name = reader.ReadString();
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
			writer.WriteInt32(this.mirrored ? 1 : 0);
			this.position.Write(writer);
			writer.WriteString(this.name);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
