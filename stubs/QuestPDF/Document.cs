// Stand-in for QuestPDF's fluent document API (not served by the NuGet registry here): the members
// the greeting card calls, under QuestPDF's names, laid out on one page per Page call and drawn
// with PDFsharp in the fonts registered through FontManager.
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Drawing;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Infrastructure
{
    /// <summary>
    /// Empty in this stub, unlike QuestPDF, whose IDocument declares Compose so a document class
    /// can lay out its own content.
    /// </summary>
    public interface IDocument
    {
    }

    public interface IDocumentContainer
    {
    }

    /// <summary>A slot in the layout that holds one element.</summary>
    public interface IContainer
    {
    }

    public class TextStyle
    {
        public static TextStyle Default { get; } = new();

        internal string Family { get; init; } = "Lato";
        internal float Size { get; init; } = 12;
        internal bool IsBold { get; init; }
        internal bool IsItalic { get; init; }
    }
}

namespace QuestPDF.Helpers
{
    public class PageSize
    {
        public PageSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }
        public float Height { get; }
    }

    public static class PageSizes
    {
        public static PageSize A4 => new(595.4f, 842);
        public static PageSize A5 => new(419.6f, 595.4f);
    }
}

namespace QuestPDF.Fluent
{
    public class Document : IDocument, IDocumentContainer
    {
        internal List<PageDescriptor> Pages { get; } = new();

        public static Document Create(Action<IDocumentContainer> handler)
        {
            var document = new Document();
            handler(document);
            return document;
        }
    }

    public static class PageExtensions
    {
        public static void Page(this IDocumentContainer container, Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            handler(page);
            ((Document)container).Pages.Add(page);
        }
    }

    public static class GenerateExtensions
    {
        /// <summary>
        /// Settings.License is never read here, unlike QuestPDF, which throws when a document is
        /// generated with no license set.
        /// </summary>
        public static void GeneratePdf(this IDocument document, string filePath)
        {
            FontManager.UseRegisteredFonts();
            using var pdf = new PdfDocument();
            if (Settings.ThrowOnMissingTextGlyphs)
            {
                pdf.RenderEvents.RenderTextEvent += (sender, e) =>
                {
                    foreach (var pair in e.CodePointGlyphIndexPairs.Where(pair => pair.GlyphIndex == 0))
                        throw new InvalidOperationException($"The font '{e.Font.FontFamily.Name}' has no glyph for the character U+{pair.CodePoint:X4}.");
                };
            }

            foreach (PageDescriptor page in ((Document)document).Pages)
            {
                PdfPage pdfPage = pdf.AddPage();
                pdfPage.Width = XUnit.FromPoint(page.PageSize.Width);
                pdfPage.Height = XUnit.FromPoint(page.PageSize.Height);
                using XGraphics graphics = XGraphics.FromPdfPage(pdfPage);
                // The root is drawn once from the top-left margin and never split, so content
                // taller than the page is lost past its bottom edge, whereas QuestPDF carries
                // overflowing content onto further pages.
                page.Root.Draw(new Canvas(graphics, page.TextStyle), page.Margins, page.Margins, page.PageSize.Width - 2 * page.Margins);
            }

            pdf.Save(filePath);
        }
    }

    public class PageDescriptor
    {
        internal PageSize PageSize { get; private set; } = PageSizes.A4;
        internal float Margins { get; private set; }
        internal TextStyle TextStyle { get; private set; } = TextStyle.Default;
        internal Slot Root { get; } = new();

        public void Size(PageSize pageSize) => PageSize = pageSize;

        public void Margin(float value) => Margins = value;

        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => TextStyle = handler(TextStyle.Default);

        public IContainer Content() => Root;
    }

    public static class TextStyleExtensions
    {
        public static TextStyle FontFamily(this TextStyle style, string value) => Copy(style, family: value);

        public static TextStyle FontSize(this TextStyle style, float value) => Copy(style, size: value);

        internal static TextStyle Copy(TextStyle style, string? family = null, float? size = null, bool? bold = null, bool? italic = null) => new()
        {
            Family = family ?? style.Family,
            Size = size ?? style.Size,
            IsBold = bold ?? style.IsBold,
            IsItalic = italic ?? style.IsItalic
        };
    }

    public static class ElementExtensions
    {
        public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
        {
            // A slot that already holds an element is silently replaced here, unlike QuestPDF,
            // which throws when a single-child container is given a second child.
            var column = new ColumnDescriptor();
            handler(column);
            ((Slot)container).Element = column;
        }

        public static TextSpanDescriptor Text(this IContainer container, string text)
        {
            var span = new TextSpanDescriptor(text);
            ((Slot)container).Element = span;
            return span;
        }

        /// <summary>Reads the image at once, as QuestPDF does, so a missing file fails here.</summary>
        public static ImageDescriptor Image(this IContainer container, string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException($"The image file '{filePath}' does not exist.", filePath);

            var image = new ImageDescriptor(XImage.FromFile(filePath));
            ((Slot)container).Element = image;
            return image;
        }

        public static IContainer AlignCenter(this IContainer container) => ((Slot)container).With(slot => slot.Centered = true);

        public static IContainer Width(this IContainer container, float value) => ((Slot)container).With(slot => slot.FixedWidth = value);

        public static IContainer Height(this IContainer container, float value) => ((Slot)container).With(slot => slot.FixedHeight = value);

        public static IContainer PaddingTop(this IContainer container, float value) => ((Slot)container).With(slot => slot.Top += value);
    }

    public class ColumnDescriptor : Element
    {
        private readonly List<Slot> items = new();
        private float spacing;

        public void Spacing(float value) => spacing = value;

        public IContainer Item()
        {
            var slot = new Slot();
            items.Add(slot);
            return slot;
        }

        internal override XSize Measure(Canvas canvas, double width, double? height) =>
            new(width, items.Sum(item => item.Measure(canvas, width)) + spacing * Math.Max(0, items.Count - 1));

        internal override void Draw(Canvas canvas, XRect area)
        {
            double y = area.Y;
            foreach (Slot item in items)
            {
                item.Draw(canvas, area.X, y, area.Width);
                y += item.Measure(canvas, area.Width) + spacing;
            }
        }
    }

    public class TextSpanDescriptor : Element
    {
        private readonly string text;
        private readonly List<Func<TextStyle, TextStyle>> styles = new();

        internal TextSpanDescriptor(string text) => this.text = text;

        public TextSpanDescriptor FontSize(float value) => Add(style => TextStyleExtensions.Copy(style, size: value));

        public TextSpanDescriptor Bold() => Add(style => TextStyleExtensions.Copy(style, bold: true));

        public TextSpanDescriptor Italic() => Add(style => TextStyleExtensions.Copy(style, italic: true));

        private TextSpanDescriptor Add(Func<TextStyle, TextStyle> style)
        {
            styles.Add(style);
            return this;
        }

        private XFont Font(Canvas canvas)
        {
            TextStyle style = styles.Aggregate(canvas.TextStyle, (current, next) => next(current));
            var fontStyle = (style.IsBold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (style.IsItalic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
            return new XFont(style.Family, style.Size, fontStyle);
        }

        /// <summary>Breaks the text into lines at its line breaks, then between words to fit the width.</summary>
        private List<string> Lines(Canvas canvas, XFont font, double width)
        {
            var lines = new List<string>();
            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && canvas.Graphics.MeasureString(candidate, font).Width > width)
                    {
                        lines.Add(line);
                        candidate = word;
                    }
                    line = candidate;
                }
                lines.Add(line);
            }
            return lines;
        }

        internal override XSize Measure(Canvas canvas, double width, double? height)
        {
            XFont font = Font(canvas);
            List<string> lines = Lines(canvas, font, width);
            return new XSize(lines.Max(line => canvas.Graphics.MeasureString(line, font).Width), lines.Count * font.GetHeight());
        }

        internal override void Draw(Canvas canvas, XRect area)
        {
            XFont font = Font(canvas);
            double y = area.Y;
            foreach (string line in Lines(canvas, font, area.Width))
            {
                canvas.Graphics.DrawString(line, font, XBrushes.Black, new XRect(area.X, y, area.Width, font.GetHeight()), XStringFormats.TopLeft);
                y += font.GetHeight();
            }
        }
    }

    public class ImageDescriptor : Element
    {
        private readonly XImage image;
        private bool fitArea;

        internal ImageDescriptor(XImage image) => this.image = image;

        /// <summary>Scales the image to fit both the width and the height it is given.</summary>
        public ImageDescriptor FitArea()
        {
            fitArea = true;
            return this;
        }

        internal override XSize Measure(Canvas canvas, double width, double? height)
        {
            double ratio = (double)image.PixelWidth / image.PixelHeight;
            if (fitArea && height is double limit && width / ratio > limit)
                return new XSize(limit * ratio, limit);
            return new XSize(width, width / ratio);
        }

        internal override void Draw(Canvas canvas, XRect area) => canvas.Graphics.DrawImage(image, area);
    }

    public abstract class Element
    {
        internal abstract XSize Measure(Canvas canvas, double width, double? height);

        internal abstract void Draw(Canvas canvas, XRect area);
    }

    internal sealed record Canvas(XGraphics Graphics, TextStyle TextStyle);

    internal sealed class Slot : IContainer
    {
        internal Element? Element { get; set; }
        internal bool Centered { get; set; }
        internal float? FixedWidth { get; set; }
        internal float? FixedHeight { get; set; }
        internal float Top { get; set; }

        internal Slot With(Action<Slot> change)
        {
            change(this);
            return this;
        }

        private XSize ContentSize(Canvas canvas, double width) =>
            Element?.Measure(canvas, FixedWidth ?? width, FixedHeight) ?? new XSize(0, 0);

        internal double Measure(Canvas canvas, double width) => Top + (FixedHeight ?? ContentSize(canvas, width).Height);

        internal void Draw(Canvas canvas, double x, double y, double width)
        {
            XSize size = ContentSize(canvas, width);
            double left = Centered ? x + (width - size.Width) / 2 : x;
            Element?.Draw(canvas, new XRect(left, y + Top, size.Width, size.Height));
        }
    }
}
