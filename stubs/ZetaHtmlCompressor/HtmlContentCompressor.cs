// Stand-in for the maker's ZetaHtmlCompressor (HtmlContentCompressor): drops comments and folds runs of white space, leaving the preserved patterns as they are.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZetaHtmlCompressor
{
    public class HtmlContentCompressor
    {
        private static readonly Regex Comments = new Regex(@"<!--(?!\[if).*?-->", RegexOptions.Singleline);
        private static readonly Regex WhiteSpace = new Regex(@"\s{2,}|[\r\n\t]+");

        private readonly List<Regex> _preservePatterns = new List<Regex>();

        public void AddPreservePattern(Regex pattern)
        {
            _preservePatterns.Add(pattern);
        }

        public string Compress(string html)
        {
            if (string.IsNullOrEmpty(html)) return html;

            var preserved = new List<string>();
            foreach (var pattern in _preservePatterns)
            {
                html = pattern.Replace(html, m =>
                {
                    preserved.Add(m.Value);
                    return "\u0001" + (preserved.Count - 1) + "\u0002";
                });
            }

            html = Comments.Replace(html, string.Empty);
            html = WhiteSpace.Replace(html, " ");

            return Regex.Replace(html, "\u0001(\\d+)\u0002", m => preserved[int.Parse(m.Groups[1].Value)]);
        }
    }
}
