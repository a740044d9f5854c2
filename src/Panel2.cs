/*
 * Holds the placement of a source (a Payload with Position and Direction) with a label, a name and
 * a comment, plus a SourceDefinition. It serializes everything except the SourceDefinition as a
 * version 0 binary record. Evaluate uses the placement to get the offset and the distance from the
 * source to a point. It asks the SourceDefinition for the matching curve and returns a 1/distance
 * attenuation.
 */
using S3.GLI;
using S3.Acoustic.LoudspeakerBalloon;
namespace BrivaTia
{
	public class Panel2 : ISampleProcessor, ISampleWriter, IBoxed, IEditable, INamedValue, IDisplayable
	{
		private SourceDefinition auxiliary;

		private Payload placement = new Payload();

		private string label = "";

		private string name = "";

		private string comment = "";

		public Panel2()
		{
		}

		/// <summary>
		/// Sets only the position; Direction keeps whatever a new Payload holds, and Auxiliary
		/// stays unset.
		/// </summary>
		public Panel2(string label, string name, double x, double y, double z, string comment)
		{
			this.placement = new Payload();
			this.label = "";
			this.name = "";
			this.comment = "";
			this.label = label;
			this.name = name;
			this.placement.Position.Set(x, y, z);
			this.comment = comment;
		}

		public Panel2 Clone()
		{
			Panel2 copy = new Panel2();
			copy.Placement = this.placement.Clone();
			copy.Label = this.label;
			copy.Name = this.name;
			copy.comment = this.comment;
			// Auxiliary is neither written by Write nor read by Process, so it is carried over by
			// Clone but lost in a save and load.
			copy.Auxiliary = this.auxiliary;
			return copy;
		}

		public Payload Placement
		{
			get
			{
				return this.placement;
			}
			set
			{
				this.placement = value;
			}
		}

		public string Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;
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

		public string Comment
		{
			get
			{
				return this.comment;
			}
			set
			{
				this.comment = value;
			}
		}

		public SourceDefinition Auxiliary
		{
			get
			{
				return this.auxiliary;
			}
			set
			{
				this.auxiliary = value;
			}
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
					if (num2 >= 0)
					{
						this.comment = reader.ReadString();
						// Position and then Direction are read; if either fails, the method seeks
						// past the record and returns -1, leaving label and name unchanged.
						if (this.placement.Position.Process(reader) != 0)
						{
							reader.SeekInt64(position + length);
							result = -1;
							return result;
						}
						if (this.placement.Direction.Process(reader) != 0)
						{
							reader.SeekInt64(position + length);
							result = -1;
							return result;
						}
						this.label = reader.ReadString();
						this.name = reader.ReadString();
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
			short version = 0;
			writer.WriteInt16(version);
			writer.WriteInt16(0);
			writer.WriteString(this.comment);
			this.placement.Write(writer);
			writer.WriteString(this.label);
			writer.WriteString(this.name);
			scope.End();
		}

		object IBoxed.GetValue()
		{
			return this.Clone();
		}

		public void Evaluate(PositionVector posi, IExtendedGainControls gainControls, Spectrum targi, Channel.ChannelKind attenFactor, Stage raySegment, out Stage raySeg2, out double attenVal)
		{
			PositionVector diffPos = posi - this.placement.Position;
			AngleVector imagKug = this.placement.Direction.Clone();
			double[] srcVec = diffPos.Components();
			double[] reflVec = imagKug.Components();
			// The offset and the direction vector both go into CartesianToSpherical, which yields
			// the horizontal and vertical angles passed to ResolveCurve.
			SphericalMath.CartesianToSpherical(srcVec, reflVec, out double refl_hori, out double refl_vert);
			this.auxiliary.ResolveCurve(refl_hori, refl_vert, targi, attenFactor, raySegment, out raySeg2);
			double imagDist = diffPos.Length;
			// The distance is clamped to at least 0.01 so that the 1/distance attenuation stays
			// finite: a point 0.004 away gives 100, and one 2 away gives 0.5.
			if (imagDist < 0.01)
			{
				imagDist = 0.01;
			}
			attenVal = 1.0 / imagDist;
			// ResolveCurve has already received raySegment before this distance term is added to
			// it.
			raySegment.Accumulate(imagDist / gainControls.MasterGain);
		}
	}
}
