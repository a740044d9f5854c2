namespace BrivaTia
{
	/// <summary>
	/// The presets of the library: each a name, the path of its ".xglc" file (FilePath) and the array
	/// configuration read from it, which is stored with the library.
	/// </summary>
	public class AdditionalDataFileList : CopyableList<AdditionalDataFileList.Preset>
	{
		/// <summary>
		/// Process and Write keep the same field order: marker, version, name, path, a 0/1 flag
		/// and, when it is 1, the configuration.
		/// </summary>
		public class Preset : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable
		{
			private string name = "";

			private TrackSequence configuration;

			public string FilePath = "";

			public Preset()
			{
			}

			public Preset(string name, string path)
			{
				this.name = name ?? "";
				this.FilePath = path ?? "";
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

			/// <summary>
			/// Null until the preset file has been read.
			/// </summary>
			public TrackSequence Configuration
			{
				get
				{
					return this.configuration;
				}
				set
				{
					this.configuration = value;
				}
			}

			/// <summary>
			/// The configuration is copied into a new sequence, so edits on the clone do not reach
			/// this preset.
			/// </summary>
			public Preset Clone()
			{
				Preset copy = new Preset(this.name, this.FilePath);
				if (this.configuration != null)
				{
					copy.configuration = new TrackSequence();
					this.configuration.CopyTo(copy.configuration);
				}
				return copy;
			}

			public int Process(IIntegerReader reader)
			{
				// start and length frame the record. Every exit after a positive length seeks to
				// start + length, so a partial read or unknown trailing fields still leave the
				// reader on the next record.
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
				// A negative version skips the fields and keeps the current values, yet still
				// counts as read.
				if (version >= 0)
				{
					this.name = reader.ReadString();
					this.FilePath = reader.ReadString();
					// Cleared first, so a record without a configuration drops an older one, and a
					// failed sequence leaves it null.
					this.configuration = null;
					if (reader.ReadInt32() != 0)
					{
						TrackSequence sequence = new TrackSequence();
						if (sequence.Process(reader) != 0)
						{
							reader.SeekInt64(start + length);
							return -1;
						}
						this.configuration = sequence;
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
				writer.WriteString(this.name);
				writer.WriteString(this.FilePath);
				writer.WriteInt32(this.configuration != null ? 1 : 0);
				if (this.configuration != null)
				{
					this.configuration.Write(writer);
				}
				scope.End();
			}

			object IBoxed.GetValue()
			{
				return this.Clone();
			}
		}

		public AdditionalDataFileList Clone()
		{
			AdditionalDataFileList copy = new AdditionalDataFileList();
			this.CopyTo(copy);
			return copy;
		}
	}
}
