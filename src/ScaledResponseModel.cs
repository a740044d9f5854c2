/*
 * Makes ResponseModel's protected combine and apply helpers public. Add sums amplitudes, Subtract
 * and Multiply work on dB arrays through Combine, and Apply pushes this model onto a LevelSection
 * with bandwidth correction.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia {
  public class ScaledResponseModel : BrivaTia.ResponseModel {
    protected ScaledResponseModel() {
    }
    public ScaledResponseModel(ChannelState.ChannelKind kind, QuantizedSequence.SequenceSettings settings, BrivaTia.Spectrum spectrum) : base(kind, settings, spectrum) {
    }
    public void CopyInto(ScaledResponseModel target) {
      this.CopyTo(target);
    }
    public ScaledResponseModel Clone3() {
      ScaledResponseModel copy = new ScaledResponseModel();
      this.CopyInto(copy);
      return copy;
    }
    /// <summary>
    /// ApplyDecibels resamples this model onto the section's spectrum and adds 10·log10 of each
    /// section bin width.
    /// </summary>
    public void Apply(LevelSection section) {
      this.ApplyDecibels(section);
    }
    public void Add(ScaledResponseModel other) {
      this.Combine(other, BrivaTia.ResponseModel.CombineOperation.Add);
    }
    public void Subtract(ScaledResponseModel other) {
      this.Combine(other, BrivaTia.ResponseModel.CombineOperation.Subtract);
    }
    public void Multiply(ScaledResponseModel other) {
      this.Combine(other, BrivaTia.ResponseModel.CombineOperation.Multiply);
    }
  }
}
