/*
 * Same configuration as ForwardStage: kind Tertiary and both sequences in Double storage bounded
 * by the full double range. ScaleBy and WithSettings are built the same way, Pass.Forward
 * included. RunExample joins two single-bin stages with AttachSecond.
 */
using System;

namespace BrivaTia {
  public class ReverseStage : BrivaTia.Stage, BrivaTia.IHasArea {
    private static Channel.ChannelKind stageKind = BrivaTia.Channel.ChannelKind.Tertiary;
    private static QuantizedSequence.SequenceSettings lowerSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Double, 1.0, -1.7976931348623157E+308, 1.7976931348623157E+308);
    private static QuantizedSequence.SequenceSettings upperSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Double, 1.0, -1.7976931348623157E+308, 1.7976931348623157E+308);
    private ReverseStage() {
    }
    public ReverseStage(Spectrum spectrum) : base(BrivaTia.ReverseStage.stageKind, BrivaTia.ReverseStage.lowerSettings, BrivaTia.ReverseStage.upperSettings, spectrum) {
    }
    public void CopyInto(ReverseStage target) {
      base.CopyInto(target);
    }
    public ReverseStage Clone2() {
      ReverseStage copy = new ReverseStage();
      this.CopyInto(copy);
      return copy;
    }
    public Channel2 Area {
      get {
        return Channel2.Mono;
      }
    }
    /// <summary>
    /// The result starts from a clone of this stage's settings, then Propagate fills it using
    /// factor.
    /// </summary>
    public ReverseStage ScaleBy(double factor) {
      ReverseStage result = new ReverseStage(base.Settings.Clone());
      base.Propagate(BrivaTia.ChannelModel.Pass.Forward, factor, result);
      return result;
    }
    public ReverseStage WithSettings(Spectrum spectrum) {
      ReverseStage result = new ReverseStage(spectrum);
      base.Blend(BrivaTia.ChannelModel.Pass.Forward, result);
      return result;
    }
    /// <summary>
    /// Builds a single-bin spectrum and stores level 0 with phase 0 in one stage and level 0 with
    /// phase pi in a second. It combines them with Combination.Add through AttachSecond, then
    /// unpacks the combined spectrum, levels, phases and delay into locals that are then discarded.
    /// </summary>
    public static void RunExample() {
      BrivaTia.Spectrum spectrum = new BrivaTia.Spectrum(1000.0, 1, 1);
      double delay = 0.0;
      double[] levels = new double[1];
      double[] phases = new double[1];
      BrivaTia.ReverseStage stage = new BrivaTia.ReverseStage(spectrum);
      // Each Store call receives a separate Clone() of spectrum.
      stage.Store(spectrum.Clone(), levels, phases, delay);
      double otherDelay = 0.0;
      double[] otherLevels = new double[1];
      double[] otherPhases = new double[1];
      otherPhases[0] = 3.1415926535897931;
      BrivaTia.ReverseStage other = new BrivaTia.ReverseStage(spectrum);
      other.Store(spectrum.Clone(), otherLevels, otherPhases, otherDelay);
      stage.AttachSecond(other);
      stage.Unpack(out spectrum, out levels, out phases, out delay);
    }
  }
}
