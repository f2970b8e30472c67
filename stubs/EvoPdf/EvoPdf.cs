// Stand-in for the commercial EvoPdf HTML-to-PDF converter, written for this project.
// It offers only the members EvoHtmlToPdfHelper uses and lays the HTML's text out plainly.

using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace EvoPdf
{
    /// <summary>
    /// GetPdfDocumentObjectFromHtmlString swaps the page sides for landscape and flows the HTML's
    /// wrapped lines between the header and footer heights. It starts a new page whenever the next
    /// line would cross the footer, unless the page is still empty, and records where the text
    /// ends. Save then lays out the header, footer and added page elements on each page, with that
    /// page's number and the page count.
    /// </summary>
    public enum PdfCompressionLevel
    {
        Normal,
        Best
    }

    public enum PdfPageOrientation
    {
        Portrait,
        Landscape
    }

    public enum HorizontalTextAlign
    {
        Left,
        Center,
        Right
    }

    /// <summary>A page size in points (portrait).</summary>
    public sealed class PdfPageSize
    {
        public static readonly PdfPageSize A4 = new PdfPageSize(595, 842);

        private PdfPageSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        internal float Width { get; }
        internal float Height { get; }
    }

    public class PdfSecurityOptions
    {
        /// <summary>Kept only; the stand-in does not encrypt the document.</summary>
        public bool CanCopyContent { get; set; } = true;
    }

    public class PdfDocumentOptions
    {
        public PdfPageSize PdfPageSize { get; set; } = PdfPageSize.A4;
        public PdfCompressionLevel PdfCompressionLevel { get; set; } = PdfCompressionLevel.Normal;
        public PdfPageOrientation PdfPageOrientation { get; set; } = PdfPageOrientation.Portrait;
        /// <summary>
        /// These fit, font, link and image flags are stored but never read in this stub, while
        /// EvoPdf applies them to the output.
        /// </summary>
        public bool FitWidth { get; set; } = true;
        public bool FitHeight { get; set; }
        public bool StretchToFit { get; set; }
        public bool EmbedFonts { get; set; } = true;
        public bool LiveUrlsEnabled { get; set; }
        public bool JpegCompressionEnabled { get; set; } = true;
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
    }

    public class PdfHeaderOptions
    {
        internal readonly List<PageElement> Elements = new List<PageElement>();

        public float HeaderHeight { get; set; } = 50;

        public void AddElement(PageElement element) => Elements.Add(element);
    }

    public class PdfFooterOptions
    {
        internal readonly List<PageElement> Elements = new List<PageElement>();

        public float FooterHeight { get; set; } = 50;

        public void AddElement(PageElement element) => Elements.Add(element);
    }

    public class ConversionSummary
    {
        internal ConversionSummary(int lastPageIndex, RectangleF lastPageRectangle)
        {
            LastPageIndex = lastPageIndex;
            LastPageRectangle = lastPageRectangle;
        }

        public int LastPageIndex { get; }

        /// <summary>Where the text ends on the last page, in points from the page's top-left corner.</summary>
        public RectangleF LastPageRectangle { get; }
    }

    /// <summary>Something drawn on a page at (X, Y) points from the top-left of its area.</summary>
    public abstract class PageElement
    {
        internal PageElement(float x, float y)
        {
            X = x;
            Y = y;
        }

        internal float X { get; }
        internal float Y { get; }

        internal abstract IEnumerable<TextLine> Layout(float top, float pageWidth, int pageNumber, int pageCount);
    }

    public class HtmlToPdfElement : PageElement
    {
        private readonly string html;

        /// <summary>
        /// The base URL is ignored in this stub, whereas EvoPdf uses it to resolve relative links
        /// and images.
        /// </summary>
        public HtmlToPdfElement(string html, string baseUrl) : this(0, 0, html, baseUrl) { }

        public HtmlToPdfElement(float x, float y, string html, string baseUrl) : base(x, y)
        {
            this.html = html;
        }

        public bool StretchToFit { get; set; }

        internal override IEnumerable<TextLine> Layout(float top, float pageWidth, int pageNumber, int pageCount)
        {
            float left = TextLayout.Margin + X;
            return TextLayout.Flow(TextLayout.HtmlLines(html, pageWidth - TextLayout.Margin - left), left, top + Y);
        }
    }

    /// <summary>Plain text; "&amp;p;" and "&amp;P;" become the page number and the page count.</summary>
    public class TextElement : PageElement
    {
        private readonly string text;
        private readonly float fontSize;

        public TextElement(float x, float y, string text, Font font) : base(x, y)
        {
            this.text = text ?? string.Empty;
            // Only the font's size is kept and every line is drawn in Helvetica, whereas EvoPdf
            // draws with the given font.
            fontSize = font.SizeInPoints;
        }

        public bool EmbedSysFont { get; set; }
        public HorizontalTextAlign TextAlign { get; set; } = HorizontalTextAlign.Left;

        internal override IEnumerable<TextLine> Layout(float top, float pageWidth, int pageNumber, int pageCount)
        {
            string value = text.Replace("&p;", pageNumber.ToString()).Replace("&P;", pageCount.ToString());
            float left = TextLayout.Margin + X, right = pageWidth - TextLayout.Margin, y = top + Y;
            foreach (string line in value.Split('\n'))
            {
                float width = TextLayout.Width(line, fontSize);
                float x = TextAlign == HorizontalTextAlign.Right ? right - width
                    : TextAlign == HorizontalTextAlign.Center ? left + (right - left - width) / 2
                    : left;
                yield return new TextLine(x, y, fontSize, line);
                y += fontSize * TextLayout.LineSpacing;
            }
        }
    }

    public class PdfPage
    {
        internal readonly List<TextLine> Lines = new List<TextLine>();
        internal readonly List<PageElement> Elements = new List<PageElement>();

        internal PdfPage(SizeF pageSize)
        {
            PageSize = pageSize;
        }

        /// <summary>Width and height in points.</summary>
        public SizeF PageSize { get; }

        public void AddElement(PageElement element) => Elements.Add(element);
    }

    public class PdfPageCollection
    {
        private readonly List<PdfPage> pages = new List<PdfPage>();
        private readonly SizeF pageSize;

        internal PdfPageCollection(SizeF pageSize)
        {
            this.pageSize = pageSize;
        }

        public PdfPage this[int index] => pages[index];

        internal int Count => pages.Count;

        public PdfPage AddNewPage()
        {
            var page = new PdfPage(pageSize);
            pages.Add(page);
            return page;
        }
    }

    public class Document
    {
        private readonly PageElement[] header, footer;
        private readonly float footerHeight;

        internal Document(SizeF pageSize, PageElement[] header, PageElement[] footer, float footerHeight)
        {
            Pages = new PdfPageCollection(pageSize);
            this.header = header;
            this.footer = footer;
            this.footerHeight = footerHeight;
        }

        public PdfPageCollection Pages { get; }

        /// <summary>Writes the document as an uncompressed PDF 1.4 file.</summary>
        public void Save(Stream stream)
        {
            int count = Pages.Count;
            var contents = new List<byte[]>();
            var sizes = new List<SizeF>();
            for (int i = 0; i < count; i++)
            {
                PdfPage page = Pages[i];
                var lines = new List<TextLine>(page.Lines);
                float width = page.PageSize.Width, height = page.PageSize.Height;
                foreach (PageElement element in header)
                    lines.AddRange(element.Layout(0, width, i + 1, count));
                foreach (PageElement element in footer)
                    lines.AddRange(element.Layout(height - footerHeight, width, i + 1, count));
                foreach (PageElement element in page.Elements)
                    lines.AddRange(element.Layout(0, width, i + 1, count));
                contents.Add(PdfWriter.ContentStream(lines, height));
                sizes.Add(page.PageSize);
            }
            PdfWriter.Write(stream, sizes, contents);
        }
    }

    public class PdfConverter
    {
        public string LicenseKey { get; set; }
        /// <summary>
        /// Scripts are stripped with the rest of the markup rather than run, whereas EvoPdf runs
        /// them when this is set.
        /// </summary>
        public bool JavaScriptEnabled { get; set; }
        public PdfSecurityOptions PdfSecurityOptions { get; } = new PdfSecurityOptions();
        public PdfDocumentOptions PdfDocumentOptions { get; } = new PdfDocumentOptions();
        public PdfHeaderOptions PdfHeaderOptions { get; } = new PdfHeaderOptions();
        public PdfFooterOptions PdfFooterOptions { get; } = new PdfFooterOptions();

        /// <summary>Set by the last GetPdfDocumentObjectFromHtmlString call.</summary>
        public ConversionSummary ConversionSummary { get; private set; }

        public Document GetPdfDocumentObjectFromHtmlString(string html)
        {
            PdfDocumentOptions options = PdfDocumentOptions;
            SizeF size = options.PdfPageOrientation == PdfPageOrientation.Landscape
                ? new SizeF(options.PdfPageSize.Height, options.PdfPageSize.Width)
                : new SizeF(options.PdfPageSize.Width, options.PdfPageSize.Height);
            float footerHeight = options.ShowFooter ? PdfFooterOptions.FooterHeight : 0;
            var document = new Document(
                size,
                options.ShowHeader ? PdfHeaderOptions.Elements.ToArray() : new PageElement[0],
                options.ShowFooter ? PdfFooterOptions.Elements.ToArray() : new PageElement[0],
                footerHeight);

            float top = options.ShowHeader ? PdfHeaderOptions.HeaderHeight : 0;
            float bottom = size.Height - footerHeight;
            float width = size.Width - 2 * TextLayout.Margin;
            float lineHeight = TextLayout.FontSize * TextLayout.LineSpacing;
            PdfPage page = document.Pages.AddNewPage();
            int pageIndex = 0;
            float y = top;
            foreach (string line in TextLayout.HtmlLines(html, width))
            {
                if (y + lineHeight > bottom && y > top)
                {
                    page = document.Pages.AddNewPage();
                    pageIndex++;
                    y = top;
                }
                page.Lines.Add(new TextLine(TextLayout.Margin, y, TextLayout.FontSize, line));
                y += lineHeight;
            }

            ConversionSummary = new ConversionSummary(pageIndex, new RectangleF(TextLayout.Margin, top, width, y - top));
            return document;
        }
    }
}
