using System;

namespace BrivaTia {
  /// <summary>
  /// Legacy form of an impedance response (before ImpedanceModel): linear magnitude in ohms and
  /// phase in radians, both kept as single-precision floats.
  /// </summary>
  public class Source : BrivaTia.Stage {
    private static Channel.ChannelKind dataKind = BrivaTia.Channel.ChannelKind.Primary;
    private static QuantizedSequence.SequenceSettings magnitudeSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Single, 1.0, 0.0, 3.4028234663852886E+38);
    private static QuantizedSequence.SequenceSettings phaseSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Single, 1.0, Math.PI, true);
    public Source(Spectrum spectrum) : base(BrivaTia.Source.dataKind, BrivaTia.Source.magnitudeSettings, BrivaTia.Source.phaseSettings, spectrum) {
    }
  }
}
