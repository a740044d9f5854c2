/*
 * Reads one fixed-layout record into ArrayData: a 16-character title, an int revision, two floats,
 * two shorts, an int count and a 37 by 72 grid of shorts.
 */
namespace BrivaTia
{
	public class ArrayReader : ISampleProcessor
	{
		public struct ArrayData
		{
			public string title;
			public int revision;
			public float scale;
			public float offset;
			public short width;
			public short height;
			public int count;
			public short[,] grid;
		}

		public ArrayReader.ArrayData data;

		public ArrayReader()
		{
			this.data.grid = new short[37, 72];
		}

		public int Process(IIntegerReader reader)
		{
			string text = reader.ReadStringLength(16);
			int num = reader.ReadInt32();
			float num2 = reader.ReadSingle();
			this.data.offset = reader.ReadSingle();
			this.data.width = reader.ReadInt16();
			this.data.height = reader.ReadInt16();
			this.data.count = reader.ReadInt32();
			this.data.grid = new short[37, 72];
			// Values arrive in runs of 37 per outer index, so grid[j, i] fills column by column,
			// 2664 shorts in all; Process always returns 0.
			for (int i = 0; i < 72; i++)
			{
				for (int j = 0; j < 37; j++)
				{
					this.data.grid[j, i] = reader.ReadInt16();
				}
			}
			this.data.title = text;
			this.data.revision = num;
			this.data.scale = num2;
			return 0;
		}
	}
}
