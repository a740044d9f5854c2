using System;

namespace BrivaTia
{
    /// <summary>
    /// The standard band layouts. Band centres of the layouts on an octave grid fall on
    /// 1 kHz * 2^(k / bands per octave), so 1 kHz is always a band centre.
    /// </summary>
    public static class Catalog
    {
        public enum CatalogKind
        {
            /// <summary>High resolution: 1/24 octave, 20 Hz to 20 kHz.</summary>
            Hann,
            /// <summary>Third octave, 20 Hz to 20 kHz.</summary>
            b,
            /// <summary>Octave, 31.5 Hz to 16 kHz.</summary>
            c,
            /// <summary>Low-frequency third octave, 20 Hz to 250 Hz.</summary>
            d
        }

        /// <summary>
        /// A new instance of the layout of the given kind.
        /// </summary>
        public static Spectrum Get(CatalogKind kind)
        {
            switch (kind)
            {
                case CatalogKind.b:
                    return OnGrid(3, -17, 13);
                case CatalogKind.c:
                    return OnGrid(1, -5, 4);
                case CatalogKind.d:
                    return OnGrid(3, -17, -6);
                default:
                    return OnGrid(24, -136, 104);
            }
        }

        /// <summary>
        /// The 21 third-octave bands from 100 Hz of the host's SPK balloons.
        /// </summary>
        public static Spectrum SpkBands()
        {
            return new Spectrum(100.0, 3, 21);
        }

        // Bands from 1 kHz * 2^(first / resolution) to 1 kHz * 2^(last / resolution).
        private static Spectrum OnGrid(int resolution, int first, int last)
        {
            return new Spectrum(Scaling.ToHertz((double)first / resolution), resolution, last - first + 1);
        }
    }
}
