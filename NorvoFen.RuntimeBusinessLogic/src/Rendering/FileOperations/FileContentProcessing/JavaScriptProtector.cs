/*
 * Temporarily swaps each <script>...</script> block for a GUID comment and later puts the original
 * back, so markup cleanup cannot alter script text; HtmlCleanupController wraps its Tidy cleanup
 * in this pair. The saved originals live in the instance, so the same object must call
 * ProtectScripts and then UnprotectScripts.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    public sealed class JavaScriptProtector
    {
        private sealed class ValueInfo
        {
            public string Value { get; set; }

            public string RegexPattern { get; set; }
        }

        private const string InlineScriptQuickSubstring = @"<script";
        /// <summary>
        /// With IgnoreCase and Singleline at use, a match runs from any &lt;script opening, across
        /// lines, to the nearest &lt;/script&gt;.
        /// </summary>
        private const string InlineScriptRegexPattern = @"<script.*?>.*?</script>";

        private readonly Dictionary<string, ValueInfo> _protects = new Dictionary<string, ValueInfo>();

        public string ProtectScripts(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            // Script blocks
            html = doProtectScripts(html, InlineScriptQuickSubstring, InlineScriptRegexPattern, true);

            return html;
        }

        private string doProtectScripts(string html, string quickSubstring, string regexPattern, bool replacementInsideComments)
        {
            if (html.IndexOfNoCase(quickSubstring) < 0)
            {
                return html;
            }

            foreach (Match match in Regex.Matches(
                html,
                regexPattern,
                RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // Schutz-GUID generieren
                string guid = Guid.NewGuid().ToString("N");
                string replaceRegExStartHtml = string.Empty;

                if (replacementInsideComments)
                {
                    // Das Markup aus den Kommentaren ersetzen. („<!--×<GUID>×-->“)
                    replaceRegExStartHtml =
                        @"<!--\s*" + guid + @"\s*-->";
                    guid = "<!-- " + guid + " -->";

                    // All identical copies of a block are replaced at once. A later equal match
                    // still adds an entry under a new GUID, and that entry then has nothing to
                    // restore.
                    html = html.Replace(match.Value, guid);
                }
                else
                {
                    html = html.Replace(match.Value, guid);
                }

                // remember
                _protects.Add(guid,
                              new ValueInfo { Value = match.Value, RegexPattern = replaceRegExStartHtml });
            }
            return html;
        }

        public string UnprotectScripts(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            foreach (var key in _protects.Keys)
            {
                var info = _protects[key];
                html = string.IsNullOrEmpty(info.RegexPattern)
                    ? html.Replace(key, info.Value)
                    : Regex.Replace(html, info.RegexPattern, m => info.Value, RegexOptions.IgnoreCase);
            }
            return html;
        }
    }
}
