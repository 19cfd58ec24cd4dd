// Stand-in for QuestPDF's FontManager: registers embedded TrueType fonts with PDFsharp under the
// family, bold and italic that the font file itself names.
using System.Reflection;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace QuestPDF.Drawing
{
    public static class FontManager
    {
        private static readonly Dictionary<string, byte[]> FacesByKey = new();
        private static readonly object Gate = new();

        /// <summary>Reads the named resource from the loaded assemblies and registers its font.</summary>
        public static void RegisterFontFromEmbeddedResource(string pathName)
        {
            Stream stream = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic)
                .Select(assembly => assembly.GetManifestResourceStream(pathName))
                .FirstOrDefault(found => found != null)
                ?? throw new ArgumentException($"No embedded resource is named '{pathName}'.", nameof(pathName));

            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            stream.Dispose();
            byte[] font = memory.ToArray();

            // PDFsharp takes its font resolver once, on first use, and reading the face is a use.
            UseRegisteredFonts();
            var face = new XGlyphTypeface(XFontSource.GetOrCreateFrom(font));
            lock (Gate)
            {
                FacesByKey[Key(face.FamilyName, face.IsBold, face.IsItalic)] = font;
            }
        }

        internal static void UseRegisteredFonts()
        {
            lock (Gate)
            {
                if (GlobalFontSettings.FontResolver is not RegisteredFontResolver)
                    GlobalFontSettings.FontResolver = new RegisteredFontResolver();
            }
        }

        private static string Key(string family, bool bold, bool italic) =>
            $"{family.ToLowerInvariant()}|{(bold ? "b" : "")}{(italic ? "i" : "")}";

        private sealed class RegisteredFontResolver : IFontResolver
        {
            public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic)
            {
                lock (Gate)
                {
                    string key = Key(familyName, bold, italic);
                    if (FacesByKey.ContainsKey(key))
                        return new FontResolverInfo(key);

                    // A missing bold or italic face is simulated from the regular one.
                    string regular = Key(familyName, false, false);
                    if (FacesByKey.ContainsKey(regular))
                        return new FontResolverInfo(regular, bold, italic);
                }

                throw new InvalidOperationException($"The font family '{familyName}' is not registered.");
            }

            public byte[]? GetFont(string faceName)
            {
                lock (Gate)
                {
                    return FacesByKey.TryGetValue(faceName, out byte[]? font) ? font : null;
                }
            }
        }
    }
}
