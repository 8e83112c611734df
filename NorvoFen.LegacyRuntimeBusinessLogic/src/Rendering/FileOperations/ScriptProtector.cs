/*
 * Temporarily swaps parts of an HTML string that must pass compression unchanged for random GUID
 * placeholders and remembers each original. These parts are text before the DOCTYPE, the DOCTYPE
 * itself, script, ASP, textarea, pre and PHP blocks, and conditional-comment markers.
 * UnprotectScripts later swaps the placeholders back and re-attaches the prefix. State lives in
 * the instance, so the object that protected a string must be the one that unprotects it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
    public sealed class ScriptProtector
    {
        private const string AspQuickSubstring = "<%";
        private const string AspRegexPattern = "<%.*?%>";

        private const string DocTypeQuickSubstring = "<!DOCTYPE";
        private const string DocTypeRegexPattern = "<!DOCTYPE.*?>";

        private const string InlineScriptQuickSubstring = "<script";
        private const string InlineScriptRegexPattern = @"<script.*?>.*?</script>";

        private const string TextareaQuickSubstring = "<textarea";
        private const string TextareaRegexPattern = "<textarea.*?>.*?</textarea>";

        private const string PreQuickSubstring = "<pre";
        private const string PreRegexPattern = "<pre.*?>.*?</pre>";

        private const string PhpQuickSubstring = "<?";
        private const string PhpRegexPattern = @"<\?php.*?\?>";

        private const string ConditionalComments1QuickSubstring = "<!--[if";
        private const string ConditionalComments1RegexPattern = @"<!--\[if.*?\]>";

        private const string ConditionalComments2QuickSubstring = "<![endif]-->";
        private const string ConditionalComments2RegexPattern = @"<!\[endif\]-->";

        /// <summary>
        /// Maps each placeholder to the exact block text it replaced; keys are fresh GUIDs, so Add
        /// does not collide.
        /// </summary>
        private readonly Dictionary<string, string> _protects = new Dictionary<string, string>();
        private string _beforeDocumentStart;

        public string ProtectScripts(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            // The prefix is cut off before any pass, so later passes and the compressor only see
            // text starting at the DOCTYPE.
            html = doProtectDocumentStart(html);
            html = doProtectScripts(html, DocTypeQuickSubstring, DocTypeRegexPattern, true);

            html = doProtectScripts(html, InlineScriptQuickSubstring, InlineScriptRegexPattern, true);
            html = doProtectScripts(html, AspQuickSubstring, AspRegexPattern, true);
            html = doProtectScripts(html, TextareaQuickSubstring, TextareaRegexPattern, false);
            html = doProtectScripts(html, PreQuickSubstring, PreRegexPattern, false);
            html = doProtectScripts(html, PhpQuickSubstring, PhpRegexPattern, true);
            html = doProtectScripts(html, ConditionalComments1QuickSubstring, ConditionalComments1RegexPattern, true);
            html = doProtectScripts(html, ConditionalComments2QuickSubstring, ConditionalComments2RegexPattern, true);

            return html;
        }

        /// <summary>
        /// The search ignores case. An index of 0 (DOCTYPE first) or -1 (absent) leaves the text
        /// alone. For example, "\n&lt;!DOCTYPE html&gt;..." yields index 1, so "\n" is stored and
        /// the text from the DOCTYPE on is returned.
        /// </summary>
        private string doProtectDocumentStart(string html)
        {
            int index = html.IndexOf(DocTypeQuickSubstring, StringComparison.InvariantCultureIgnoreCase);

            // Nothing to do?
            if (index <= 0)
            {
                return html;
            }

            _beforeDocumentStart = html.Substring(0, index);
            html = html.Substring(index);

            return html;
        }

        /// <summary>
        /// The quick substring test and the regex are both case-sensitive; the test only skips the
        /// regex when the marker cannot occur. Where replacementInsideComments is true, the key is
        /// wrapped in a comment that HtmlCompressor's preserve pattern keeps; textarea and pre get
        /// the bare 32-hex-digit key.
        /// </summary>
        private string doProtectScripts(string html, string quickSubstring,
            string regexPattern, bool replacementInsideComments)
        {
            if (!html.Contains(quickSubstring))
            {
                return html;
            }

            var matches = Regex.Matches(html, regexPattern, RegexOptions.Singleline);
            foreach (Match match in matches)
            {
                // Replace swaps every occurrence of the matched text. A repeated identical block
                // is therefore fully replaced on its first match, and keys added for later copies
                // map to text no longer present.
                string scriptKey = Guid.NewGuid().ToString("N");
                if (replacementInsideComments)
                {
                    scriptKey = string.Format("<!-- PROTECTED: {0} -->", scriptKey);
                    html = html.Replace(match.Value, scriptKey);
                }
                else
                {
                    html = html.Replace(match.Value, scriptKey);
                }

                _protects.Add(scriptKey, match.Value);
            }

            return html;
        }

        public string UnprotectScripts(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            // Restore in reverse order so placeholders nested inside later blocks are resolved too.
            List<string> keys = new List<string>(_protects.Keys);
            // Example: a script inside a textarea is keyed by the script pass, then the textarea
            // pass stores text containing that script key. Walking the keys from last to first
            // restores the textarea before its inner key is resolved.
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                html = html.Replace(keys[i], _protects[keys[i]]);
            }

            if (!string.IsNullOrEmpty(_beforeDocumentStart))
            {
                html = _beforeDocumentStart + html;
            }

            return html;
        }
    }
}
