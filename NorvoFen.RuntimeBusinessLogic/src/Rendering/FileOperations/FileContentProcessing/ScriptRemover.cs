/*
 * Strips server-side code blocks from HTML, delimiters included: ASP-style <%...%> first, then PHP
 * <?php...?> and <?=...?> blocks.
 */
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    public static class ScriptRemover
    {
        private const string AspQuickSubstring = @"<%";
        private const string AspRegexPattern = @"<%.*?%>";

        private const string PhpQuickSubstring = @"<?";
        private const string PhpRegexPattern1 = @"<\?php.*?\?>";
        private const string PhpRegexPattern2 = @"<\?=.*?\?>";

        public static string RemoveScripts(string html)
        {
            html = doRemoveScripts(html, AspQuickSubstring, AspRegexPattern);
            html = doRemoveScripts(html, PhpQuickSubstring, PhpRegexPattern1);
            html = doRemoveScripts(html, PhpQuickSubstring, PhpRegexPattern2);
            return html;
        }

        private static string doRemoveScripts(string html, string quickSubstring, string regexPattern)
        {
            // The substring check skips the regex when no opener is present, and null or empty
            // input is returned unchanged.
            if (string.IsNullOrEmpty(html) || !html.Contains(quickSubstring))
            {
                return html;
            }

            // Matching is lazy and case-sensitive, so "<% a %>x<% b %>" becomes "x", while "<?PHP"
            // blocks are not removed.
            return Regex.Replace(
                html, regexPattern, string.Empty, RegexOptions.Singleline);
        }
    }
}
