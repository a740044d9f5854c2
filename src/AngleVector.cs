using System;

namespace BrivaTia
{
	/// <summary>
	/// A mutable orientation (horizontal, vertical, rotation) in radians. Components() hands out
	/// the backing array itself.
	/// </summary>
	public class AngleVector : ISampleProcessor, ISampleWriter
	{
		private readonly double[] components = new double[3];

		public AngleVector()
		{
		}

		public AngleVector(double horizontal, double vertical, double rotation)
		{
			this.Set(horizontal, vertical, rotation);
		}

		public double this[int index]
		{
			get
			{
				return this.components[index];
			}
			set
			{
				this.components[index] = value;
			}
		}

		public AngleVector Clone()
		{
			return new AngleVector(this.components[0], this.components[1], this.components[2]);
		}

		public void Set(double horizontal, double vertical, double rotation)
		{
			this.components[0] = horizontal;
			this.components[1] = vertical;
			this.components[2] = rotation;
		}

		public double[] Components()
		{
			return this.components;
		}

		/// <summary>
		/// The rotation that turns by these three angles.
		/// </summary>
		public Rotation3D ToRotation()
		{
			return new Rotation3D(this.components[0], this.components[1], this.components[2]);
		}

		/// <summary>
		/// Same record as PositionVector: Int32 length, Int16 marker 0, Int16 version, three
		/// doubles.
		/// </summary>
		public int Process(IIntegerReader reader)
		{
			long position = reader.ReadInt64();
			int length = reader.ReadInt32();
			if (length <= 0)
			{
				return -1;
			}
			short marker = reader.ReadInt16();
			if (marker != 0)
			{
				reader.SeekInt64(position + length);
				return -1;
			}
			short version = reader.ReadInt16();
			if (version >= 0)
			{
				this.components[0] = reader.ReadDouble();
				this.components[1] = reader.ReadDouble();
				this.components[2] = reader.ReadDouble();
			}
			reader.SeekInt64(position + length);
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			writer.WriteInt16(0);
			writer.WriteDouble(this.components[0]);
			writer.WriteDouble(this.components[1]);
			writer.WriteDouble(this.components[2]);
			scope.End();
		}

		public override string ToString()
		{
			return "(" + this.components[0] + ", " + this.components[1] + ", " + this.components[2] + ")";
		}
	}
}
