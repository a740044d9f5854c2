/*
 * Stores a labelled 3D point with an integer order and serializes it as a version 0 binary record.
 * Process reads the order, the coordinates and the label in the same order that Write emits them.
 */
using S3.GLI;
namespace BrivaTia
{
	public class Point : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		private int order = 0;

		private PositionVector coordinates = new PositionVector();

		private string label;

		public Point()
		{
		}

		public Point(string label, double x, double y, double z)
		{
			this.coordinates = new PositionVector();
			this.label = label;
			this.coordinates.Set(x, y, z);
		}

		public Point Clone()
		{
			Point copy = new Point();
			copy.Coordinates = this.coordinates.Clone();
			copy.Order = this.order;
			copy.Label = this.label;
			return copy;
		}

		/// <summary>
		/// Indexes straight into the coordinate vector, so the valid iCoord values are whatever
		/// PositionVector accepts.
		/// </summary>
		public double this[int iCoord]
		{
			get
			{
				return this.coordinates[iCoord];
			}
			set
			{
				this.coordinates[iCoord] = value;
			}
		}

		public PositionVector Coordinates
		{
			get
			{
				return this.coordinates;
			}
			set
			{
				this.coordinates = value;
			}
		}

		public int Order
		{
			get
			{
				return this.order;
			}
			set
			{
				this.order = value;
			}
		}

		public string Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;
			}
		}

		public int Process(IIntegerReader reader)
		{
			long position = reader.ReadInt64();
			int length = reader.ReadInt32();
			int result;
			if (length <= 0)
			{
				result = -1;
			}
			else
			{
				short num = reader.ReadInt16();
				// Only version 0 is accepted; any other version seeks past the record and returns
				// -1.
				if (num < 0 || num > 0)
				{
					reader.SeekInt64(position + length);
					result = -1;
				}
				else
				{
					short num2 = reader.ReadInt16();
					// A negative value skips all the fields but still returns 0 after seeking past
					// the record.
					if (num2 >= 0)
					{
						this.order = reader.ReadInt32();
						// If the coordinates fail to parse, order has already been overwritten but
						// label has not.
						if (this.coordinates.Process(reader) != 0)
						{
							reader.SeekInt64(position + length);
							result = -1;
							return result;
						}
						this.label = reader.ReadString();
					}
					// Seeking to the stored position plus the stored length leaves the reader
					// after this record, even if the record holds fields this version does not
					// read.
					reader.SeekInt64(position + length);
					result = 0;
				}
			}
			return result;
		}

		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			short version = 0;
			writer.WriteInt16(version);
			writer.WriteInt16(0);
			writer.WriteInt32(this.order);
			this.coordinates.Write(writer);
			writer.WriteString(this.label);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
