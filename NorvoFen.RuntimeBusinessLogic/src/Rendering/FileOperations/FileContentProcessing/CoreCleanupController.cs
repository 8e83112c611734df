using System.IO;
using System.Security;
using HtmlAgilityPack;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    static class CoreCleanupController
    {
        /// <summary>
        /// Reformats HTML with HtmlAgilityPack. Blank input is returned unchanged.
        /// </summary>
        public static string Cleanup(string html)
        {
            if (string.IsNullOrWhiteSpace(html)) return html;

            try
            {
                HtmlDocument doc = new HtmlDocument();

                doc.LoadHtml(html);

                // The options are set after LoadHtml, so they affect saving, not parsing.
                doc.OptionFixNestedTags = true;
                doc.OptionCheckSyntax = true;
                doc.OptionWriteEmptyNodes = false;

                using (StringWriter stringWriter = new StringWriter())
                {
                    doc.Save(stringWriter);
                    return stringWriter.ToString(); // neues HTML
                }
            }
            catch (VerificationException) // tritt z.B. bei falschen URLs auf, wie 'data:image/webp;base64; ' (mit Leerzeichen am Ende)
            {
                return html; // Original-HTML zurückgeben, das nicht geändert wurde
            }
        }
    }
}
