/*
 * Configures a ScaledResponseModel of kind Primary, whose values ResponseModel treats as linear
 * amplitudes, stored as Single within the float range.
 */
using System;
using System.Linq;

namespace BrivaTia {
  public class LinearResponseModel : BrivaTia.ScaledResponseModel {
    private static ChannelState.ChannelKind modelKind = BrivaTia.ChannelState.ChannelKind.Primary;
    private static QuantizedSequence.SequenceSettings sequenceSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Single, 1.0, -3.4028234663852886E+38, 3.4028234663852886E+38);
    private LinearResponseModel() {
    }
    public LinearResponseModel(BrivaTia.Spectrum spectrum) : base(BrivaTia.LinearResponseModel.modelKind, BrivaTia.LinearResponseModel.sequenceSettings, spectrum) {
    }
    /// <summary>
    /// Takes the settings from source, then stores the unpacked spectrum and levels; phases and
    /// delay are read but dropped. Store replaces the spectrum that was passed to the base
    /// constructor.
    /// </summary>
    public LinearResponseModel(Source source) : base(BrivaTia.LinearResponseModel.modelKind, BrivaTia.LinearResponseModel.sequenceSettings, source.Settings) {
      BrivaTia.Spectrum spectrum;
      double[] levels;
      double[] phases;
      double delay;
      source.Unpack(out spectrum, out levels, out phases, out delay);
      base.Store(spectrum, levels);
    }
    public void CopyInto(LinearResponseModel target) {
      base.CopyInto(target);
    }
    public LinearResponseModel Clone3() {
      LinearResponseModel copy = new LinearResponseModel();
      this.CopyInto(copy);
      return copy;
    }
    /// <summary>
    /// ApplyTo copies directly when the spectra match; otherwise it resamples through dB and
    /// imports the result as amplitude.
    /// </summary>
    public LinearResponseModel WithSettings(BrivaTia.Spectrum spectrum) {
      LinearResponseModel result = new LinearResponseModel(spectrum);
      base.ApplyTo(ResponseModel.ApplyMode.Default, result);
      return result;
    }
  }
}
