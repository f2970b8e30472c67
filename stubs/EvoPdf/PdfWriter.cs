// Stand-in for the commercial EvoPdf HTML-to-PDF converter, written for this project.
// Writes a plain PDF 1.4 file: uncompressed content streams and one Helvetica font.

using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace EvoPdf
{
    /// <summary>
    /// Write numbers objects by the order in which it records their offsets, so page i, counted
    /// from zero, is object 4 + 2i and its content stream is 5 + 2i, matching the Kids list. The
    /// recorded offsets then fill the cross-reference table that startxref points to.
    /// </summary>
    internal static class PdfWriter
    {
        /// <summary>A page's content stream: each line drawn with Tj from a literal string.</summary>
        public static byte[] ContentStream(IEnumerable<TextLine> lines, float pageHeight)
        {
            var stream = new MemoryStream();
            foreach (TextLine line in lines)
            {
                // PDF puts the origin at the bottom-left and draws text on its baseline.
                WriteAscii(stream, string.Format("BT /F1 {0} Tf {1} {2} Td (",
                    Number(line.FontSize), Number(line.X), Number(pageHeight - line.Y - line.FontSize)));
                foreach (char c in line.Text)
                {
                    byte b = TextLayout.ToWinAnsi(c);
                    if (b == '\\' || b == '(' || b == ')')
                        stream.WriteByte((byte)'\\');
                    stream.WriteByte(b);
                }
                WriteAscii(stream, ") Tj ET\n");
            }
            return stream.ToArray();
        }

        /// <summary>Objects: 1 catalog, 2 page tree, 3 font, then a page and its content stream per page.</summary>
        public static void Write(Stream output, IList<SizeF> pageSizes, IList<byte[]> contents)
        {
            var file = new MemoryStream();
            var offsets = new List<long>();
            WriteAscii(file, "%PDF-1.4\n");
            file.Write(new byte[] { (byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n' }, 0, 6);

            var kids = new StringBuilder();
            for (int i = 0; i < pageSizes.Count; i++)
                kids.AppendFormat("{0}{1} 0 R", i == 0 ? "" : " ", 4 + 2 * i);

            WriteObject(file, offsets, "<< /Type /Catalog /Pages 2 0 R >>");
            WriteObject(file, offsets, string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>", kids, pageSizes.Count));
            WriteObject(file, offsets, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pageSizes.Count; i++)
            {
                WriteObject(file, offsets, string.Format(
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>",
                    Number(pageSizes[i].Width), Number(pageSizes[i].Height), 5 + 2 * i));

                offsets.Add(file.Position);
                WriteAscii(file, string.Format("{0} 0 obj\n<< /Length {1} >>\nstream\n", offsets.Count, contents[i].Length));
                file.Write(contents[i], 0, contents[i].Length);
                WriteAscii(file, "\nendstream\nendobj\n");
            }

            long xref = file.Position;
            var tail = new StringBuilder();
            tail.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", offsets.Count + 1);
            foreach (long offset in offsets)
                tail.AppendFormat("{0:D10} 00000 n \n", offset);
            tail.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", offsets.Count + 1, xref);
            WriteAscii(file, tail.ToString());
            file.WriteTo(output);
        }

        private static void WriteObject(MemoryStream file, List<long> offsets, string body)
        {
            offsets.Add(file.Position);
            WriteAscii(file, string.Format("{0} 0 obj\n{1}\nendobj\n", offsets.Count, body));
        }

        private static void WriteAscii(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
