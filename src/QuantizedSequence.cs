using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaTia
{
	/// A signal defined by a vector of amplitudes, stored in a selectable number format.
	public class QuantizedSequence : ISampleProcessor, ISampleWriter, IBoxed
	{
		// All properties describing quantization of the signal's amplitudes.
		private QuantizedSequence.SequenceSettings settings;

		/// <summary>
		/// Exactly one of the four value arrays is allocated, chosen by settings.Kind; the other
		/// three stay null and are never read.
		/// </summary>
		private short[] int16Values;	 // internal data representation depending on settings.Kind.
		private int[] int32Values;		 // internal data representation depending on settings.Kind.
		private float[] singleValues;	   // internal data representation depending on settings.Kind.
		private double[] doubleValues;	  // internal data representation depending on settings.Kind.
		/// <summary>
		/// True whenever the value array has changed since the extremes were last computed;
		/// GetMinimum and GetMaximum rescan only while it is set.
		/// </summary>
		private bool extremesDirty;
		/// <summary>
		/// Index 0 holds the minimum and index 1 the maximum, both as raw stored values before
		/// Scale is applied.
		/// </summary>
		private short[] int16Extremes;	   // min and max of the stored values
		private int[] int32Extremes;		 // min and max of the stored values
		private float[] singleExtremes;	   // min and max of the stored values
		private double[] doubleExtremes;	  // min and max of the stored values

		/// Class constructor
		public QuantizedSequence()
			: this(new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Double, 1.0, double.MinValue, double.MaxValue), 0)
		{
			// Redundant with the chained constructor, which already marks the extremes stale; the
			// default is Double storage, Scale 1, an unbounded range and no wrapping.
			extremesDirty = true;
		}

		/// Class constructor
		/// length - the number of sampling points
		public QuantizedSequence(QuantizedSequence.SequenceSettings sequenceSettings, int length)
		{
			extremesDirty = true;
			this.Initialize(sequenceSettings, length);
		}

		/// <summary>
		/// Allocates only the array matching sequenceSettings.Kind. The settings object is kept by
		/// reference, so later edits to it by the caller change how this sequence scales and limits
		/// values.
		/// </summary>
		private void Initialize(QuantizedSequence.SequenceSettings sequenceSettings, int length)
		{
			this.settings = sequenceSettings;
			switch (this.settings.Kind)
			{
				case QuantizedSequence.StorageKind.Int16:
					// Short int type.
					this.int16Values = new short[length];
					this.int16Extremes = new short[2];
					break;

				case QuantizedSequence.StorageKind.Int32:
					// 32-bit integer type.
					this.int32Values = new int[length];
					this.int32Extremes = new int[2];
					break;

				case QuantizedSequence.StorageKind.Single:
					// 32-bit floating point type.
					this.singleValues = new float[length];
					this.singleExtremes = new float[2];
					break;

				case QuantizedSequence.StorageKind.Double:
					// 64-Bit double-precision floating point type.
					this.doubleValues = new double[length];
					this.doubleExtremes = new double[2];
					break;
			}
		}

		/// Copies the current object into target
		public void CopyTo(QuantizedSequence target)
		{
			// The settings are cloned so the source and target never share one settings object.
			target.settings = this.settings.Clone();
			switch (this.settings.Kind)
			{
				case QuantizedSequence.StorageKind.Int16:
					// Short int type.
					target.int16Values = (short[])this.int16Values.Clone();
					// Fresh extremes arrays are given to the target; their contents are stale
					// until UpdateExtremes runs, which is why the flag is set at the end.
					target.int16Extremes = new short[2];
					break;

				case QuantizedSequence.StorageKind.Int32:
					// 32-bit integer type.
					target.int32Values = (int[])this.int32Values.Clone();
					target.int32Extremes = new int[2];
					break;

				case QuantizedSequence.StorageKind.Single:
					// 32-bit floating point type.
					target.singleValues = (float[])this.singleValues.Clone();
					target.singleExtremes = new float[2];
					break;

				case QuantizedSequence.StorageKind.Double:
					// 64-Bit double-precision floating point type.
					target.doubleValues = VectorOps.Copy(this.doubleValues);
					target.doubleExtremes = new double[2];
					break;
			}
			// Forces the target to recompute its minimum and maximum on first request.
			target.extremesDirty = true;
		}

		/// Make a clone of the current object
		public QuantizedSequence Clone()
		{
			// The default constructor allocates an empty Double array; CopyTo then replaces
			// settings and data, so the clone ends up with this sequence's kind.
			QuantizedSequence ck = new QuantizedSequence();
			this.CopyTo(ck);
			return ck;
		}

		/// Return a clone of the quantization settings.
		public QuantizedSequence.SequenceSettings GetSettings()
		{
			// A copy is returned, so changing it does not alter this sequence; apply new settings
			// through the constructor instead.
			return this.settings.Clone();
		}

		public int Count
		{
			get
			{
				int ck;
				switch (this.settings.Kind)
				{
					case QuantizedSequence.StorageKind.Int16:
						// Short int type.
						ck = this.int16Values.Length;
						break;

					case QuantizedSequence.StorageKind.Int32:
						// 32-bit integer type.
						ck = this.int32Values.Length;
						break;

					case QuantizedSequence.StorageKind.Single:
						// 32-bit floating point type.
						ck = this.singleValues.Length;
						break;

					case QuantizedSequence.StorageKind.Double:
						// 64-Bit double-precision floating point type.
						ck = this.doubleValues.Length;
						break;

					default:
						// Not reachable with the four defined kinds.
						ck = 0;
						break;
				}
				return ck;
			}
		}

		/// Return the n-th amplitude value of the signal 
		public double GetValue(int index)
		{
			double ck;
			switch (this.settings.Kind)
			{
				case QuantizedSequence.StorageKind.Int16:
					// Short int type.
					ck = this.settings.Scale * (double)this.int16Values[index];
					break;

				case QuantizedSequence.StorageKind.Int32:
					// 32-bit integer type.
					ck = this.settings.Scale * this.int32Values[index];
					break;

				case QuantizedSequence.StorageKind.Single:
					// 32-bit floating point type.
					ck = this.settings.Scale * this.singleValues[index];
					break;

				case QuantizedSequence.StorageKind.Double:
					// 64-Bit double-precision floating point type.
					ck = this.settings.Scale * this.doubleValues[index];
					break;

				default:
					ck = 0.0;
					break;
			}
			return ck;
		}

		/// Return a new vector consisting of all amplitude values in the signal.
		public void GetDoubles(out double[] values)
		{
			// Always returns a newly allocated array, so the caller may modify it without touching
			// the stored data.
			switch (this.settings.Kind)
			{
				case StorageKind.Double:
					// 64-Bit double-precision floating point type.
					values = VectorOps.Copy(this.doubleValues);
					// Multiplying by a Scale of exactly 1 would change nothing, so that pass is
					// skipped.
					if (this.settings.Scale != 1.0)
					{
						ArrayOps.Scale(this.settings.Scale, values);
					}
					break;

				default:
					// Other kinds are converted element by element through FillDoubles.
					values = new double[this.Count];
					this.FillDoubles(values);
					break;
			}
		}

		/// Copies all amplitude values in the signal to the vector values.
		/// values -- A vector that is allocated (by the caller)
		public void FillDoubles(double[] values)
		{
			// values must hold at least Count elements, or the loops throw.
			switch (this.settings.Kind)
			{
				case StorageKind.Int16:
					{
						// Short int type.
						double ck = this.settings.Scale;
						// The general scaled loop is used when Scale is not 1; the ArrayOps call
						// below handles only the unscaled case.
						if (ck != 1.0)
						{
							for (int i = 0; i < this.int16Values.Length; i++)
							{
								values[i] = ck * (double)this.int16Values[i];
							}
							break;
						}
						// The call uses values.Length rather than Count as its length, so a longer values
						// array throws.
						ArrayOps.FromInt16(this.int16Values, values, values.Length, 16, 0);
						break;
					}
				case StorageKind.Int32:
					for (int i = 0; i < this.int32Values.Length; i++)
					{
						values[i] = this.settings.Scale * this.int32Values[i];
					}
					break;

				case StorageKind.Single:
					for (int i = 0; i < this.singleValues.Length; i++)
					{
						values[i] = this.settings.Scale * this.singleValues[i];
					}
					break;
				case QuantizedSequence.StorageKind.Double:
					// 64-Bit double-precision floating point type.
					this.doubleValues.CopyTo(values, 0);
					if (this.settings.Scale != 1.0)
					{
						ArrayOps.Scale(this.settings.Scale, values);
					}

					break;
			}
		}

		/// <summary>
		/// Limits a value given in real units: with wrapping, values at or beyond a limit are
		/// mapped back into range by TrigHelpers.c using Max; otherwise they are clamped to Min or
		/// Max.
		/// </summary>
		private double Constrain(double value)
		{
			double ck = value;
			if (this.settings.Wrap)
			{
				if (ck >= this.settings.Max || ck <= this.settings.Min)
				{
					ck = TrigHelpers.WrapAngle(ck, this.settings.Max);
				}
			}
			else
			{
				if (ck < this.settings.Min)
				{
					ck = this.settings.Min;
				}
				else if (ck > this.settings.Max)
				{
					ck = this.settings.Max;
				}
			}
			return ck;
		}

		/// Sets the amplitude values of the signal to the vector values, which supplies 
		/// unfactored and unquantized values.
		public void SetValues(double[] values)
		{
			// Values are limited in real units first and then divided by Scale for storage; for
			// example, with Scale 0.01, an input of 1.234 is stored as round(123.4) = 123.
			double num = 1.0 / this.settings.Scale;
			switch (this.settings.Kind)
			{
				case StorageKind.Int16:
					{
						// The existing Int16 array is reused when the length matches; the Int32
						// and Single branches always allocate a new one.
						if (this.int16Values.Length != values.Length)
						{
							this.int16Values = new short[values.Length];
						}
						double ck = this.settings.Min;
						double wa = this.settings.Max;
						if (!this.settings.Wrap)
						{
							for (int i = 0; i < this.int16Values.Length; i++)
							{
								double num2 = values[i];
								if (num2 < ck)
								{
									num2 = ck;
								}
								else if (num2 > wa)
								{
									num2 = wa;
								}
								// Math.Round uses banker's rounding by default, so 0.5 becomes 0
								// and 1.5 becomes 2.
								this.int16Values[i] = (short)Math.Round(num * num2);
							}
							break;
						}
						for (int i = 0; i < this.int16Values.Length; i++)
						{
							double num2 = values[i];
							// Wrapping uses Max as the half-period and ignores Min except in this
							// test; for example, with Max = pi, 4.0 becomes 4.0 - 2pi *
							// round(0.637) = -2.283.
							if (num2 >= wa || num2 <= ck)
							{
								// A value exactly at +Max stays +Max, because round(0.5) is 0
								// under banker's rounding.
								num2 -= 2.0 * wa * Math.Round(num2 / (2.0 * wa));
							}
							this.int16Values[i] = (short)Math.Round(num * num2);
						}
						break;
					}
				case StorageKind.Int32:
					this.int32Values = new int[values.Length];
					for (int i = 0; i < this.int32Values.Length; i++)
					{
						this.int32Values[i] = (int)Math.Round(num * this.Constrain(values[i]));
					}
					break;

				case StorageKind.Single:
					this.singleValues = new float[values.Length];
					for (int i = 0; i < this.singleValues.Length; i++)
					{
						this.singleValues[i] = (float)(num * this.Constrain(values[i]));
					}
					break;
				case StorageKind.Double:
					{
						// 64-Bit double-precision floating point type.
						double num5;
						if (this.doubleValues.Length != values.Length)
						{
							this.doubleValues = new double[values.Length];
						}
						num5 = this.settings.Min;
						double wa = this.settings.Max;
						if (!this.settings.Wrap)
						{
							for (int i = 0; i < this.doubleValues.Length; i++)
							{
								double num2 = values[i];
								if (num2 < num5)
								{
									num2 = num5;
								}
								else if (num2 > wa)
								{
									num2 = wa;
								}
								this.doubleValues[i] = num * num2;
							}
							break;
						}
						// The period and its reciprocal are computed once so the loop multiplies
						// instead of dividing.
						double num3 = 2.0 * wa;
						double num4 = 1.0 / (2.0 * wa);
						for (int i = 0; i < this.doubleValues.Length; i++)
						{
							double num2 = values[i];
							if (num2 >= wa || num2 <= num5)
							{
								num2 -= num3 * Math.Round(num2 * num4);
							}
							this.doubleValues[i] = num * num2;
						}
						break;
					}
			}
			// Every branch replaces the data, so the cached extremes become invalid.
			this.extremesDirty = true;
		}

		/// Recalculates the stored minimum and maximum when the amplitude array was modified
		private void UpdateExtremes()
		{
			if (!this.extremesDirty)
			{
				return;
			}
			switch (this.settings.Kind)
			{
				case StorageKind.Int16:
					{
						// Short int type.
						this.int16Extremes[0] = this.int16Values[0];
						this.int16Extremes[1] = this.int16Values[0];
						for (int i = 1; i < this.int16Values.Length; i++)
						{
							if (this.int16Values[i] > this.int16Extremes[1])
							{
								this.int16Extremes[1] = this.int16Values[i];
							}
							if (this.int16Values[i] < this.int16Extremes[0])
							{
								this.int16Extremes[0] = this.int16Values[i];
							}
						}
						break;
					}
				case StorageKind.Int32:
					this.int32Extremes[0] = this.int32Values[0];
					this.int32Extremes[1] = this.int32Values[0];
					for (int i = 1; i < this.int32Values.Length; i++)
					{
						if (this.int32Values[i] > this.int32Extremes[1])
						{
							this.int32Extremes[1] = this.int32Values[i];
						}
						if (this.int32Values[i] < this.int32Extremes[0])
						{
							this.int32Extremes[0] = this.int32Values[i];
						}
					}
					break;

				case StorageKind.Single:
					this.singleExtremes[0] = this.singleValues[0];
					this.singleExtremes[1] = this.singleValues[0];
					for (int i = 1; i < this.singleValues.Length; i++)
					{
						if (this.singleValues[i] > this.singleExtremes[1])
						{
							this.singleExtremes[1] = this.singleValues[i];
						}
						if (this.singleValues[i] < this.singleExtremes[0])
						{
							this.singleExtremes[0] = this.singleValues[i];
						}
					}
					break;

				case QuantizedSequence.StorageKind.Double:
					// 64-Bit double-precision floating point type.
					{
						this.doubleExtremes[0] = this.doubleValues[0];
						this.doubleExtremes[1] = this.doubleValues[0];

						for (int i = 1; i < this.doubleValues.Length; i++)
						{
							if (this.doubleValues[i] > this.doubleExtremes[1])
							{
								this.doubleExtremes[1] = this.doubleValues[i];
							}
							if (this.doubleValues[i] < this.doubleExtremes[0])
							{
								this.doubleExtremes[0] = this.doubleValues[i];
							}
						}
						break;
					}
			}
			this.extremesDirty = false;
		}

		/// Return the maximum value in the amplitude array, recalculating it if necessary
		public double GetMaximum()
		{
			// Recomputes the extremes only if they are stale, then converts the raw maximum to
			// real units with Scale.
			this.UpdateExtremes();
			switch (this.settings.Kind)
			{
				case StorageKind.Int16:
					// Short int type.
					return this.settings.Scale * (double)this.int16Extremes[1];

				case StorageKind.Int32:
					// 32-bit integer type.
					return this.settings.Scale * (double)this.int32Extremes[1];

				case StorageKind.Single:
					// 32-bit floating point type.
					return this.settings.Scale * (double)this.singleExtremes[1];

				case QuantizedSequence.StorageKind.Double:
					// 64-Bit double-precision floating point type.
					return this.settings.Scale * this.doubleExtremes[1];

				default:
					return 0.0;
			}
		}

		/// <summary>
		/// 	Return the minimum value in the amplitude array, recalculating it if necessary
		/// </summary>
		public double GetMinimum()
		{
			// Recomputes the extremes only if they are stale, then converts the raw minimum to
			// real units with Scale.
			this.UpdateExtremes();
			switch (this.settings.Kind)
			{
				case StorageKind.Int16:
					// Short int type.
					return this.settings.Scale * (double)this.int16Extremes[0];

				case StorageKind.Int32:
					// 32-bit integer type.
					return this.settings.Scale * (double)this.int32Extremes[0];

				case StorageKind.Single:
					// 32-bit floating point type.
					return this.settings.Scale * (double)this.singleExtremes[0];

				case QuantizedSequence.StorageKind.Double:
					// 64-Bit double-precision floating point type.
					return this.settings.Scale * this.doubleExtremes[0];

				default:
					return 0.0;
			}
		}

		/// <summary>
		/// 	This member offsets all amplitude values by some constant value.
		/// </summary>
		public void AddOffset(double offset)
		{
			// An offset of 0 returns early and leaves even rounding untouched.
			if (offset == 0.0)
			{
				return;
			}
			double[] ck;
			// Goes through GetDoubles and SetValues, so the shifted values are limited, wrapped
			// and re-quantized as in SetValues.
			this.GetDoubles(out ck);
			for (int i = 0; i < ck.Length; i++)
			{
				ck[i] += offset;
			}
			this.SetValues(ck);
		}

		/// <summary>
		/// 	This member scales all amplitude values by some constant value.
		/// </summary>
		public void Multiply(double factor)
		{
			// A factor of 1 returns early without re-quantizing.
			if (factor == 1.0)
			{
				return;
			}
			switch (this.settings.Kind)
			{
				case StorageKind.Int16:
				case StorageKind.Int32:
				case StorageKind.Single:
					{
						double[] ck;
						// Integer and Single kinds take a round trip through doubles, so clamping
						// or wrapping and rounding apply again.
						this.GetDoubles(out ck);
						for (int i = 0; i < ck.Length; i++)
						{
							ck[i] *= factor;
						}
						this.SetValues(ck);
						return;
					}
				case QuantizedSequence.StorageKind.Double:
					{
						// 64-Bit double-precision floating point type.
						double num = 0.0;
						// Double storage is scaled in place with the same limit and wrap rules as
						// SetValues, without allocating a new array.
						double num2 = 1.0 / this.settings.Scale;
						for (int i = 0; i < this.doubleValues.Length; i++)
						{
							num = this.doubleValues[i] * this.settings.Scale * factor;
							if (!this.settings.Wrap)
							{
								if (num < this.settings.Min)
								{
									num = this.settings.Min;
								}
								else if (num > this.settings.Max)
								{
									num = this.settings.Max;
								}
							}
							else if (num >= this.settings.Max || num <= this.settings.Min)
							{
								num -= 2.0 * this.settings.Max * Math.Round(num / (2.0 * this.settings.Max));
							}
							this.doubleValues[i] = num2 * num;
						}
						break;
					}
				default:
					return;
			}
			// Reached only through the Double branch; the round-trip branches have already marked
			// the extremes stale inside SetValues.
			this.extremesDirty = true;
		}

		public void Write(IIntegerWriter writer)
		{
			ByteWriterScope scope = new ByteWriterScope(writer);
			// The two leading zero Int16 values must stay in this order: Process rejects a block
			// whose first Int16 is not 0 and reads the payload only when the second is not
			// negative.
			scope.Begin();
			writer.WriteInt16((short)0);
			writer.WriteInt16((short)0);
			switch (this.settings.Kind)
			{
				case StorageKind.Int16:
					{
						// Mode 1 marks the packed Int16 layout: element count, packed length, then
						// the packed words.
						int num = 1;
						writer.WriteInt32(num);
						writer.WriteInt32(this.int16Values.Length);
						short[] array;
						PackingCodec.Pack(this.int16Values, true, 8, out array);
						writer.WriteInt32(array.Length);
						for (int i = 0; i < array.Length; i++)
						{
							writer.WriteInt16(array[i]);
						}
						break;
					}
				case StorageKind.Int32:
					{
						// Mode 0 is the plain layout: element count followed by the raw values.
						int num = 0;
						writer.WriteInt32(num);
						writer.WriteInt32(this.int32Values.Length);
						for (int i = 0; i < this.int32Values.Length; i++)
						{
							writer.WriteInt32(this.int32Values[i]);
						}
						break;
					}
				case StorageKind.Single:
					{
						int num = 0;
						writer.WriteInt32(num);
						writer.WriteInt32(this.singleValues.Length);
						for (int i = 0; i < this.singleValues.Length; i++)
						{
							writer.WriteSingle(this.singleValues[i]);
						}
						break;
					}
				case StorageKind.Double:
					{
						// 64-Bit double-precision floating point type.
						int num = 0;
						writer.WriteInt32(num);
						writer.WriteInt32(this.doubleValues.Length);
						for (int i = 0; i < this.doubleValues.Length; i++)
						{
							writer.WriteDouble(this.doubleValues[i]);
						}
						break;
					}
			}
			// Closes the block opened by scope.a() before the payload was written.
			scope.End();
		}

		public int Process(IIntegerReader reader)
		{
			// num and num2 give the block start and size; every exit after num2 has been read
			// seeks to num + num2, so the next block is read from the right place.
			long num = reader.ReadInt64();
			int num2 = reader.ReadInt32();
			// A size of zero or less returns -1 without seeking.
			if (num2 <= 0)
			{
				return -1;
			}
			short num3 = reader.ReadInt16();
			// A non-zero first Int16 marks a block this class does not read; it is skipped.
			if (num3 < 0 || num3 > 0)
			{
				reader.SeekInt64(num + num2);
				return -1;
			}
			short flag = reader.ReadInt16();
			// A negative flag skips the payload but still returns 0 and leaves the current values
			// in place.
			if (flag >= 0)
			{
				int mode = reader.ReadInt32();
				int count = reader.ReadInt32();
				// The data must be read back with the same Kind that wrote it; the kind is not
				// stored in the stream.
				bool packed = this.settings.Kind == StorageKind.Int16 && mode == 1;
				// Count times the element size must fit within the block, which bounds the
				// allocation; for example, 1000 Double values need 8000 bytes. A packed value takes
				// at least one byte.
				if (count < 0 || (long)count * (packed ? 1 : this.ElementSize()) > num2)
				{
					reader.SeekInt64(num + num2);
					return -1;
				}
				switch (this.settings.Kind)
				{
					case StorageKind.Int16:
						{
							// Short int type.
							if (mode == 0)
							{
								this.int16Values = new short[count];
								for (int i = 0; i < count; i++)
								{
									this.int16Values[i] = reader.ReadInt16();
								}
							}
							else if (mode == 1)
							{
								int packedLength = reader.ReadInt32();
								// Each packed word is 2 bytes, so the packed length is checked
								// against the block size before the bytes are read.
								if (packedLength < 0 || 2L * packedLength > num2)
								{
									reader.SeekInt64(num + num2);
									return -1;
								}
								byte[] values = reader.ReadBytes(2 * packedLength);
								PackingCodec.Unpack(values, count, true, 8, out this.int16Values);
							}
							break;
						}
					// Non-Int16 kinds read the plain layout and ignore mode.
					case StorageKind.Int32:
						{
							// 32-bit integer type.
							this.int32Values = new int[count];
							for (int i = 0; i < count; i++)
							{
								this.int32Values[i] = reader.ReadInt32();
							}
							break;
						}
					case StorageKind.Single:
						{
							// 32-bit floating point type.
							this.singleValues = new float[count];
							for (int i = 0; i < count; i++)
							{
								this.singleValues[i] = reader.ReadSingle();
							}
							break;
						}
					case StorageKind.Double:
						{
							// 64-Bit double-precision floating point type.
							this.doubleValues = new double[count];
							for (int i = 0; i < count; i++)
							{
								this.doubleValues[i] = reader.ReadDouble();
							}
							break;
						}
				}
			}
			this.extremesDirty = true;
			reader.SeekInt64(num + num2);
			return 0;
		}

		object IBoxed.GetValue()
		{
			// Boxing returns an independent copy, not this instance.
			return this.Clone();
		}

		/// <summary>
		/// Returns the bytes per stored element, used in Process to check a count against the block
		/// size.
		/// </summary>
		private int ElementSize()
		{
			switch (this.settings.Kind)
			{
				case StorageKind.Int16:
					return sizeof(short);
				case StorageKind.Int32:
					return sizeof(int);
				case StorageKind.Single:
					return sizeof(float);
				default:
					return sizeof(double);
			}
		}

		/// A class that includes all properties describing quantization of the signal's amplitudes.
		public class SequenceSettings
		{
			private QuantizedSequence.StorageKind kind;

			private double scale;

			private double min;

			private double max;

			private bool wrap;

			//// Class Constructor.
			public SequenceSettings()
			{
				this.Initialize(QuantizedSequence.StorageKind.Double, 1.0, double.MinValue, double.MaxValue, false);
			}

			//// Class Constructor.
			public SequenceSettings(QuantizedSequence.StorageKind storageKind)
			{
				this.Initialize(storageKind, 1.0, double.MinValue, double.MaxValue, false);
			}

			public SequenceSettings(QuantizedSequence.StorageKind storageKind, double scaleFactor)
			{
				this.Initialize(storageKind, scaleFactor, double.MinValue, double.MaxValue, false);
			}

			public SequenceSettings(QuantizedSequence.StorageKind storageKind, double scaleFactor, double minimum, double maximum)
			{
				this.Initialize(storageKind, scaleFactor, minimum, maximum, false);
			}

			/// <summary>
			/// Builds a symmetric range from -limit to limit; this is the only constructor that can
			/// turn wrapping on.
			/// </summary>
			public SequenceSettings(QuantizedSequence.StorageKind storageKind, double scaleFactor, double limit, bool wrapAround)
			{
				this.Initialize(storageKind, scaleFactor, -limit, limit, wrapAround);
			}

			private void Initialize(QuantizedSequence.StorageKind storageKind, double scaleFactor, double minimum, double maximum, bool wrapAround)
			{
				this.kind = storageKind;
				this.scale = scaleFactor;
				this.max = maximum;
				this.min = minimum;
				this.wrap = wrapAround;
			}

			/// Copies the current object into target
			public void CopyTo(QuantizedSequence.SequenceSettings target)
			{
				target.Kind = this.kind;
				target.Scale = this.scale;
				target.Min = this.min;
				target.Max = this.max;
				target.Wrap = this.wrap;
			}

			/// Make a clone of the current object
			public QuantizedSequence.SequenceSettings Clone()
			{
				QuantizedSequence.SequenceSettings ck = new QuantizedSequence.SequenceSettings();
				this.CopyTo(ck);
				return ck;
			}

			/// Type of number used for the array representing signal amplitudes.
			public QuantizedSequence.StorageKind Kind
			{
				get
				{
					return this.kind;
				}
				set
				{
					this.kind = value;
				}
			}

			/// Scaling factor applied to the stored amplitude values.
			public double Scale
			{
				get
				{
					return this.scale;
				}
				set
				{
					this.scale = value;
				}
			}

			/// Minimum allowed value in the amplitude array.
			public double Min
			{
				get
				{
					return this.min;
				}
				set
				{
					this.min = value;
				}
			}

			/// Maximum allowed value in the amplitude array.
			public double Max
			{
				get
				{
					return this.max;
				}
				set
				{
					this.max = value;
				}
			}

			/// When set, values outside the range are wrapped around instead of clamped.
			public bool Wrap
			{
				get
				{
					return this.wrap;
				}
				set
				{
					this.wrap = value;
				}
			}
		}

		/// Type of number to be used as the array representing signal amplitudes.
		public enum StorageKind
		{
			Int16,
			Int32,
			Single,
			Double
		}
	}
}
