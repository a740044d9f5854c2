namespace BrivaTia
{
	/// <summary>
	/// A placement: a position and an aim (horizontal, vertical, rotation angles). Its record is
	/// the position record followed by the direction record, with no frame of its own.
	/// </summary>
	public class Payload : ISampleProcessor, ISampleWriter, IBoxed
	{
		private PositionVector position = new PositionVector();
		private AngleVector direction = new AngleVector();

		public Payload()
		{
		}

		public Payload(PositionVector position, AngleVector direction)
		{
			this.position = position;
			this.direction = direction;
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

		public AngleVector Direction
		{
			get
			{
				return this.direction;
			}
			set
			{
				this.direction = value;
			}
		}

		public Payload Clone()
		{
			return new Payload(this.position.Clone(), this.direction.Clone());
		}

		/// <summary>
		/// Moves this placement, given in the coordinates of the outer placement, into the outer
		/// coordinates: the position is turned by the outer aim and shifted by the outer position,
		/// and the aim becomes the outer aim followed by this one.
		/// </summary>
		public void TransformBy(Payload outer)
		{
			Rotation3D rotation = outer.direction.ToRotation();
			double[] components = this.position.Components();
			rotation.Transform(components, false);
			for (int i = 0; i < 3; i++)
			{
				components[i] += outer.position[i];
			}
			this.Turn(rotation, false);
		}

		/// <summary>
		/// The reverse of TransformBy: expresses this placement in the outer placement's own
		/// coordinates.
		/// </summary>
		public void InverseTransformBy(Payload outer)
		{
			Rotation3D rotation = outer.direction.ToRotation();
			double[] components = this.position.Components();
			for (int i = 0; i < 3; i++)
			{
				components[i] -= outer.position[i];
			}
			rotation.Transform(components, true);
			this.Turn(rotation, true);
		}

		/// <summary>
		/// Replaces the aim by the given rotation applied after it (or its inverse). The combined
		/// matrix is read column by column from the turned unit vectors and split back into the
		/// angles of Rotation3D, whose matrix is turn(h) * tilt(v) * roll(r):
		/// m21 = -sin v, m01 = -sin h cos v, m11 = cos h cos v, m20 = -cos v sin r, m22 = cos v cos r.
		/// </summary>
		private void Turn(Rotation3D rotation, bool inverse)
		{
			Rotation3D own = this.direction.ToRotation();
			double[,] m = new double[3, 3];
			for (int j = 0; j < 3; j++)
			{
				double[] axis = new double[3];
				axis[j] = 1.0;
				own.Transform(axis, false);
				rotation.Transform(axis, inverse);
				for (int i = 0; i < 3; i++)
				{
					m[i, j] = axis[i];
				}
			}
			double sinV = System.Math.Max(-1.0, System.Math.Min(1.0, -m[2, 1]));
			double vertical = System.Math.Asin(sinV);
			double horizontal;
			double roll;
			if (System.Math.Abs(sinV) < 1.0 - 1e-12)
			{
				horizontal = System.Math.Atan2(-m[0, 1], m[1, 1]);
				roll = System.Math.Atan2(-m[2, 0], m[2, 2]);
			}
			else
			{
				// Aimed straight up or down: only the sum of turn and roll is defined, so the roll
				// is taken as zero.
				horizontal = System.Math.Atan2(m[1, 0], m[0, 0]);
				roll = 0.0;
			}
			this.direction.Set(horizontal, vertical, roll);
		}

		public int Process(IIntegerReader reader)
		{
			if (this.position.Process(reader) != 0)
			{
				return -1;
			}
			if (this.direction.Process(reader) != 0)
			{
				return -1;
			}
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			this.position.Write(writer);
			this.direction.Write(writer);
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
