/*
 * Deletes ASP blocks and PHP blocks starting with "<?php" from HTML, so "a<%=x%>b" becomes "ab".
 * Blocks may span lines, and null or empty input is returned as is.
 */
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    public static class ScriptRemover
    {
        private const string AspQuickSubstring = "<%";
        private const string AspRegexPattern = "<%.*?%>";

        private const string PhpQuickSubstring = "<?";
        private const string PhpRegexPattern = "<\\?php.*?\\?>";

        public static string RemoveScripts(string html)
        {
            html = doRemoveScripts(html, AspQuickSubstring, AspRegexPattern);
            html = doRemoveScripts(html, PhpQuickSubstring, PhpRegexPattern);
            return html;
        }

        private static string doRemoveScripts(string html, string quickSubstring, string regexPattern)
        {
            // The cheap Contains check skips the regex when no opener is present.
            if (string.IsNullOrEmpty(html) || !html.Contains(quickSubstring))
            {
                return html;
            }

            return Regex.Replace(html, regexPattern, string.Empty, RegexOptions.Singleline);
        }
    }
}
