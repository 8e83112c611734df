// Stand-in for the maker's ZetaHtmlCleanup (XHtmlCleaner): closes open and wrongly nested tags with HtmlAgilityPack; for XHTML, empty elements are written self-closed.
using System.IO;
using HtmlAgilityPack;

namespace ZetaHtmlCleanup
{
    public class XHtmlCleaner
    {
        public string MakeXHtmlConform(bool xhtml, string html)
        {
            if (string.IsNullOrEmpty(html)) return html;

            var document = new HtmlDocument
            {
                OptionFixNestedTags = true,
                OptionAutoCloseOnEnd = true,
                OptionWriteEmptyNodes = xhtml
            };
            document.LoadHtml(html);

            using (var writer = new StringWriter())
            {
                document.Save(writer);
                return writer.ToString();
            }
        }
    }
}
