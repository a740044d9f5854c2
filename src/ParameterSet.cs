using System;

namespace BrivaTia
{
	/// <summary>
	/// The filter data of one section: a gain in dB, a delay in seconds, a polarity, and a table
	/// of band levels in dB over frequency (Hz, ascending). CreateWaveform turns it into a
	/// response on any band layout: level = gain + table level interpolated over log frequency
	/// (held flat beyond the ends), phase = delay rotation, plus pi when inverted.
	/// </summary>
	public class ParameterSet : ISampleProcessor, ISampleWriter, IBoxed
	{
		public class Band
		{
			public double Frequency;

			public double Level;

			public Band(double frequency, double level)
			{
				this.Frequency = frequency;
				this.Level = level;
			}
		}

		private double gain;

		private double delay;

		private bool inverted;

		private Band[] bands = new Band[0];

		public ParameterSet()
		{
		}

		public double Gain
		{
			get
			{
				return this.gain;
			}
			set
			{
				this.gain = value;
			}
		}

		public Band[] Bands
		{
			get
			{
				return this.bands;
			}
			set
			{
				this.bands = value ?? new Band[0];
			}
		}

		/// <summary>
		/// Back to a neutral filter: no gain, no delay, normal polarity, no bands.
		/// </summary>
		public void Reset()
		{
			this.gain = 0.0;
			this.delay = 0.0;
			this.inverted = false;
			this.bands = new Band[0];
		}

		public ParameterSet Clone()
		{
			ParameterSet copy = new ParameterSet();
			copy.gain = this.gain;
			copy.delay = this.delay;
			copy.inverted = this.inverted;
			copy.bands = new Band[this.bands.Length];
			for (int i = 0; i < this.bands.Length; i++)
			{
				copy.bands[i] = new Band(this.bands[i].Frequency, this.bands[i].Level);
			}
			return copy;
		}

		/// <summary>
		/// Level in dB at a frequency in Hz, without the gain.
		/// </summary>
		public double LevelAt(double frequency)
		{
			if (this.bands.Length == 0)
			{
				return 0.0;
			}
			if (frequency <= this.bands[0].Frequency)
			{
				return this.bands[0].Level;
			}
			int last = this.bands.Length - 1;
			if (frequency >= this.bands[last].Frequency)
			{
				return this.bands[last].Level;
			}
			int i = 1;
			while (this.bands[i].Frequency < frequency)
			{
				i++;
			}
			Band low = this.bands[i - 1];
			Band high = this.bands[i];
			if (high.Frequency <= low.Frequency || low.Frequency <= 0.0)
			{
				return high.Level;
			}
			double t = Math.Log(frequency / low.Frequency) / Math.Log(high.Frequency / low.Frequency);
			return low.Level + t * (high.Level - low.Level);
		}

		public Waveform CreateWaveform(Spectrum spectrum)
		{
			double[] frequencies = spectrum.GetFrequencies();
			double[] levels = new double[frequencies.Length];
			double[] phases = new double[frequencies.Length];
			for (int i = 0; i < frequencies.Length; i++)
			{
				levels[i] = this.gain + this.LevelAt(frequencies[i]);
				double phase = -2.0 * Math.PI * frequencies[i] * this.delay;
				if (this.inverted)
				{
					phase += Math.PI;
				}
				phase = Math.IEEERemainder(phase, 2.0 * Math.PI);
				phases[i] = phase;
			}
			Waveform waveform = new Waveform(spectrum);
			waveform.Store(spectrum, levels, phases, 0.0);
			return waveform;
		}

		public int Process(IIntegerReader reader)
		{
			long start = reader.ReadInt64();
			int length = reader.ReadInt32();
			if (length <= 0)
			{
				return -1;
			}
			short marker = reader.ReadInt16();
			if (marker != 0)
			{
				reader.SeekInt64(start + length);
				return -1;
			}
			short version = reader.ReadInt16();
			if (version >= 0)
			{
				this.gain = reader.ReadDouble();
				this.delay = reader.ReadDouble();
				this.inverted = reader.ReadInt32() != 0;
				int count = reader.ReadInt32();
				if (count < 0 || (long)count * 16L > (long)length)
				{
					reader.SeekInt64(start + length);
					return -1;
				}
				this.bands = new Band[count];
				for (int i = 0; i < count; i++)
				{
					double frequency = reader.ReadDouble();
					this.bands[i] = new Band(frequency, reader.ReadDouble());
				}
			}
			reader.SeekInt64(start + length);
			return 0;
		}

		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			writer.WriteInt16(0);
			writer.WriteDouble(this.gain);
			writer.WriteDouble(this.delay);
			writer.WriteInt32(this.inverted ? 1 : 0);
			writer.WriteInt32(this.bands.Length);
			for (int i = 0; i < this.bands.Length; i++)
			{
				writer.WriteDouble(this.bands[i].Frequency);
				writer.WriteDouble(this.bands[i].Level);
			}
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
