// Stand-in for the commercial EvoPdf HTML-to-PDF converter, written for this project.
// Turns HTML into plain lines of Helvetica text wrapped to a width.

using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace EvoPdf
{
    /// <summary>One line of text; X and Y are the top-left corner in points from the page's top-left.</summary>
    internal sealed class TextLine
    {
        public TextLine(float x, float y, float fontSize, string text)
        {
            X = x;
            Y = y;
            FontSize = fontSize;
            Text = text;
        }

        public float X { get; }
        public float Y { get; }
        public float FontSize { get; }
        public string Text { get; }
    }

    internal static class TextLayout
    {
        public const float Margin = 36;
        public const float FontSize = 10;
        public const float LineSpacing = 1.2f;

        private static readonly Regex Hidden = new Regex(
            @"<(script|style)\b[^>]*>.*?</\1\s*>|<!--.*?-->",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex BlockTag = new Regex(
            @"<\s*/?\s*(?:p|br|div|tr|li|h[1-6])\b[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex Tag = new Regex(@"<[^>]*>");
        private static readonly Regex Space = new Regex(@"\s+");

        // Helvetica advance widths (1/1000 em) for characters 32 to 126, from the standard AFM.
        private static readonly short[] Widths =
        {
            278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278,
            556, 556, 556, 556, 556, 556, 556, 556, 556, 556, 278, 278, 584, 584, 584, 556,
            1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722, 778,
            667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556,
            333, 556, 556, 500, 556, 556, 278, 556, 556, 222, 222, 500, 222, 833, 556, 556,
            556, 556, 333, 500, 278, 556, 500, 722, 500, 500, 500, 334, 260, 334, 584
        };

        /// <summary>The HTML's text, one entry per block, each wrapped to the width at FontSize.</summary>
        public static IEnumerable<string> HtmlLines(string html, float width)
        {
            string visible = Hidden.Replace(html ?? string.Empty, " ");
            foreach (string block in BlockTag.Split(visible))
            {
                string text = WebUtility.HtmlDecode(Tag.Replace(block, string.Empty));
                text = Space.Replace(text, " ").Trim();
                if (text.Length == 0)
                    continue;
                foreach (string line in Wrap(text, FontSize, width))
                    yield return line;
            }
        }

        /// <summary>Places lines one below the other, starting at (left, top).</summary>
        public static IEnumerable<TextLine> Flow(IEnumerable<string> lines, float left, float top)
        {
            foreach (string line in lines)
            {
                yield return new TextLine(left, top, FontSize, line);
                top += FontSize * LineSpacing;
            }
        }

        public static float Width(string text, float fontSize)
        {
            float units = 0;
            foreach (char c in text)
            {
                byte b = ToWinAnsi(c);
                units += b <= 126 ? Widths[b - 32] : 556;
            }
            return units * fontSize / 1000;
        }

        /// <summary>The WinAnsiEncoding byte for a character; anything outside printable Latin-1 becomes '?'.</summary>
        public static byte ToWinAnsi(char c)
        {
            return (c >= 32 && c <= 126) || (c >= 160 && c <= 255) ? (byte)c : (byte)'?';
        }

        private static IEnumerable<string> Wrap(string text, float fontSize, float width)
        {
            string line = string.Empty;
            foreach (string word in text.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && Width(candidate, fontSize) > width)
                {
                    yield return line;
                    line = word;
                }
                else
                {
                    line = candidate;
                }
            }
            if (line.Length > 0)
                yield return line;
        }
    }
}
