using System;

namespace BrivaTia
{
	/// <summary>
	/// A mutable position (x, y, z) in metres. Components() hands out the backing array itself, so
	/// a rotation applied to it moves this vector.
	/// </summary>
	public class PositionVector : ISampleProcessor, ISampleWriter
	{
		private readonly double[] components = new double[3];

		public PositionVector()
		{
		}

		public PositionVector(double x, double y, double z)
		{
			this.Set(x, y, z);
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

		public double Length
		{
			get
			{
				return Math.Sqrt(this.components[0] * this.components[0] + this.components[1] * this.components[1] + this.components[2] * this.components[2]);
			}
		}

		public PositionVector Clone()
		{
			return new PositionVector(this.components[0], this.components[1], this.components[2]);
		}

		public void Set(double x, double y, double z)
		{
			this.components[0] = x;
			this.components[1] = y;
			this.components[2] = z;
		}

		public double[] Components()
		{
			return this.components;
		}

		/// <summary>
		/// Record: Int32 length, Int16 marker 0, Int16 version, then x, y, z as doubles. A negative
		/// version keeps the current values; another marker skips the record and fails.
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

		public static PositionVector operator +(PositionVector a, PositionVector b)
		{
			return new PositionVector(a[0] + b[0], a[1] + b[1], a[2] + b[2]);
		}

		public static PositionVector operator -(PositionVector a, PositionVector b)
		{
			return new PositionVector(a[0] - b[0], a[1] - b[1], a[2] - b[2]);
		}

		public static PositionVector operator -(PositionVector a)
		{
			return new PositionVector(-a[0], -a[1], -a[2]);
		}

		public static PositionVector operator *(PositionVector a, double factor)
		{
			return new PositionVector(a[0] * factor, a[1] * factor, a[2] * factor);
		}

		public static PositionVector operator *(double factor, PositionVector a)
		{
			return new PositionVector(a[0] * factor, a[1] * factor, a[2] * factor);
		}

		public override string ToString()
		{
			return "(" + this.components[0] + ", " + this.components[1] + ", " + this.components[2] + ")";
		}
	}
}
