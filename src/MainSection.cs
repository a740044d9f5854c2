/*
 * Specializes LevelSection with fixed defaults: a Secondary channel kind and Int16 sequence
 * settings held in static fields. It can be built from a spectrum or from SourceData, which stores
 * only the unpacked spectrum and levels. Area is always mono. WithSpectrum creates a section on a
 * new spectrum and has ComputeDecibels fill it from this one.
 */
using S3.Acoustic.LoudspeakerBalloon;
using System;

namespace BrivaTia
{
    public class MainSection : LevelSection, IHasArea
    {
        private MainSection()
        { }

        public MainSection(Spectrum spectrum) : base(defaultKind, defaultSettings, spectrum)
        { }

        public MainSection(SourceData source) : base(defaultKind, defaultSettings, source.Settings)
        {
            Spectrum spectrum; double[] levels, phases; double offset;
            source.Unpack(out spectrum, out levels, out phases, out offset);
            // The unpacked phases and offset are not stored.
            Store(spectrum, levels);
        }

        public void CopyInto(MainSection target)
        { base.CopyInto(target); }

        public MainSection Clone4()
        {
            var copy = new MainSection();
            CopyInto(copy);
            return copy;
        }

        public Channel2 Area
        {
            get
            {
                return Channel2.Mono;
            }
        }

        public MainSection WithSpectrum(Spectrum spectrum)
        {
            var result = new MainSection(spectrum); ComputeDecibels(result);
            return result;
        }

        /// <summary>
        /// Static initializers run before any constructor uses these as base arguments.
        /// </summary>
        private static ChannelState.ChannelKind defaultKind = ChannelState.ChannelKind.Secondary;
        private static QuantizedSequence.SequenceSettings defaultSettings = new QuantizedSequence.SequenceSettings(QuantizedSequence.StorageKind.Int16, 0.01, -200, 200);
    }
}
