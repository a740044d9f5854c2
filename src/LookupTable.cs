/*
 * Holds a SplayAngleList table with an identifier, a category and a description, and serializes
 * them as a versioned binary record. Process accepts only version 1 and always ends by seeking to
 * the end of the record. Write emits the same fields in the same order inside a ByteWriterScope.
 * FindClosestIndex searches the table by Angle.
 */
using System;
using S3.GLI;
namespace BrivaTia
{
	public class LookupTable : ISampleProcessor, ISampleWriter, IBoxed, IEditable
	{
		private string identifier = "";

		private string category = "";

		private string description = "";

		private SplayAngleList table = new SplayAngleList();

		public LookupTable()
		{
		}

		public LookupTable(string code, string familyCode_, string description_)
		{
			this.identifier = code;
			this.category = familyCode_;
			this.description = description_;
		}

		public LookupTable Clone()
		{
			LookupTable copy = new LookupTable();
			copy.Identifier = this.identifier;
			copy.Category = this.category;
			copy.Description = this.description;
			copy.Table = this.table.Clone();
			return copy;
		}

		public string Identifier
		{
			get
			{
				return this.identifier;
			}
			set
			{
				this.identifier = value;
			}
		}

		public string Category
		{
			get
			{
				return this.category;
			}
			set
			{
				this.category = value;
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		public SplayAngleList Table
		{
			get
			{
				return this.table;
			}
			set
			{
				this.table = value;
			}
		}

		/// <summary>
		/// Scans the table linearly for the entry whose Angle is nearest to value and returns 0 for
		/// an empty table. On a tie it keeps the earliest index, because only a strictly smaller
		/// difference replaces the best one. Example: angles 0, 10, 20 and value 15 give
		/// differences 15, 5, 5, so the result is 1.
		/// </summary>
		public int FindClosestIndex(double value)
		{
			int num = 0;
			double num2 = 0.0;
			for (int i = 0; i < this.Table.Count; i++)
			{
				double num3 = Math.Abs(value - this.Table[i].Angle);
				if (i == 0)
				{
					num = i;
					num2 = num3;
				}
				else if (num3 < num2)
				{
					num2 = num3;
					num = i;
				}
			}
			return num;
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
				// Only version 1 is accepted; any other version seeks past the record and returns
				// -1.
				if (num < 1 || num > 1)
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
						this.identifier = reader.ReadString();
						this.category = reader.ReadString();
						this.description = reader.ReadString();
						if (this.table.Process(reader) != 0)
						{
							reader.SeekInt64(position + length);
							result = -1;
							return result;
						}
					}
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
			short version = 1;
			writer.WriteInt16(version);
			writer.WriteInt16(0);
			writer.WriteString(this.identifier);
			writer.WriteString(this.category);
			writer.WriteString(this.description);
			this.table.Write(writer);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
