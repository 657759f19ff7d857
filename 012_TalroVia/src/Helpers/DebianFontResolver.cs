using System.IO;
using PdfSharp.Fonts;

namespace TalroVia.Helpers
{
    /// <summary>
    /// Fonts for the PDF reports where the platform has none of the names they ask for (Times New
    /// Roman, MigraDoc's Courier New on Linux): the DejaVu faces of Debian's fonts-dejavu-core, mono
    /// for Courier, serif for Times and serif families, sans for the rest. Italic is simulated.
    /// </summary>
    public class DebianFontResolver : IFontResolver
    {
        const string FontFolder = "/usr/share/fonts/truetype/dejavu";

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var face = familyName.Contains("Courier") ? "DejaVuSansMono"
                : familyName.Contains("Times") || (familyName.Contains("Serif") && !familyName.Contains("Sans")) ? "DejaVuSerif"
                : "DejaVuSans";
            return new FontResolverInfo(bold ? face + "-Bold" : face, false, italic);
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(Path.Combine(FontFolder, faceName + ".ttf"));
    }
}
