namespace BrivaTia
{
	/// <summary>
	/// The omnidirectional model (analysis code 1): the same level and phase in every direction,
	/// so Compose gives 0 dB and zero phase in every band. Its record holds no data beyond the
	/// frame.
	/// </summary>
	public class OmnidirectionalSource : ISampleProcessor, ISampleWriter, IEditable, IBoxed, IComposite
	{
		public OmnidirectionalSource()
		{
		}

		public Waveform Compose(double phi, double theta, Spectrum spectrum)
		{
			Waveform result = new Waveform(spectrum);
			double[] levels = new double[spectrum.Count];
			double[] phases = new double[spectrum.Count];
			result.Store(spectrum.Clone(), levels, phases, 0);
			return result;
		}

		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			scope.Begin();
			writer.WriteInt16(0);
			writer.WriteInt16(0);
			scope.End();
		}

		public int Process(IIntegerReader reader)
		{
			long start = reader.ReadInt64();
			int size = reader.ReadInt32();
			if (size <= 0)
			{
				return -1;
			}
			short version = reader.ReadInt16();
			reader.SeekInt64(start + size);
			return version == 0 ? 0 : -1;
		}

		object IBoxed.GetValue()
		{
			return new OmnidirectionalSource();
		}
	}
}
