using System;

namespace BrivaTia {
  /// <summary>
  /// Impedance response of a source: linear magnitude in ohms (single precision) and phase in
  /// radians (Int16, scale 0.001, wrapped at plus or minus pi).
  /// </summary>
  public class ImpedanceModel : BrivaTia.Stage, BrivaTia.IHasArea {
    private static Channel.ChannelKind modelKind = BrivaTia.Channel.ChannelKind.Primary;
    private static QuantizedSequence.SequenceSettings magnitudeSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Single, 1.0, 0.0, 3.4028234663852886E+38);
    private static QuantizedSequence.SequenceSettings phaseSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Int16, 0.001, Math.PI, true);
    private ImpedanceModel() {
    }
    public ImpedanceModel(Spectrum spectrum) : base(BrivaTia.ImpedanceModel.modelKind, BrivaTia.ImpedanceModel.magnitudeSettings, BrivaTia.ImpedanceModel.phaseSettings, spectrum) {
    }
    /// <summary>
    /// Converts a legacy impedance record: magnitudes and phases are taken over as they are.
    /// </summary>
    public ImpedanceModel(Source source) : base(BrivaTia.ImpedanceModel.modelKind, BrivaTia.ImpedanceModel.magnitudeSettings, BrivaTia.ImpedanceModel.phaseSettings, source.Settings) {
      Spectrum spectrum;
      double[] magnitudes;
      double[] phases;
      double delay;
      source.UnpackAlt(out spectrum, out magnitudes, out phases, out delay);
      this.Assign(spectrum, magnitudes, phases, delay);
    }
    public void CopyInto(ImpedanceModel target) {
      base.CopyInto(target);
    }
    public new ImpedanceModel Clone2() {
      ImpedanceModel copy = new ImpedanceModel();
      this.CopyInto(copy);
      return copy;
    }
    public Channel2 Area {
      get {
        return Channel2.Mono;
      }
    }
    /// <summary>
    /// The result takes the given spectrum; this impedance is blended onto it with a forward pass.
    /// </summary>
    public ImpedanceModel WithSettings(Spectrum spectrum) {
      ImpedanceModel result = new ImpedanceModel(spectrum);
      base.Blend(BrivaTia.ChannelModel.Pass.Forward, result);
      return result;
    }
  }
}
