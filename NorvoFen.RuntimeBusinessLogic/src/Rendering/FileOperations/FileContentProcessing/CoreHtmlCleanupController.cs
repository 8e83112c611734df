using HtmlAgilityPack;
using System.IO;
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    internal static class CoreHtmlCleanupController
    {
        public static string Cleanup(string html)
        {
            if (!string.IsNullOrWhiteSpace(html))
                return doCleanupHtmlAgilityPack(html);
            return html;
        }

        private static string doCleanupHtmlAgilityPack(string html)
        {
            // Restore Self-closing tags for source-Tag
            html = Regex.Replace(html, "<source(.*?)>", "<source $1 />");

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            // Restore Self-closing tags for source-Tag
            HtmlNode.ElementsFlags["source"] = HtmlElementFlag.Empty;

            doc.OptionFixNestedTags = true;

            doc.OptionCheckSyntax = true;

            // It Prevent rendering output with typical C-tags with slash at the end, like <br/> and <img/>
            doc.OptionWriteEmptyNodes = false;

            using (StringWriter output = new StringWriter())
            {
                doc.Save(output);
                return output.ToString();
            }
        }
    }
}
