using System;

namespace BrivaTia
{
    /// <summary>
    /// Input voltage ratings of a source in volts: a the continuous, MaxVoltage the maximum (the one the
    /// maximum level is computed from, so it must be positive) and c the peak voltage. All three
    /// default to 2.828427 V (1 W into 8 ohm), the reference of the sensitivity.
    /// </summary>
    public class VoltageRating : ISampleProcessor, ISampleWriter
    {
        public const double DefaultVoltage = 2.828427;

        public double a;
        public double MaxVoltage;
        public double c;

        public VoltageRating()
        {
            this.a = DefaultVoltage;
            this.MaxVoltage = DefaultVoltage;
            this.c = DefaultVoltage;
        }

        public VoltageRating Clone()
        {
            VoltageRating copy = new VoltageRating();
            copy.a = this.a;
            copy.MaxVoltage = this.MaxVoltage;
            copy.c = this.c;
            return copy;
        }

        /// <summary>
        /// Block layout: version 0 and revision 0 as Int16, then a, MaxVoltage and c as Doubles.
        /// </summary>
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            writer.WriteInt16((short)0);
            writer.WriteInt16((short)0);
            writer.WriteDouble(this.a);
            writer.WriteDouble(this.MaxVoltage);
            writer.WriteDouble(this.c);
            scope.End();
        }

        public int Process(IIntegerReader reader)
        {
            long start = reader.ReadInt64();
            int length = reader.ReadInt32();
            if (length <= 0)
            {
                return -1;
            }
            short version = reader.ReadInt16();
            if (version != 0)
            {
                reader.SeekInt64(start + length);
                return -1;
            }
            short revision = reader.ReadInt16();
            if (revision >= 0)
            {
                this.a = reader.ReadDouble();
                this.MaxVoltage = reader.ReadDouble();
                this.c = reader.ReadDouble();
            }
            reader.SeekInt64(start + length);
            return 0;
        }
    }
}
