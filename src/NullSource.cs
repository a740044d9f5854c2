namespace BrivaTia
{
	/// <summary>
	/// The "no model" directivity (analysis code 0): it adds nothing, so Compose returns null.
	/// Its record holds no data beyond the frame.
	/// </summary>
	public class NullSource : ISampleProcessor, ISampleWriter, IEditable, IBoxed, IComposite
	{
		public NullSource()
		{
		}

		public Waveform Compose(double phi, double theta, Spectrum spectrum)
		{
			return null;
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
			return new NullSource();
		}
	}
}
