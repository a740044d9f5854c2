/*
 * Describes a named array by width, length and depth plus an ItemList of TransformerTap elements,
 * and estimates each element's power from those dimensions. FilterByPower and DescribePower both
 * get their numbers from TryComputePower. Everything is serialized as a version 0 binary record.
 * CopyTo copies the element list with Copy and assigns the other fields directly, and Clone is
 * CopyTo into a new instance.
 */
using System;
using S3.GLI;
using S3.Acoustic.LoudspeakerBalloon;
namespace BrivaTia
{
	public class SolarArray : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable
	{
		private string title = "";

		private string name = "";

		private double width = 4.0;

		private double length = 70.7;

		private double depth = 8.0;

		private ItemList elements = new ItemList();

		public SolarArray()
		{
		}

		public SolarArray(string title, string name, double width, double length, double depth)
		{
			this.title = title;
			this.name = name;
			this.width = width;
			this.length = length;
			this.depth = depth;
		}

		public void CopyTo(SolarArray lout)
		{
			lout.Title = this.title;
			lout.Name = this.name;
			lout.Width = this.width;
			lout.Length = this.length;
			lout.Depth = this.depth;
			lout.Elements = this.elements.Copy();
		}

		public SolarArray Clone()
		{
			SolarArray lOut = new SolarArray();
			this.CopyTo(lOut);
			return lOut;
		}

		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public double Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}

		public double Length
		{
			get
			{
				return this.length;
			}
			set
			{
				this.length = value;
			}
		}

		public double Depth
		{
			get
			{
				return this.depth;
			}
			set
			{
				this.depth = value;
			}
		}

		public ItemList Elements
		{
			get
			{
				return this.elements;
			}
			set
			{
				this.elements = value;
			}
		}

		/// <summary>
		/// Computes power = PowerFactor * depth / divisor * (value / length)^2 * width and root =
		/// sqrt(power * divisor). It returns false only when power exceeds limit * width by more
		/// than 0.01. Example with the defaults (width 4, length 70.7, depth 8), PowerFactor 1,
		/// value 70.7 and divisor 8: power = 4 and root = sqrt(32), about 5.66; with limit 1.01,
		/// 4.04 - 4 = 0.04, so the result is true.
		/// </summary>
		public bool TryComputePower(TransformerTap element, double value, double divisor, double limit, out double root, out double power)
		{
			double num = element.PowerFactor * this.depth / divisor * (value * value / (this.length * this.length));
			double num2 = num * this.width;
			power = num2;
			root = Math.Sqrt(power * divisor);
			if (limit * this.width - power < -0.01)
			{
				return false;
			}
			return true;
		}

		public ItemList FilterByPower(double value, double divisor, double limit)
		{
			ItemList list = new ItemList();
			// Keeps, in their original order, the elements whose power passes TryComputePower with
			// the given limit.
			for (int i = 0; i < this.elements.Count; i++)
			{
				if (!this.TryComputePower(this.elements[i], value, divisor, limit, out var _, out var _))
				{
					continue;
				}
				int index = list.Add(this.elements[i]);
			}
			return list;
		}

		public string DescribePower(TransformerTap element, double value, double divisor)
		{
			// The pass or fail result is ignored here and only the power is used, rounded to whole
			// watts, so the example above gives "4 W (at " followed by the element label and ")".
			this.TryComputePower(element, value, divisor, 1.01, out var _, out var power);
			double num = Math.Round(power);
			return num.ToString("0") + " W (at " + element.Label + ")";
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
				if (num < 0 || num > 0)
				{
					reader.SeekInt64(position + length);
					result = -1;
				}
				else
				{
					short num2 = reader.ReadInt16();
					// Unlike the other record readers, a negative value here fails with -1 instead
					// of skipping the fields.
					if (num2 < 0)
					{
						reader.SeekInt64(position + length);
						result = -1;
					}
					else
					{
						this.title = reader.ReadString();
						this.name = reader.ReadString();
						this.width = reader.ReadDouble();
						this.length = reader.ReadDouble();
						this.depth = reader.ReadDouble();
						// When the element list fails, title, name and the dimensions have already
						// been overwritten; the method still seeks past the record before
						// returning -1.
						if (this.elements.Process(reader) != 0)
						{
							reader.SeekInt64(position + length);
							result = -1;
						}
						else
						{
							reader.SeekInt64(position + length);
							result = 0;
						}
					}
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
			writer.WriteString(this.title);
			writer.WriteString(this.name);
			writer.WriteDouble(this.width);
			writer.WriteDouble(this.length);
			writer.WriteDouble(this.depth);
			this.elements.Write(writer);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
