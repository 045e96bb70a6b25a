// Part of the stand-in for Atalasoft's PDF document library (namespace Atalasoft.PdfDoc): PDFsharp finds no
// fonts of its own here, so the fonts a form field or page names (Courier New, Arial, Times...) are taken
// from the DejaVu fonts installed with the system (monospaced, serif or sans, bold and italic as asked).
using System;
using System.IO;
using PdfSharp.Fonts;

namespace Atalasoft.PdfDoc
{
    internal class SystemFontResolver : IFontResolver
    {
        /// <summary>Installs the resolver once, unless another one is in place.</summary>
        internal static void Install()
        {
            if (GlobalFontSettings.FontResolver == null) { GlobalFontSettings.FontResolver = new SystemFontResolver(); }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string name = familyName.ToLowerInvariant();
            string family = name.Contains("courier") || name.Contains("mono") ? "DejaVuSansMono"
                : name.Contains("times") || name.Contains("serif") && !name.Contains("sans") ? "DejaVuSerif" : "DejaVuSans";
            string style = isBold && isItalic ? "-BoldOblique" : isBold ? "-Bold" : isItalic ? "-Oblique" : "";
            if (family == "DejaVuSerif") style = style.Replace("Oblique", "Italic");
            return new FontResolverInfo(family + style);
        }

        public byte[] GetFont(string faceName)
        {
            foreach (string file in Directory.GetFiles("/usr/share/fonts", faceName + ".ttf", SearchOption.AllDirectories))
                return File.ReadAllBytes(file);
            throw new FileNotFoundException("Font " + faceName + " is not installed.");
        }
    }
}
