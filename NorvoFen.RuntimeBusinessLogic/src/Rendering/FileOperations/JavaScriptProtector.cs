/*
 * Hides each complete script element in an HTML string behind a unique comment placeholder, so a
 * cleaner can rewrite the rest of the markup, and later puts the scripts back. The placeholder map
 * lives in the instance, so protection and restoration must be done on the same object.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    public sealed class JavaScriptProtector
    {
        private const string InlineScriptQuickSubstring = "<script";
        private const string InlineScriptRegexPattern = "<script.*?>.*?</script>";

        private class ValueInfo
        {
            public string Value { get; set; }
            public string RegexPattern { get; set; }
        }

        private readonly Dictionary<string, ValueInfo> _protects = new Dictionary<string, ValueInfo>();

        public string ProtectScripts(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            html = doProtectScripts(html, InlineScriptQuickSubstring, InlineScriptRegexPattern, true);
            return html;
        }

        private string doProtectScripts(
            string html,
            string quickSubstring,
            string regexPattern,
            bool replacementInsideComments
            )
        {
            if (html.IndexOf(quickSubstring, StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                return html;
            }

            MatchCollection mc = Regex.Matches(html, regexPattern,
                                               RegexOptions.IgnoreCase | RegexOptions.Singleline);

            foreach (Match match in mc)
            {
                // A fresh GUID in "N" format (32 hex digits) names each placeholder. Because
                // Replace swaps every identical copy, duplicate script blocks all end up under the
                // first key.
                string buddy = Guid.NewGuid().ToString("N");
                string helperRegex = string.Empty;

                if (replacementInsideComments)
                {
                    // The stored pattern allows any whitespace around the GUID, so the placeholder
                    // is still found if a cleaner reformats the comment, e.g. as "<!--guid-->".
                    helperRegex = string.Format("<!--\\s*{0}\\s*-->", buddy);
                    buddy = string.Format("<!-- {0} -->", buddy);
                    html = html.Replace(match.Value, buddy);
                }
                else
                {
                    html = html.Replace(match.Value, buddy);
                }
                _protects.Add(buddy, new ValueInfo() { Value = match.Value, RegexPattern = helperRegex });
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
                var v = _protects[key];

                // Entries without a pattern are restored by exact text.
                if (string.IsNullOrEmpty(v.RegexPattern))
                {
                    html = html.Replace(key, v.Value);
                }
                else
                {
                    // A match evaluator inserts the script text literally, whereas a plain
                    // replacement string would read "$" sequences in the script as substitutions.
                    html = Regex.Replace(html, v.RegexPattern, m => v.Value, RegexOptions.IgnoreCase);
                }
            }

            return html;
        }
    }
}
