namespace BrivaTia
{
	/// <summary>
	/// A source definition of the library: its name, the path of its ".gss" file ("&lt;SPHERE&gt;"
	/// needs none) and the loaded source data (Balloon). Sections link to it by name.
	/// </summary>
	public class SourceDefinition : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable
	{
		private string name = "";

		public string FilePath = "";

		private ArrayFile2 balloon;

		public SourceDefinition()
		{
		}

		/// <summary>
		/// The source data is shared with the copy, not duplicated.
		/// </summary>
		public SourceDefinition Clone()
		{
			SourceDefinition copy = new SourceDefinition();
			copy.name = this.name;
			copy.FilePath = this.FilePath;
			copy.balloon = this.balloon;
			return copy;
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

		public ArrayFile2 Balloon
		{
			get
			{
				return this.balloon;
			}
			set
			{
				this.balloon = value;
			}
		}

		/// <summary>
		/// The source curve for a direction given by its two angles, from the source data.
		/// </summary>
		public void ResolveCurve(double firstAngle, double secondAngle, Spectrum conditions, Channel.ChannelKind kind, Stage target, out Stage curve)
		{
			if (this.balloon == null)
			{
				throw new System.InvalidOperationException("Source Definition " + this.name + " holds no source data.");
			}
			this.balloon.ResolveCurve(firstAngle, secondAngle, conditions, kind, target, out curve);
		}

		/// <summary>
		/// Record: length frame, marker 0, version 0, name, path, Int32 flag (1 = source data
		/// follows), then the source data record.
		/// </summary>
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
				this.name = reader.ReadString();
				this.FilePath = reader.ReadString();
				this.balloon = null;
				if (reader.ReadInt32() != 0)
				{
					ArrayFile2 data = new ArrayFile2();
					if (data.Process(reader) != 0)
					{
						reader.SeekInt64(start + length);
						return -1;
					}
					this.balloon = data;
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
			writer.WriteInt32(this.balloon != null ? 1 : 0);
			if (this.balloon != null)
			{
				this.balloon.Write(writer);
			}
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}
	}
}
