/*
 * Parses one fixed-layout record into the public Header struct. The layout is fixed-length text
 * fields, integers and three-element float vectors, then 21 channel records that each include a 72
 * by 3 table of shorts. Nothing is validated and Process returns 0 whenever it completes, so a
 * short or mismatched stream shows up only as a reader error or as wrong values.
 */
namespace BrivaTia
{
	public class SpeakerFileReader : ISampleProcessor
	{
		/// <summary>
		/// Header is a field, not a property, so Process can assign its members in place; a
		/// property returning the struct would not allow that.
		/// </summary>
		public SpeakerFileReader.FileHeader Header;

		public int Process(IIntegerReader reader)
		{
			Header.Code = reader.ReadStringLength(16);
			Header.Description = reader.ReadStringLength(20);
			Header.Revision = reader.ReadInt32();
			Header.Format = reader.ReadInt16();
			Header.Axis = new float[3];
			for (int i = 0; i < 3; i++)
			{
				Header.Axis[i] = reader.ReadSingle();
			}
			Header.Direction = new float[3];
			for (int i = 0; i < 3; i++)
			{
				Header.Direction[i] = reader.ReadSingle();
			}
			Header.Spacing = new float[3];
			for (int i = 0; i < 3; i++)
			{
				Header.Spacing[i] = reader.ReadSingle();
			}
			Header.Count = reader.ReadInt32();
			Header.Mode = reader.ReadInt16();
			Header.Level = reader.ReadInt16();
			Header.Rotation = new float[3];
			for (int i = 0; i < 3; i++)
			{
				Header.Rotation[i] = reader.ReadSingle();
			}
			Header.Signature = reader.ReadStringLength(12);
			Header.Remark = reader.ReadStringLength(40);
			Header.Version = reader.ReadInt32();
			Header.Reserved = reader.ReadInt32();
			// The channel count is fixed at 21 rather than taken from the Count value read above.
			Header.Channels = new SpeakerFileReader.ChannelData[21];
			for (int num = 0; num < 21; num++)
			{
				Header.Channels[num].Frequency = reader.ReadSingle();
				Header.Channels[num].Magnitude = reader.ReadSingle();
				Header.Channels[num].Offset = reader.ReadSingle();
				Header.Channels[num].Sensitivity = reader.ReadSingle();
				Header.Channels[num].Delay = reader.ReadSingle();
				Header.Channels[num].Weight = reader.ReadSingle();
				Header.Channels[num].Position = new float[3];
				for (int j = 0; j < 3; j++)
				{
					Header.Channels[num].Position[j] = reader.ReadSingle();
				}
				Header.Channels[num].Label = reader.ReadStringLength(16);
				Header.Channels[num].Response = new short[72, 3];
				// The table is read column by column, so all 72 values for k = 0 arrive first and
				// stream value n lands at Response[n % 72, n / 72]. Swapping the two loops would
				// scramble the table.
				for (int k = 0; k < 3; k++)
				{
					for (int j = 0; j < 72; j++)
					{
						Header.Channels[num].Response[j, k] = reader.ReadInt16();
					}
				}
				Header.Channels[num].Flags = reader.ReadInt32();
				Header.Channels[num].Group = reader.ReadInt32();
			}
			return 0;
		}

		public struct ChannelData
		{
			public float Frequency;

			public float Magnitude;

			public float Offset;

			public float Sensitivity;

			public float Delay;

			public float Weight;

			public float[] Position;

			public string Label;

			public short[,] Response;

			public int Flags;

			public int Group;
		}

		public struct FileHeader
		{
			public string Code;

			public string Description;

			public int Revision;

			public short Format;

			public float[] Axis;

			public float[] Direction;

			public float[] Spacing;

			public int Count;

			public short Mode;

			public short Level;

			public float[] Rotation;

			public string Signature;

			public string Remark;

			public int Version;

			public int Reserved;

			public SpeakerFileReader.ChannelData[] Channels;
		}
	}
}
