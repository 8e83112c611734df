// Part of the print program stand-in: loads a page (http or file URL) and takes its text, one line per block.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace PrintProgram
{
    internal static class PageText
    {
        public static string Read(string url)
        {
            string html;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                html = client.DownloadString(url);
            }

            html = Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<(br|/p|/div|/h[1-6]|/li|/tr)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<[^>]*>", " ");
            var lines = WebUtility.HtmlDecode(html).Split('\n')
                .Select(l => Regex.Replace(l, @"\s+", " ").Trim())
                .Where(l => l.Length > 0);
            return string.Join("\n", lines);
        }
    }
}
