// Stand-in for the maker's Ralvenor.VoyagerLibrary: plain text as HTML.
namespace Ralvenor.VoyagerLibrary.Tools.Text
{
    using System.Net;

    public static class HtmlHelper
    {
        /// <summary>
        /// Encodes the text for HTML and turns each of its line breaks into a &lt;br /&gt;.
        /// </summary>
        public static string FormatMultiLine(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;

            return WebUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br />\n");
        }
    }
}
