using System;

namespace BrivaTia {
  /// <summary>
  /// Legacy form of a level and phase response (before Waveform): dB level and phase in radians,
  /// both kept as single-precision floats. Older source-definition records hold their spectrum in
  /// this form; Waveform(SourceData) converts it.
  /// </summary>
  public class SourceData : BrivaTia.Stage {
    private static Channel.ChannelKind dataKind = BrivaTia.Channel.ChannelKind.Secondary;
    private static QuantizedSequence.SequenceSettings levelSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Single, 1.0, -200.0, 200.0);
    private static QuantizedSequence.SequenceSettings phaseSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Single, 1.0, Math.PI, true);
    private SourceData() {
    }
    /// <summary>
    /// The flags with the bits of mask set or cleared.
    /// </summary>
    public static int SetFlag(int flags, int mask, bool value) {
      return value ? (flags | mask) : (flags & ~mask);
    }
    public SourceData(Spectrum spectrum) : base(BrivaTia.SourceData.dataKind, BrivaTia.SourceData.levelSettings, BrivaTia.SourceData.phaseSettings, spectrum) {
    }
    public void CopyInto(SourceData target) {
      base.CopyInto(target);
    }
    public new SourceData Clone2() {
      SourceData copy = new SourceData();
      this.CopyInto(copy);
      return copy;
    }
    /// <summary>
    /// The result takes the given spectrum; this data is blended onto it with a forward pass.
    /// </summary>
    public SourceData FromSamples(Spectrum spectrum) {
      SourceData result = new SourceData(spectrum);
      base.Blend(BrivaTia.ChannelModel.Pass.Forward, result);
      return result;
    }
    /// <summary>
    /// Averages uniformly spaced magnitudes and phases (spacing step in Hz) into the bands of
    /// this data's own spectrum, taking out the delay.
    /// </summary>
    public void ProcessSpectrum(double[] magnitudes, double[] phases, double step) {
      base.ProcessSpectrum(magnitudes, phases, step, true, base.Settings.Clone());
    }
  }
}
