/*
 * Two piston sources turn a direction into a directivity factor for each frequency, and store
 * their size as a versioned binary block. Compose turns each frequency of the Spectrum into a wave
 * number and evaluates the circular (Bessel) or rectangular (sine-over-argument) pattern. It
 * stores the levels and phases in a new Waveform over a clone of the spectrum.
 * NamedEntryCollection adds first-match lookups over FrameLimits, where an empty b or d matches
 * anything.
 */
namespace BrivaTia
{
    public class CircularPistonSource : ISampleProcessor, ISampleWriter, IEditable, IBoxed, IComposite
    {
        
        private double radius = 0.1;
        
        public void CopyTo(CircularPistonSource target)
        {
            target.Radius = this.radius;
        }
        
        public CircularPistonSource Duplicate()
        {
            CircularPistonSource copy = new CircularPistonSource();
            this.CopyTo(copy);
            return copy;
        }
        
        public double Radius
        {
            get
            {
                return this.radius;
            }
            set
            {
                this.radius = value;
            }
        }
        
        /// <summary>
        /// phi is not used, because the circular pattern depends only on theta. For theta &lt;= 0
        /// the loop is skipped and every level and phase stays 0. Otherwise the factor is
        /// 2·J1(x)/x, with x = k·radius·sin(theta) and k = 2πf/340. Example: radius 0.1, theta 90°
        /// and 1000 Hz give k ≈ 18.48, x ≈ 1.85, J1 ≈ 0.58 and a factor near 0.63.
        /// </summary>
        public Waveform Compose(double phi, double theta, Spectrum spectrum)
        {
            double defaultSpeed = 340;
            double speedOfSound = defaultSpeed;
            Waveform result = new Waveform(spectrum);
            double[] frequencies = spectrum.GetFrequencies();
            double[] levels = new double[frequencies.Length];
            double[] phases = new double[frequencies.Length];
            if ((theta > 0))
            {
                double projected = (this.radius * System.Math.Sin(theta));
                int index = 0;
                for (; (index < frequencies.Length); ++index)
                {
                    double waveNumber = ((6.283185307179586 * frequencies[index]) / speedOfSound);
                    // The factor is real, so it is passed with a zero imaginary part and read back
                    // as Level and Phase.
                    Complex2 value = new Complex2((2 * (BesselFunctions.BesselJ1((projected * waveNumber)) / (projected * waveNumber))), 0);
                    levels[index] = value.Level;
                    phases[index] = value.Phase;
                }
            }
            // The Waveform keeps a clone of the spectrum, with a delay of 0.
            result.Store(spectrum.Clone(), levels, phases, 0);
            return result;
        }
        
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            short version = 0;
            writer.WriteInt16(version);
            short flag = 0;
            writer.WriteInt16(flag);
            writer.WriteDouble(this.radius);
            scope.End();
        }
        
        /// <summary>
        /// Uses the same framing as the other blocks: only version 0 is read, the reader moves to
        /// start + size on every exit after the size check, and a negative flag keeps the current
        /// radius.
        /// </summary>
        public int Process(IIntegerReader reader)
        {
            long start = reader.ReadInt64();
            int size = reader.ReadInt32();
            if (size <= 0)
            {
                return -1;
            }
            short version = reader.ReadInt16();
            if (version < 0 || version > 0)
            {
                reader.SeekInt64(start + size);
                return -1;
            }
            short flag = reader.ReadInt16();
            if (flag >= 0)
            {
                this.radius = reader.ReadDouble();
            }
            reader.SeekInt64(start + size);
            return 0;
        }
        
        object IBoxed.GetValue()
        {
            return this.Duplicate();
        }
    }
    
    public class RectangularPistonSource : ISampleProcessor, ISampleWriter, IEditable, IBoxed, IComposite
    {
        
        private double width = 0.2;
        
        private double height = 0.1;
        
        public void CopyTo(RectangularPistonSource target)
        {
            target.Width = this.width;
            target.Height = this.height;
        }
        
        public RectangularPistonSource Duplicate()
        {
            RectangularPistonSource copy = new RectangularPistonSource();
            this.CopyTo(copy);
            return copy;
        }
        
        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }
        
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }
        
        /// <summary>
        /// The factor is the product of sin(x)/x terms for width and height. Here x =
        /// k·half-size·sin(theta), times sin(phi) for width and cos(phi) for height. Example: width
        /// 0.2, height 0.1, phi 0, theta 90° and 1000 Hz. The width term is skipped because sin(0)
        /// is 0. The height argument is 0.05·18.48 ≈ 0.92, which gives sin(0.92)/0.92 ≈ 0.86.
        /// </summary>
        public Waveform Compose(double phi, double theta, Spectrum spectrum)
        {
            double defaultSpeed = 340;
            double speedOfSound = defaultSpeed;
            Waveform result = new Waveform(spectrum);
            double[] frequencies = spectrum.GetFrequencies();
            double[] levels = new double[frequencies.Length];
            double[] phases = new double[frequencies.Length];
            if ((theta > 0))
            {
                double halfWidth = ((0.5 * this.width) * System.Math.Sin(theta) * System.Math.Sin(phi));
                double halfHeight = ((0.5 * this.height) * System.Math.Sin(theta) * System.Math.Cos(phi));
                int index = 0;
                for (; (index < frequencies.Length); ++index)
                {
                    double waveNumber = ((6.283185307179586 * frequencies[index]) / speedOfSound);
                    double factor = 1;
                    // A zero half-size would give 0/0. Skipping the term leaves its factor at 1,
                    // the limit of sin(x)/x.
                    if ((halfWidth != 0))
                    {
                        double argumentX = (halfWidth * waveNumber);
                        factor = (factor * ((System.Math.Sin(argumentX)) / argumentX));
                    }
                    if ((halfHeight != 0))
                    {
                        double argumentY = (halfHeight * waveNumber);
                        factor = (factor * ((System.Math.Sin(argumentY)) / argumentY));
                    }
                    Complex2 value = new Complex2(factor, 0);
                    levels[index] = value.Level;
                    phases[index] = value.Phase;
                }
            }
            result.Store(spectrum.Clone(), levels, phases, 0);
            return result;
        }
        
        public void Write(IIntegerWriter writer)
        {
            ByteWriterScope scope = new ByteWriterScope(writer);
            scope.Begin();
            short version = 0;
            writer.WriteInt16(version);
            short flag = 0;
            writer.WriteInt16(flag);
            writer.WriteDouble(this.width);
            writer.WriteDouble(this.height);
            scope.End();
        }
        
        /// <summary>
        /// Only version 0 is read. A negative flag keeps the current width and height, and every
        /// exit after the size check moves the reader to start + size.
        /// </summary>
        public int Process(IIntegerReader reader)
        {
            long start = reader.ReadInt64();
            int size = reader.ReadInt32();
            if (size <= 0)
            {
                return -1;
            }
            short version = reader.ReadInt16();
            if (version < 0 || version > 0)
            {
                reader.SeekInt64(start + size);
                return -1;
            }
            short flag = reader.ReadInt16();
            if (flag >= 0)
            {
                this.width = reader.ReadDouble();
                this.height = reader.ReadDouble();
            }
            reader.SeekInt64(start + size);
            return 0;
        }
        
        object IBoxed.GetValue()
        {
            return this.Duplicate();
        }
    }
    
    public class NamedEntryCollection : ItemCollection<FrameLimits>
    {
        
        public NamedEntryCollection Duplicate()
        {
            NamedEntryCollection copy = new NamedEntryCollection();
            this.CopyTo(copy);
            return copy;
        }
        
        /// <summary>
        /// Returns the index of the first entry whose b is empty or equal to name and whose Kind
        /// equals kind, or -1 if none matches. An entry with an empty b matches any name, so its
        /// position among named entries decides which one wins.
        /// </summary>
        public int IndexOfEntry(string name, FrameLimits.EntryKind kind)
        {
            int index = 0;
            for (; index < this.Count; ++index)
            {
                if ((this[index].b == "" || this[index].b == name))
                {
                    if (this[index].Kind == kind)
                    {
                        return index;
                    }
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Works like IndexOfEntry with a second condition on d, where an empty d matches any
        /// detail. Example: entries (b "", d "x") then (b "n", d ""), both with the same kind. A
        /// query for name n and detail y skips the first entry and returns 1.
        /// </summary>
        public int IndexOfMatch(string name, string detail, FrameLimits.EntryKind kind)
        {
            int index = 0;
            for (; index < this.Count; ++index)
            {
                if ((this[index].b == "" || this[index].b == name))
                {
                    if (this[index].d == "" || this[index].d == detail)
                    {
                        if (this[index].Kind == kind)
                        {
                            return index;
                        }
                    }
                }
            }
            return -1;
        }
    }
}
