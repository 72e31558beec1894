// Part of the HtmlRenderer.PdfSharp stand-in: PDFsharp finds no fonts of its own outside Windows, so every
// family is drawn with DejaVu Sans from Debian's fonts-dejavu-core.
using System.IO;
using PdfSharp.Fonts;

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
    internal sealed class DejaVuFontResolver : IFontResolver
    {
        private const string FontDirectory = "/usr/share/fonts/truetype/dejavu";
        private static readonly object Sync = new object();

        /// <summary>
        /// Installs the resolver as PDFsharp's fallback unless the application set one already; a
        /// FontResolver of the application and Windows' own fonts still come first.
        /// </summary>
        internal static void Register()
        {
            lock (Sync)
            {
                if (GlobalFontSettings.FallbackFontResolver == null)
                {
                    GlobalFontSettings.FallbackFontResolver = new DejaVuFontResolver();
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var face = bold
                ? italic ? "DejaVuSans-BoldOblique" : "DejaVuSans-Bold"
                : italic ? "DejaVuSans-Oblique" : "DejaVuSans";
            return new FontResolverInfo(face);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Path.Combine(FontDirectory, faceName + ".ttf"));
        }
    }
}
