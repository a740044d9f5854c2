/*
 * Holds one equalizer record and moves it to and from a binary stream. Process fills the nested
 * EqualizerData struct field by field from a reader, and Write emits the same fields in the same
 * order, so the two must be changed together. The gain and phase getters and setters convert
 * between stored fixed-point shorts and doubles, using slots 1 to 21 of each 22-element array. The
 * flag properties each test one bit of Flags.
 */
namespace BrivaTia
{
	public class EqualizerSettings : ISampleProcessor, ISampleWriter
	{
		/// <summary>
		/// Array sizes here match the ones Process allocates: 22 for each int or short array and 21
		/// for Ratios. This way Write emits the same number of array elements for a default object
		/// as for a loaded one.
		/// </summary>
		public EqualizerSettings()
		{
			this.data.Title = "";
			this.data.Description = "";
			this.data.Flags = 0;
			this.data.Order = 0;
			this.data.Sampling = 0;
			this.data.Bands = 0;
			this.data.Stages = 0;
			this.data.Indices = new int[22];
			this.data.Gains = new short[22];
			this.data.Phases = new short[22];
			this.data.Reserved1 = 0;
			this.data.Reserved2 = 0;
			this.data.Ratios = new float[21];
			this.data.Lows = new short[22];
			this.data.Mids = new short[22];
			this.data.Highs = new short[22];
			this.data.Fines = new short[22];
			this.data.Coarses = new short[22];
			this.data.Mode2 = 0;
			this.data.Scale = 0f;
			this.data.Offset = 0f;
			this.data.Note = new string(' ', 242);
		}

		public bool HasGainCurve
		{
			get
			{
				// Bit values are 2 for gain, 4 for phase and 8 for delay, so Flags 6 reports gain
				// and phase curves but no delay curve.
				return (this.data.Flags & 2) > 0;
			}
		}

		public bool HasPhaseCurve
		{
			get
			{
				return (this.data.Flags & 4) > 0;
			}
		}

		public bool HasDelayCurve
		{
			get
			{
				return (this.data.Flags & 8) > 0;
			}
		}

		public string Title
		{
			get
			{
				return this.data.Title;
			}
			set
			{
				this.data.Title = value;
			}
		}

		public string Description
		{
			get
			{
				return this.data.Description;
			}
			set
			{
				this.data.Description = value;
			}
		}

		/// <summary>
		/// Because EqualizerData is a struct, the getter hands out a copy of its scalar fields, but
		/// the arrays inside are the same objects. Writing an element through the copy therefore
		/// changes this instance, while assigning a scalar does not.
		/// </summary>
		internal EqualizerSettings.EqualizerData Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}

		private EqualizerSettings.EqualizerData data;

		/// <summary>
		/// Slot 0 of Gains is skipped, and output i comes from Gains[i + 1] as 1 - g / 10000. A
		/// stored 2500 reads as 0.75 and a stored 0 reads as 1.0.
		/// </summary>
		public double[] GetGains()
		{
			double[] array;
			array = new double[21];
			for (int i = 0; i < 21; i++)
			{
				array[i] = 1.0 - 0.0001 * (double)this.data.Gains[i + 1];
			}
			return array;
		}

		/// <summary>
		/// Inverse of GetGains: 0.75 becomes Round(10000 * 0.25) = 2500 in Gains[i + 1], and slot 0
		/// is left untouched. The input needs at least 21 elements, and only gains whose result
		/// fits a short (1 - gain between about -3.28 and 3.28) round-trip.
		/// </summary>
		public void SetGains(double[] gains)
		{
			for (int i = 0; i < 21; i++)
			{
				this.data.Gains[i + 1] = (short)System.Math.Round(10000.0 * (1.0 - gains[i]));
			}
		}

		/// <summary>
		/// Phases are plain fixed point with four decimals, so a stored 1500 reads as 0.15; slot 0
		/// is skipped as for gains.
		/// </summary>
		public double[] GetPhases()
		{
			double[] array;
			array = new double[21];
			for (int i = 0; i < 21; i++)
			{
				array[i] = 0.0001 * (double)this.data.Phases[i + 1];
			}
			return array;
		}

		/// <summary>
		/// Scales by 10000 and rounds, so 0.15 stores 1500; the same 21-element and short-range
		/// limits as SetGains apply.
		/// </summary>
		public void SetPhases(double[] phases)
		{
			for (int i = 0; i < 21; i++)
			{
				this.data.Phases[i + 1] = (short)System.Math.Round(10000.0 * phases[i]);
			}
		}

		/// <summary>
		/// Each array is reallocated at its fixed size before being filled, so whatever the struct
		/// held before is discarded. The read order is the binary layout and must stay in step with
		/// Write. It returns 0 on every path that completes.
		/// </summary>
		public int Process(IIntegerReader reader)
		{
			this.data.Title = reader.ReadString();
			this.data.Description = reader.ReadString();
			this.data.Flags = reader.ReadInt32();
			this.data.Order = reader.ReadInt16();
			this.data.Sampling = reader.ReadInt32();
			this.data.Bands = reader.ReadInt32();
			this.data.Stages = reader.ReadInt32();
			this.data.Indices = new int[22];
			int j;
			for (j = 0; j < this.data.Indices.Length; j++)
			{
				this.data.Indices[j] = reader.ReadInt32();
			}
			this.data.Gains = new short[22];
			for (j = 0; j < this.data.Gains.Length; j++)
			{
				this.data.Gains[j] = reader.ReadInt16();
			}
			this.data.Phases = new short[22];
			for (j = 0; j < this.data.Phases.Length; j++)
			{
				this.data.Phases[j] = reader.ReadInt16();
			}
			this.data.Reserved1 = reader.ReadInt32();
			this.data.Reserved2 = reader.ReadInt32();
			this.data.Ratios = new float[21];
			for (j = 0; j < this.data.Ratios.Length; j++)
			{
				this.data.Ratios[j] = reader.ReadSingle();
			}
			this.data.Lows = new short[22];
			for (j = 0; j < this.data.Lows.Length; j++)
			{
				this.data.Lows[j] = reader.ReadInt16();
			}
			this.data.Mids = new short[22];
			for (j = 0; j < this.data.Mids.Length; j++)
			{
				this.data.Mids[j] = reader.ReadInt16();
			}
			this.data.Highs = new short[22];
			for (j = 0; j < this.data.Highs.Length; j++)
			{
				this.data.Highs[j] = reader.ReadInt16();
			}
			this.data.Fines = new short[22];
			for (j = 0; j < this.data.Fines.Length; j++)
			{
				this.data.Fines[j] = reader.ReadInt16();
			}
			this.data.Coarses = new short[22];
			for (j = 0; j < this.data.Coarses.Length; j++)
			{
				this.data.Coarses[j] = reader.ReadInt16();
			}
			this.data.Mode2 = reader.ReadInt32();
			this.data.Scale = reader.ReadSingle();
			this.data.Offset = reader.ReadSingle();
			this.data.Note = reader.ReadStringLength(248);
			return 0;
		}

		/// <summary>
		/// Loops over each array's current length rather than a fixed count. Arrays assigned
		/// through Data must therefore keep the sizes Process uses, or the output no longer matches
		/// what Process reads.
		/// </summary>
		public void Write(IIntegerWriter writer)
		{
			writer.WriteString(this.data.Title);
			writer.WriteString(this.data.Description);
			writer.WriteInt32(this.data.Flags);
			writer.WriteInt16(this.data.Order);
			writer.WriteInt32(this.data.Sampling);
			writer.WriteInt32(this.data.Bands);
			writer.WriteInt32(this.data.Stages);
			for (int i = 0; i < this.data.Indices.Length; i++)
			{
				writer.WriteInt32(this.data.Indices[i]);
			}
			for (int j = 0; j < this.data.Gains.Length; j++)
			{
				writer.WriteInt16(this.data.Gains[j]);
			}
			for (int k = 0; k < this.data.Phases.Length; k++)
			{
				writer.WriteInt16(this.data.Phases[k]);
			}
			writer.WriteInt32(this.data.Reserved1);
			writer.WriteInt32(this.data.Reserved2);
			for (int l = 0; l < this.data.Ratios.Length; l++)
			{
				writer.WriteSingle(this.data.Ratios[l]);
			}
			for (int m = 0; m < this.data.Lows.Length; m++)
			{
				writer.WriteInt16(this.data.Lows[m]);
			}
			for (int n = 0; n < this.data.Mids.Length; n++)
			{
				writer.WriteInt16(this.data.Mids[n]);
			}
			for (int num = 0; num < this.data.Highs.Length; num++)
			{
				writer.WriteInt16(this.data.Highs[num]);
			}
			for (int num2 = 0; num2 < this.data.Fines.Length; num2++)
			{
				writer.WriteInt16(this.data.Fines[num2]);
			}
			for (int num3 = 0; num3 < this.data.Coarses.Length; num3++)
			{
				writer.WriteInt16(this.data.Coarses[num3]);
			}
			writer.WriteInt32(this.data.Mode2);
			writer.WriteSingle(this.data.Scale);
			writer.WriteSingle(this.data.Offset);
			writer.WriteTextCount(this.data.Note, 248);
		}

		public struct EqualizerData
		{
			public string Title;

			public string Description;

			public int Flags;

			public short Order;

			public int Sampling;

			public int Bands;

			public int Stages;

			public int[] Indices;

			public short[] Gains;

			public short[] Phases;

			public int Reserved1;

			public int Reserved2;

			public float[] Ratios;

			public short[] Lows;

			public short[] Mids;

			public short[] Highs;

			public short[] Fines;

			public short[] Coarses;

			public int Mode2;

			public float Scale;

			public float Offset;

			public string Note;
		}
	}
}
