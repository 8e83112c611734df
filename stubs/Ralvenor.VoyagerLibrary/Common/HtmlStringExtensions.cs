// Stand-in for the maker's Ralvenor.VoyagerLibrary: turning HTML or XML text into plain or valid text.
namespace Ralvenor.VoyagerLibrary.Common
{
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;

    public static class HtmlStringExtensions
    {
        /// <summary>Removes the characters that XML 1.0 does not allow.</summary>
        public static string CleanInvalidXmlCharacters(this string text) =>
            string.IsNullOrEmpty(text) ? text : new string(text.Where(XmlConvert.IsXmlChar).ToArray());

        /// <summary>Removes HTML tags (and comments), leaving their text.</summary>
        public static string StripHtmlTags(this string html) =>
            string.IsNullOrEmpty(html) ? html : Regex.Replace(html, @"<!--.*?-->|<[^>]*>", string.Empty, RegexOptions.Singleline);

        /// <summary>Removes HTML entities such as "&amp;nbsp;" or "&amp;#228;".</summary>
        public static string StripHtmlEntities(this string html) =>
            string.IsNullOrEmpty(html) ? html : Regex.Replace(html, @"&(#[0-9]+|#x[0-9a-fA-F]+|[a-zA-Z][a-zA-Z0-9]*);", string.Empty);
    }
}
