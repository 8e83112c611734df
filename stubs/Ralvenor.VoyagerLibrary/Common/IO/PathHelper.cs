// Stand-in for the maker's Ralvenor.VoyagerLibrary: file path, URL and HTML encoding helpers.
namespace Ralvenor.VoyagerLibrary.Common.IO
{
    using System;
    using System.IO;
    using System.Text;
    using System.Web;

    public static partial class PathHelper
    {
        public static string Combine(string path1, string path2) =>
            string.IsNullOrEmpty(path1) ? path2 : string.IsNullOrEmpty(path2) ? path1 : Path.Combine(path1, path2.TrimStart('\\', '/'));

        public static string HtmlEncode(string text) => text == null ? null : HttpUtility.HtmlEncode(text);

        public static string HtmlDecode(this string text) => text == null ? null : HttpUtility.HtmlDecode(text);

        public static string UrlDecode(string text) => UrlDecode(text, Encoding.UTF8);

        public static string UrlDecode(string text, Encoding encoding) => text == null ? null : HttpUtility.UrlDecode(text, encoding);

        public static string UrlEncode(string text) => UrlEncode(text, UrlEncoding.Default, Encoding.UTF8);

        public static string UrlEncode(string text, UrlEncoding urlEncoding) => UrlEncode(text, urlEncoding, Encoding.UTF8);

        /// <summary>URL-encodes the text; the flags say which characters stay and how blanks are written.</summary>
        public static string UrlEncode(string text, UrlEncoding urlEncoding, Encoding encoding)
        {
            if (string.IsNullOrEmpty(text)) return text;
            if ((urlEncoding & UrlEncoding.Unicode) != 0 || (urlEncoding & UrlEncoding.NonUnicode) == 0 && encoding == null) encoding = Encoding.UTF8;
            if (urlEncoding == UrlEncoding.BlankOnly) return text.Replace(" ", "%20");

            var keepSlashes = (urlEncoding & (UrlEncoding.PathOnly | UrlEncoding.KeepSlashsAndDoublePoints | UrlEncoding.PartialUrlEncode | UrlEncoding.Unicode | UrlEncoding.NonUnicode)) != 0;
            var keepColons = (urlEncoding & (UrlEncoding.KeepSlashsAndDoublePoints | UrlEncoding.PartialUrlEncode)) != 0;
            var spacesAsPlus = (urlEncoding & UrlEncoding.SpacesAsPlusForQueryStrings) != 0;

            var result = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '/' && keepSlashes || c == ':' && keepColons || c == '%' && (urlEncoding & UrlEncoding.PartialUrlEncode) != 0)
                {
                    result.Append(c);
                }
                else if (c == ' ')
                {
                    result.Append(spacesAsPlus ? "+" : "%20");
                }
                else if (c == '.')
                {
                    result.Append((urlEncoding & UrlEncoding.EncodeDot) != 0 ? "%2E" : ".");
                }
                else if (c < 128 && (char.IsLetterOrDigit(c) || "-_~".IndexOf(c) >= 0 || (urlEncoding & UrlEncoding.ASCIIOnlyDataStrings) == 0 && "!*'()".IndexOf(c) >= 0))
                {
                    result.Append(c);
                }
                else
                {
                    foreach (var b in encoding.GetBytes(c.ToString())) result.Append('%').Append(b.ToString("X2"));
                }
            }
            return result.ToString();
        }

        /// <summary>"C:\a b\c.png" gives "file:///C:/a%20b/c.png"; a UNC path gives "file://server/share/...".</summary>
        public static string ConvertFilePathToFileUrl(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return filePath;
            var url = UrlEncode(filePath.Replace('\\', '/'), UrlEncoding.KeepSlashsAndDoublePoints, Encoding.UTF8);
            return url.StartsWith("//", StringComparison.Ordinal) ? "file:" + url : "file:///" + url.TrimStart('/');
        }
    }
}
