// Part of the print program stand-in: writes a plain PDF (A4, Helvetica) that holds each page's text, every URL
// starting on a new page, with the header title and the footer page numbers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PrintProgram
{
    internal static class PdfDocumentWriter
    {
        private const float PageWidth = 595, PageHeight = 842, FontSize = 11, Leading = 14;

        public static void Write(string filePath, IList<string> texts, string headerTitle, bool footerPageNumbers,
            float marginLeft, float marginRight, float marginTop, float marginBottom)
        {
            var charsPerLine = Math.Max(10, (int)((PageWidth - marginLeft - marginRight) / (FontSize * 0.5f)));
            var linesPerPage = Math.Max(1, (int)((PageHeight - marginTop - marginBottom) / Leading));
            var pages = new List<List<string>>();
            foreach (var text in texts)
            {
                var lines = text.Split('\n').SelectMany(l => wrap(l, charsPerLine)).ToList();
                do
                {
                    pages.Add(lines.Take(linesPerPage).ToList());
                    lines = lines.Skip(linesPerPage).ToList();
                } while (lines.Count > 0);
            }

            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((p, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            for (var i = 0; i < pages.Count; i++)
            {
                var content = new StringBuilder();
                content.Append($"BT /F1 {n(FontSize)} Tf {n(Leading)} TL {n(marginLeft)} {n(PageHeight - marginTop)} Td");
                foreach (var line in pages[i])
                {
                    content.Append($" T* ({escape(line)}) Tj");
                }
                content.Append(" ET");
                if (!string.IsNullOrEmpty(headerTitle))
                {
                    content.Append($" BT /F1 9 Tf {n(marginLeft)} {n(PageHeight - marginTop / 2)} Td ({escape(headerTitle)}) Tj ET");
                }
                if (footerPageNumbers)
                {
                    content.Append($" BT /F1 9 Tf {n(PageWidth / 2)} {n(marginBottom / 2)} Td ({i + 1} / {pages.Count}) Tj ET");
                }

                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {n(PageWidth)} {n(PageHeight)}] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}\nendstream");
            }

            // One byte per character (see escape), so string positions are byte offsets.
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append($"{offset:D10} 00000 n \n");
            }
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");

            File.WriteAllBytes(filePath, Encoding.GetEncoding(28591).GetBytes(pdf.ToString()));
        }

        private static IEnumerable<string> wrap(string line, int width)
        {
            while (line.Length > width)
            {
                var cut = line.LastIndexOf(' ', width);
                cut = cut > 0 ? cut : width;
                yield return line.Substring(0, cut);
                line = line.Substring(cut).TrimStart();
            }
            yield return line;
        }

        private static string escape(string text)
        {
            var result = new StringBuilder();
            foreach (var c in text)
            {
                result.Append(c == '\\' || c == '(' || c == ')' ? "\\" + c : c > 255 ? "?" : c.ToString());
            }
            return result.ToString();
        }

        private static string n(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
