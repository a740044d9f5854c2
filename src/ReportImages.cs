using System.Drawing;

namespace BrivaTia
{
    /// <summary>
    /// Pictures of the rigging links for the report. No image files come with the plug-in, so each
    /// picture is a blank placeholder bitmap of the same size.
    /// </summary>
    internal static class ReportImages
    {
        private const int Width = 320;
        private const int Height = 240;

        /// <summary>Sequenza 5 W link to FFrame1.</summary>
        internal static Image a { get { return CreatePlaceholder(); } }

        /// <summary>Sequenza 5 W link to SFrame1.</summary>
        internal static Image c { get { return CreatePlaceholder(); } }

        /// <summary>Sequenza 10 frame link, brace "B".</summary>
        internal static Image f { get { return CreatePlaceholder(); } }

        /// <summary>Sequenza 10 frame link, brace "A".</summary>
        internal static Image g { get { return CreatePlaceholder(); } }

        /// <summary>Bass-to-top link, flown frame.</summary>
        internal static Image h { get { return CreatePlaceholder(); } }

        /// <summary>Bass-to-top link, stacked frame.</summary>
        internal static Image i { get { return CreatePlaceholder(); } }

        /// <summary>Sequenza 5 B on SFrame1, brace -10°.</summary>
        internal static Image j { get { return CreatePlaceholder(); } }

        /// <summary>Sequenza 5 B link to FFrame1.</summary>
        internal static Image k { get { return CreatePlaceholder(); } }

        /// <summary>Sequenza 5 B on SFrame1, brace 0°.</summary>
        internal static Image l { get { return CreatePlaceholder(); } }

        /// <summary>Sequenza 5 B on SFrame1, brace -5°.</summary>
        internal static Image m { get { return CreatePlaceholder(); } }

        /// <summary>
        /// A new white bitmap on every call, so a caller that disposes its picture leaves the
        /// others intact.
        /// </summary>
        private static Image CreatePlaceholder()
        {
            var bitmap = new Bitmap(Width, Height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
            }

            return bitmap;
        }
    }
}
