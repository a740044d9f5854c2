/*
 * Configures a ScaledResponseModel of kind Secondary, whose values ResponseModel treats as dB.
 * Values are stored as Int16 with limits -200 and 200, the same bounds that Fit clamps dB values
 * to.
 */
using System;

namespace BrivaTia {
  public class LogResponseModel : BrivaTia.ScaledResponseModel, BrivaTia.IHasArea {
    private static ChannelState.ChannelKind modelKind = BrivaTia.ChannelState.ChannelKind.Secondary;
    private static QuantizedSequence.SequenceSettings sequenceSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Int16, 0.01, -200.0, 200.0);
    private LogResponseModel() {
    }
    public LogResponseModel(BrivaTia.Spectrum spectrum) : base(BrivaTia.LogResponseModel.modelKind, BrivaTia.LogResponseModel.sequenceSettings, spectrum) {
    }
    /// <summary>
    /// Keeps only the spectrum and levels from source.Unpack; phases and delay are discarded, and
    /// the unpacked spectrum replaces source.Settings.
    /// </summary>
    public LogResponseModel(SourceData source) : base(BrivaTia.LogResponseModel.modelKind, BrivaTia.LogResponseModel.sequenceSettings, source.Settings) {
      BrivaTia.Spectrum spectrum;
      double[] levels;
      double[] phases;
      double delay;
      source.Unpack(out spectrum, out levels, out phases, out delay);
      base.Store(spectrum, levels);
    }
    public void CopyInto(LogResponseModel target) {
      base.CopyInto(target);
    }
    public LogResponseModel Clone3() {
      LogResponseModel copy = new LogResponseModel();
      this.CopyInto(copy);
      return copy;
    }
    public Channel2 Area {
      get {
        return Channel2.Mono;
      }
    }
    /// <summary>
    /// The result is a new model on the given spectrum, so this one is unchanged; mismatched
    /// spectra are resampled in dB and stored back as dB.
    /// </summary>
    public LogResponseModel WithSettings(BrivaTia.Spectrum spectrum) {
      LogResponseModel result = new LogResponseModel(spectrum);
      base.ApplyTo(ResponseModel.ApplyMode.Default, result);
      return result;
    }
  }
}
