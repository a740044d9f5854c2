/*
 * Configures a Stage of kind Tertiary whose lower and upper sequences both use Double storage
 * bounded by the full double range. It adds copies that either propagate a factor or blend this
 * stage into a new spectrum.
 */
using System;

namespace BrivaTia {
  public class ForwardStage : BrivaTia.Stage, BrivaTia.IHasArea {
    private static Channel.ChannelKind stageKind = BrivaTia.Channel.ChannelKind.Tertiary;
    private static QuantizedSequence.SequenceSettings lowerSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Double, 1.0, -1.7976931348623157E+308, 1.7976931348623157E+308);
    private static QuantizedSequence.SequenceSettings upperSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Double, 1.0, -1.7976931348623157E+308, 1.7976931348623157E+308);
    private ForwardStage() {
    }
    public ForwardStage(Spectrum spectrum) : base(BrivaTia.ForwardStage.stageKind, BrivaTia.ForwardStage.lowerSettings, BrivaTia.ForwardStage.upperSettings, spectrum) {
    }
    public void CopyInto(ForwardStage target) {
      base.CopyInto(target);
    }
    public ForwardStage Clone2() {
      ForwardStage copy = new ForwardStage();
      this.CopyInto(copy);
      return copy;
    }
    public Channel2 Area {
      get {
        return Channel2.Mono;
      }
    }
    /// <summary>
    /// Builds a stage on a clone of the current settings, then has the base Propagate this stage's
    /// data into it with Pass.Forward and factor.
    /// </summary>
    public ForwardStage ScaleBy(double factor) {
      ForwardStage result = new ForwardStage(base.Settings.Clone());
      base.Propagate(BrivaTia.ChannelModel.Pass.Forward, factor, result);
      return result;
    }
    /// <summary>
    /// The new stage is built on the given spectrum before Blend fills it from this one, so this
    /// stage is not replaced.
    /// </summary>
    public ForwardStage WithSettings(Spectrum spectrum) {
      ForwardStage result = new ForwardStage(spectrum);
      base.Blend(BrivaTia.ChannelModel.Pass.Forward, result);
      return result;
    }
  }
}
