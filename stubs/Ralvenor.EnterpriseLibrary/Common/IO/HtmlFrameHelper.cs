// Stand-in for the maker's Ralvenor.EnterpriseLibrary (HtmlFrameHelper): finds the frames of an HTML frameset page.
using System.Linq;
using System.Text.RegularExpressions;

namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    public static class HtmlFrameHelper
    {
        private static readonly Regex FramesetTag = new Regex(@"<frameset[\s>]", RegexOptions.IgnoreCase);

        private static readonly Regex FrameSource = new Regex(
            @"<i?frame\s[^>]*?\bsrc\s*=\s*(?:""(?<src>[^""]*)""|'(?<src>[^']*)'|(?<src>[^\s>]+))",
            RegexOptions.IgnoreCase);

        public static bool IsFrameset(string html)
        {
            return !string.IsNullOrEmpty(html) && FramesetTag.IsMatch(html);
        }

        /// <summary>
        /// The src of each frame, in the order of the page, as written there (relative paths stay
        /// relative).
        /// </summary>
        public static FileOrDirectoryInfo[] GetFrameFileNames(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return new FileOrDirectoryInfo[0];
            }
            return FrameSource.Matches(html).Cast<Match>()
                .Select(m => m.Groups["src"].Value.Trim())
                .Where(src => src.Length > 0)
                .Select(src => new FileOrDirectoryInfo(src))
                .ToArray();
        }
    }
}
