/*
 * Serves as the base that ForwardStage and ReverseStage derive from over ChannelModel. It builds
 * copies with Clone2, maps the attach methods to the ChannelModel combinations Phase, Add and
 * Subtract, and writes a dB copy to a LevelSection.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia {
  public class Stage : BrivaTia.ChannelModel {
    protected Stage() {
    }
    public Stage(Channel.ChannelKind kind, QuantizedSequence.SequenceSettings lowerSettings, QuantizedSequence.SequenceSettings upperSettings, BrivaTia.Spectrum spectrum) : base(kind, lowerSettings, upperSettings, spectrum) {
    }
    public void CopyInto(Stage target) {
      this.CopyTo(target);
    }
    public Stage Clone2() {
      Stage copy = new Stage();
      this.CopyInto(copy);
      return copy;
    }
    /// <summary>
    /// Returns nothing and runs Process on base.Components; Clone2 is the method that makes copies.
    /// </summary>
    public void Clone() {
      base.Components.Process();
    }
    public void Apply(LevelSection section) {
      // The conversion runs on a copy made by Clone2, and that copy is what gets written to
      // section.
      Stage stage = this.Clone2();
      this.ToDecibelsSelf(stage);
      stage.WriteTo(section);
    }
    public void AttachFirst(Stage other) {
      base.Combine(other, BrivaTia.ChannelModel.Combination.Phase);
    }
    public void AttachAll(Stage[] others) {
      base.CombineWith(others, BrivaTia.ChannelModel.Combination.Phase);
    }
    public void AttachSecond(Stage other) {
      base.Combine(other, BrivaTia.ChannelModel.Combination.Add);
    }
    public void AttachThird(Stage other) {
      base.Combine(other, BrivaTia.ChannelModel.Combination.Subtract);
    }
  }
}
