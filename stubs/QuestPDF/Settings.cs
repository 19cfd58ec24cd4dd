// Stand-in for QuestPDF (not served by the NuGet registry here): the settings the app sets, under
// QuestPDF's own names. Documents are drawn with PDFsharp; see Document.cs.
using QuestPDF.Infrastructure;

namespace QuestPDF
{
    public static class Settings
    {
        public static LicenseType? License { get; set; }

        /// <summary>The stand-in has no system fonts: only fonts registered through FontManager resolve.</summary>
        public static bool UseSystemFonts { get; set; } = true;

        /// <summary>With true, a character that the font has no glyph for throws when drawn.</summary>
        public static bool ThrowOnMissingTextGlyphs { get; set; } = true;
    }
}

namespace QuestPDF.Infrastructure
{
    public enum LicenseType
    {
        Community,
        Professional,
        Enterprise
    }
}
