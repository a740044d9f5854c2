/*
 * Adds level arithmetic on top of ResponseModel. It merges other sections or scaled segments
 * through Combine with Add, Subtract or Multiply. WriteFirst and WriteLast first build a
 * ScaledResponseModel with this model's kind, settings and cloned parameters, let a Stage write
 * into it, then merge it. TotalPowerDb reduces the stored dB levels to one power sum in dB.
 */
using System;

namespace BrivaTia
{
    public class LevelSection : ResponseModel
    {
        protected LevelSection()
        { }

        public LevelSection(ChannelState.ChannelKind kind, QuantizedSequence.SequenceSettings settings, Spectrum spectrum) : base(kind, settings, spectrum)
        { }

        public void CopyInto(LevelSection target)
        { CopyTo(target); }

        /// <summary>
        /// Creates an empty instance through the protected constructor and fills it with CopyTo.
        /// </summary>
        public LevelSection Clone4()
        {
            var copy = new LevelSection();
            CopyInto(copy);
            return copy;
        }

        public void AppendSegment(ScaledResponseModel segment)
        { ApplyDecibelsTo(segment); }

        /// <summary>
        /// Sums the other section as amplitudes, whereas AppendLast adds and AppendMiddle subtracts
        /// the dB levels.
        /// </summary>
        public void AppendFromFirst(LevelSection section)
        { Combine(section, ResponseModel.CombineOperation.Add); }

        public void WriteFirst(Stage stage)
        {
            // Cloning Parameters gives the segment its own parameter object before the stage
            // writes into it.
            var segment = new ScaledResponseModel(Model.Kind, Model.Processor.GetSettings(), base.Parameters.Clone()); stage.WriteTo(segment);
            AppendLast(segment);
        }

        public void AppendLast(ScaledResponseModel segment)
        { Combine(segment, ResponseModel.CombineOperation.Subtract); }

        public void SwapSegment(LevelSection other, ScaledResponseModel segment)
        {
            ScaledResponseModel copy;
            // The clone is taken before either application, so other receives a separate object
            // from the segment that this section uses and that is multiplied at the end.
            copy = segment.Clone3();
            { other.AppendSegment(copy); AppendSegment(segment); }
            segment.Multiply(copy);

        }

        public void WriteLast(Stage stage)
        {
            var segment = new ScaledResponseModel(Model.Kind, Model.Processor.GetSettings(), base.Parameters.Clone()); stage.WriteTo(segment);
            AppendMiddle(segment);
        }

        public void AppendMiddle(ScaledResponseModel segment)
        { Combine(segment, ResponseModel.CombineOperation.Multiply); }

        public double TotalPowerDb()
        {
            Spectrum spectrum; double[] levels;
            Extract(out spectrum, out levels);

            double sum; sum = 0;
            {
                // Each dB level is turned back into power before summing. Two bins at 0 dB sum to
                // 2, giving about 3.01 dB.
                for (var i = 0; i < spectrum.Count; i++)
                {
                    sum = sum + System.Math.Pow(10, levels[i] * 0.1);
                }
            }

            // An empty spectrum leaves the sum at 0, and Log10 then returns negative infinity.
            sum = 10 * System.Math.Log10(sum);

            return sum;
        }
    }
}
