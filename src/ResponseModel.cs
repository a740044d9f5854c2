/*
 * Stores a per-band response as one value per spectrum bin, held in a ChannelState whose kind
 * fixes the unit. Primary keeps linear amplitude, Secondary keeps dB, and other kinds keep raw
 * values. Fit fills it from sampled power, and the Export/Import pairs convert to and from dB,
 * plain amplitude and power. That lets ApplyTo, Combine and the bandwidth-corrected helpers work
 * in dB whatever the stored kind, while Integrate averages power across a frequency window. Write
 * and Process(reader) save and restore the spectrum and the state in a versioned block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaTia {
  public class ResponseModel : ISampleProcessor, ISampleWriter, IBoxed {
    protected enum CombineOperation {
      Add,
      Subtract,
      Multiply
    }
    protected enum ApplyMode {
      Default
    }
    private ChannelState model;
    /// <summary>
    /// Bin layout; its Count sets the sequence length when Initialize runs.
    /// </summary>
    private Spectrum spectrum;
    protected ChannelState Model {
      get {
        return this.model;
      }
      set {
        this.model = value;
      }
    }
    public Spectrum Parameters {
      get {
        return this.spectrum;
      }
    }
    /// <summary>
    /// Leaves both fields null; Clone and the subclass copies fill them through CopyTo.
    /// </summary>
    protected ResponseModel() {
    }
    protected ResponseModel(ChannelState.ChannelKind kind, QuantizedSequence.SequenceSettings settings, Spectrum spectrum) {
      this.Initialize(kind, settings, spectrum);
    }
    private void Initialize(ChannelState.ChannelKind kind, QuantizedSequence.SequenceSettings settings, Spectrum spectrum) {
      this.spectrum = spectrum;
      this.model = new ChannelState(kind, settings, this.spectrum.Count);
    }
    public void CopyTo(ResponseModel target) {
      target.Model = this.model.Clone();
      target.spectrum = this.spectrum.Clone();
    }
    public ResponseModel Clone() {
      ResponseModel copy = new ResponseModel();
      this.CopyTo(copy);
      return copy;
    }
    /// <summary>
    /// Returns a Spectrum clone, but the values come back as GetDoubles yields them, without unit
    /// conversion.
    /// </summary>
    protected void Extract(out Spectrum spectrum, out double[] values) {
      spectrum = this.spectrum.Clone();
      this.model.Processor.GetDoubles(out values);
    }
    /// <summary>
    /// Replaces the spectrum reference and the values without conversion, so callers must convert
    /// to the stored kind first.
    /// </summary>
    protected void Store(Spectrum spectrum, double[] values) {
      this.spectrum = spectrum;
      this.model.Processor.SetValues(values);
    }
    /// <summary>
    /// For each bin, averages samples spaced by spacing over the bin's edges with interpolation. It
    /// stores the square root of that power for Primary, or its dB for Secondary, clamped so power
    /// below 1e-20 gives -200 and above 1e20 gives 200 (power 1e-25 stores -200). Other kinds leave
    /// 0. The out-of-range flag is ignored, and the given spectrum replaces the current one.
    /// </summary>
    public void Fit(double[] samples, double spacing, Spectrum spectrum) {
      VectorOps.PrepareRange(samples, 0, samples.Length);
      double[] values = new double[spectrum.Count];
      for (int i = 0; i < spectrum.Count; i++) {
        double lowerEdge = spectrum.LowerEdge(i);
        double upperEdge = spectrum.UpperEdge(i);
        bool outOfRange = false;
        double power = VectorOps.BandAverage(samples, spacing, lowerEdge, upperEdge, VectorOps.SolverMethod.Interpolated, out outOfRange);
        switch (this.model.Kind) {
          case ChannelState.ChannelKind.Primary:
            values[i] = DecibelMath.SquareRoot(power);
            break;
          case ChannelState.ChannelKind.Secondary:
            if (power < 1E-20) {
              values[i] = -200.0;
            } else {
              if (power > 1E+20) {
                values[i] = 200.0;
              } else {
                values[i] = DecibelMath.DbFromPower(power);
              }
            }
            break;
        }
      }
      this.Store(spectrum, values);
    }
    /// <summary>
    /// Reads the value at the bin IndexOf picks for the frequency; there is no interpolation
    /// between bins.
    /// </summary>
    protected double EvaluateSetting(double frequency) {
      int index = this.spectrum.IndexOf(frequency);
      return this.model.Processor.GetValue(index);
    }
    protected double GetLowerBound() {
      return this.model.Processor.GetMaximum();
    }
    protected double GetUpperBound() {
      return this.model.Processor.GetMinimum();
    }
    /// <summary>
    /// Returns values in dB: Primary amplitudes are converted, Secondary values are already dB, and
    /// other kinds pass through.
    /// </summary>
    public void Export(out Spectrum spectrum, out double[] values) {
      this.Extract(out spectrum, out values);
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          DecibelMath.DbFromAmplitudeInPlace(values);
          return;
        case ChannelState.ChannelKind.Secondary:
          return;
        default:
          return;
      }
    }
    /// <summary>
    /// Takes dB and converts to amplitude only for Primary before storing.
    /// </summary>
    public void Import(Spectrum spectrum, double[] values) {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          DecibelMath.AmplitudeFromDbInPlace(values);
          break;
      }
      this.Store(spectrum, values);
    }
    /// <summary>
    /// Returns plain amplitude: Secondary dB is converted, and Primary is already amplitude.
    /// </summary>
    public void ExportPlain(out Spectrum spectrum, out double[] values) {
      this.Extract(out spectrum, out values);
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          return;
        case ChannelState.ChannelKind.Secondary:
          DecibelMath.AmplitudeFromDbInPlace(values);
          return;
        default:
          return;
      }
    }
    public void ImportPlain(Spectrum spectrum, double[] values) {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Secondary:
          DecibelMath.DbFromAmplitudeInPlace(values);
          break;
      }
      this.Store(spectrum, values);
    }
    /// <summary>
    /// Returns power: Primary amplitude is squared, and Secondary dB is converted with PowerFromDb.
    /// </summary>
    public void ExportInverse(out Spectrum spectrum, out double[] values) {
      this.Extract(out spectrum, out values);
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          DecibelMath.SquareInPlace(values);
          return;
        case ChannelState.ChannelKind.Secondary:
          DecibelMath.PowerFromDbInPlace(values);
          return;
        default:
          return;
      }
    }
    /// <summary>
    /// Reverses ExportInverse: power becomes amplitude by square root for Primary, and dB for
    /// Secondary.
    /// </summary>
    public void ImportInverse(Spectrum spectrum, double[] values) {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          DecibelMath.SquareRootInPlace(values);
          break;
        case ChannelState.ChannelKind.Secondary:
          DecibelMath.DbFromPowerInPlace(values);
          break;
      }
      this.Store(spectrum, values);
    }
    /// <summary>
    /// Point value in dB; kinds other than Primary and Secondary give 0.
    /// </summary>
    public double ValueAt(double frequency) {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          return DecibelMath.DbFromAmplitude(this.EvaluateSetting(frequency));
        case ChannelState.ChannelKind.Secondary:
          return this.EvaluateSetting(frequency);
        default:
          return 0.0;
      }
    }
    public double MinimumValue() {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          return DecibelMath.DbFromAmplitude(this.GetLowerBound());
        case ChannelState.ChannelKind.Secondary:
          return this.GetLowerBound();
        default:
          return 0.0;
      }
    }
    public double MaximumValue() {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          return DecibelMath.DbFromAmplitude(this.GetUpperBound());
        case ChannelState.ChannelKind.Secondary:
          return this.GetUpperBound();
        default:
          return 0.0;
      }
    }
    /// <summary>
    /// Point value as power, the quantity Integrate sums; other kinds return the raw stored value.
    /// </summary>
    public double SlopeAt(double frequency) {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          return DecibelMath.Square(this.EvaluateSetting(frequency));
        case ChannelState.ChannelKind.Secondary:
          return DecibelMath.PowerFromDb(this.EvaluateSetting(frequency));
        default:
          return this.EvaluateSetting(frequency);
      }
    }
    /// <summary>
    /// Point value as amplitude: Secondary dB is converted, while Primary and other kinds return
    /// the stored value.
    /// </summary>
    public double LogValueAt(double frequency) {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Secondary:
          return DecibelMath.AmplitudeFromDb(this.EvaluateSetting(frequency));
        case ChannelState.ChannelKind.Primary:
        default:
          return this.EvaluateSetting(frequency);
      }
    }
    public double LogMinimumValue() {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Secondary:
          return DecibelMath.AmplitudeFromDb(this.GetLowerBound());
        case ChannelState.ChannelKind.Primary:
        default:
          return this.GetLowerBound();
      }
    }
    public double LogMaximumValue() {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Secondary:
          return DecibelMath.AmplitudeFromDb(this.GetUpperBound());
        case ChannelState.ChannelKind.Primary:
        default:
          return this.GetUpperBound();
      }
    }
    /// <summary>
    /// Applies a dB gain to every bin. Primary multiplies amplitudes by AmplitudeFromDb(value);
    /// Secondary and other kinds add value, so 6 raises a Secondary bin from 10 to 16.
    /// </summary>
    public void SetValue(double value) {
      switch (this.model.Kind) {
        case ChannelState.ChannelKind.Primary:
          this.model.Processor.Multiply(DecibelMath.AmplitudeFromDb(value));
          return;
        case ChannelState.ChannelKind.Secondary:
        default:
          this.model.Processor.AddOffset(value);
          return;
      }
    }
    /// <summary>
    /// Maps the window edges center ± width/2 to fractional bin indices and rounds them to the
    /// first and last bins. Each in-range bin adds SlopeAt(its center), a power, weighted by its
    /// share of the window, with the first and last bins clipped to the window edges. For a window
    /// from 150 to 300, a first bin clipped to 150–200 weighs 50/150 = 1/3. Bins outside 0..Count-1
    /// are skipped without renormalizing. The sum becomes dB for Secondary, otherwise its square
    /// root.
    /// </summary>
    protected void Integrate(double center, double width, ChannelState.ChannelKind kind, out double result) {
      Spectrum spectrum = this.spectrum.Clone();
      double lowerIndex = spectrum.FractionalIndex(center - 0.5 * width);
      int first = (int)System.Math.Round(lowerIndex);
      double upperIndex = spectrum.FractionalIndex(center + 0.5 * width);
      int last = (int)System.Math.Round(upperIndex);
      double span = spectrum.FrequencyAt(upperIndex) - spectrum.FrequencyAt(lowerIndex);
      double sum = 0.0;
      double value = 0.0;
      for (int index = first; index <= last; index++) {
        if (index >= 0 && index < spectrum.Count) {
          double lowerEdge = spectrum.LowerEdge(index);
          double upperEdge = spectrum.UpperEdge(index);
          if (index == first) {
            lowerEdge = spectrum.FrequencyAt(lowerIndex);
          }
          if (index == last) {
            upperEdge = spectrum.FrequencyAt(upperIndex);
          }
          double weight = (upperEdge - lowerEdge) / span;
          double bandCenter = spectrum.CenterFrequency(index);
          value = this.SlopeAt(bandCenter);
          sum += weight * value;
        }
      }
      switch (kind) {
        case ChannelState.ChannelKind.Secondary:
          result = DecibelMath.DbFromPower(sum);
          return;
        case ChannelState.ChannelKind.Primary:
        default:
          result = DecibelMath.SquareRoot(sum);
          return;
      }
    }
    public void IntegrateLog(double center, double width, out double result) {
      this.Integrate(center, width, ChannelState.ChannelKind.Secondary, out result);
    }
    public void IntegrateLinear(double center, double width, out double result) {
      this.Integrate(center, width, ChannelState.ChannelKind.Primary, out result);
    }
    /// <summary>
    /// With the same spectrum, the target gets clones of this model and spectrum, with no unit
    /// conversion. Otherwise values go out in dB, are resampled onto the target spectrum with
    /// InterpolateSpectrumFiltered and imported, so the target's own kind sets the stored unit.
    /// </summary>
    protected void ApplyTo(ResponseModel.ApplyMode mode, ResponseModel target) {
      Spectrum targetSpectrum = target.Parameters;
      if (targetSpectrum.IsSameAs(this.Parameters)) {
        this.CopyTo(target);
        return;
      }
      Spectrum spectrum;
      double[] values;
      this.Export(out spectrum, out values);
      double[] resampled;
      DecibelMath.InterpolateSpectrumFiltered(spectrum, values, targetSpectrum, out resampled);
      target.Import(targetSpectrum, resampled);
    }
    /// <summary>
    /// Works on a clone, so this model is unchanged. Subtracting 10·log10 of each bin's width turns
    /// band levels into per-unit-frequency levels before resampling, and the target's widths are
    /// added back afterwards. A 100-wide bin at 40 dB becomes 20, and a 10-wide target bin then
    /// gets 20 + 10 = 30.
    /// </summary>
    protected void ComputeDecibels(ResponseModel target) {
      ResponseModel copy = this.Clone();
      Spectrum spectrum;
      double[] values;
      copy.Export(out spectrum, out values);
      for (int i = 0; i < spectrum.Count; i++) {
        values[i] = values[i] - 10.0 * System.Math.Log10(spectrum.UpperEdge(i) - spectrum.LowerEdge(i));
      }
      copy.Import(spectrum, values);
      copy.ApplyTo(ResponseModel.ApplyMode.Default, target);
      target.Export(out spectrum, out values);
      for (int j = 0; j < spectrum.Count; j++) {
        values[j] = values[j] + 10.0 * System.Math.Log10(spectrum.UpperEdge(j) - spectrum.LowerEdge(j));
      }
      target.Import(spectrum, values);
    }
    /// <summary>
    /// Resamples this directly, then adds 10·log10 of each target bin width, so a 0 dB value in a
    /// target bin 1000 wide ends at 30 dB.
    /// </summary>
    protected void ApplyDecibels(ResponseModel target) {
      this.ApplyTo(ResponseModel.ApplyMode.Default, target);
      Spectrum spectrum;
      double[] values;
      target.Export(out spectrum, out values);
      for (int i = 0; i < spectrum.Count; i++) {
        values[i] = values[i] + 10.0 * System.Math.Log10(spectrum.UpperEdge(i) - spectrum.LowerEdge(i));
      }
      target.Import(spectrum, values);
    }
    /// <summary>
    /// Does what ComputeDecibels does but stops after resampling, so the target keeps
    /// per-unit-frequency levels.
    /// </summary>
    protected void ApplyDecibelsTo(ResponseModel target) {
      ResponseModel copy = this.Clone();
      Spectrum spectrum;
      double[] values;
      copy.Export(out spectrum, out values);
      for (int i = 0; i < spectrum.Count; i++) {
        values[i] = values[i] - 10.0 * System.Math.Log10(spectrum.UpperEdge(i) - spectrum.LowerEdge(i));
      }
      copy.Import(spectrum, values);
      copy.ApplyTo(ResponseModel.ApplyMode.Default, target);
    }
    /// <summary>
    /// Passes dB values with zero phases and zero delay.
    /// </summary>
    public void ApplyAt(ChannelModel target) {
      Spectrum spectrum;
      double[] values;
      this.Export(out spectrum, out values);
      double[] phases = new double[values.Length];
      double delay = 0.0;
      target.Store(spectrum, values, phases, delay);
    }
    /// <summary>
    /// Export gives dB. Add sums in the linear amplitude domain, while Subtract adds and Multiply
    /// subtracts the dB arrays directly. The result is stored back on this spectrum.
    /// </summary>
    protected void Combine(ResponseModel other, ResponseModel.CombineOperation operation) {
      Spectrum spectrum;
      double[] values;
      double[] otherValues;
      this.Export(out spectrum, out values);
      // With the same spectrum, other's dB values already line up bin for bin. Otherwise other is
      // resampled onto a clone of this, which carries this spectrum, so both arrays share this bin
      // layout.
      if (this.spectrum.IsSameAs(other.Parameters)) {
        other.Export(out spectrum, out otherValues);
      } else {
        ResponseModel resampled = this.Clone();
        other.ApplyTo(ResponseModel.ApplyMode.Default, resampled);
        resampled.Export(out spectrum, out otherValues);
      }
      switch (operation) {
        case ResponseModel.CombineOperation.Add:
          DecibelMath.AmplitudeFromDbInPlace(values);
          DecibelMath.AmplitudeFromDbInPlace(otherValues);
          // values receives the sum, since it is the array converted back and imported; two bins
          // of amplitude 1 give amplitude 2.
          ArrayOps.Add(otherValues, values);
          DecibelMath.DbFromAmplitudeInPlace(values);
          break;
        case ResponseModel.CombineOperation.Subtract:
          ArrayOps.Add(otherValues, values);
          break;
        case ResponseModel.CombineOperation.Multiply:
          ArrayOps.Subtract(otherValues, values);
          break;
      }
      // Imports onto this model's own spectrum, not the one Export returned.
      this.Import(this.spectrum, values);
    }
    /// <summary>
    /// Block layout: scope header, version 0, revision 0, spectrum, then model state.
    /// </summary>
    public void Write(IIntegerWriter writer) {
      ByteWriterScope scope = new ByteWriterScope(writer);
      scope.Begin();
      short version = 0;
      writer.WriteInt16(version);
      short revision = 0;
      writer.WriteInt16(revision);
      this.spectrum.Write(writer);
      this.model.Write(writer);
      scope.End();
    }
    /// <summary>
    /// Follows the same reading rules as Channel: -1 for a non-positive length, a nonzero version
    /// or any failing sub-read. Every exit after the length check seeks to start + length, and a
    /// negative revision skips the body yet returns 0.
    /// </summary>
    public int Process(IIntegerReader reader) {
      long start = reader.ReadInt64();
      int length = reader.ReadInt32();
      if (length <= 0) {
        return -1;
      }
      short version = reader.ReadInt16();
      if (version < 0 || version > 0) {
        reader.SeekInt64(start + (long)length);
        return -1;
      }
      short revision = reader.ReadInt16();
      if (revision >= 0) {
        if (this.spectrum.Process(reader) != 0) {
          reader.SeekInt64(start + (long)length);
          return -1;
        }
        if (this.model.Process(reader) != 0) {
          reader.SeekInt64(start + (long)length);
          return -1;
        }
      }
      reader.SeekInt64(start + (long)length);
      return 0;
    }
    /// <summary>
    /// Clone builds a plain ResponseModel, so the boxed value has that type even for subclasses.
    /// </summary>
    object IBoxed.GetValue() {
      return this.Clone();
    }
  }
}
