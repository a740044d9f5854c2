using System;

namespace BrivaTia
{
	/// <summary>
	/// The three components PositionVector and AngleVector share, with their binary record.
	/// Components() hands out the backing array itself.
	/// </summary>
	public abstract class VectorRecord : ISampleProcessor, ISampleWriter
	{
		protected readonly double[] components = new double[3];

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

		public void Set(double first, double second, double third)
		{
			this.components[0] = first;
			this.components[1] = second;
			this.components[2] = third;
		}

		public double[] Components()
		{
			return this.components;
		}

		/// <summary>
		/// Record: Int32 length, Int16 marker 0, Int16 version, then the three components as
		/// doubles. A negative version keeps the current values; another marker skips the record
		/// and fails.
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
