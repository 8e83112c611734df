/*
 * Hides the parts of an HTML page that a tidy or compression pass must not alter behind GUID
 * placeholders, and restores them afterwards. These parts are the doctype, scripts, ASP and PHP
 * blocks, textarea and pre elements, and conditional comments. Text before the doctype is cut off
 * and kept aside. The placeholder map and that prefix both live in the instance, so ProtectScripts
 * and then UnprotectScripts must be called on the same object.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    public sealed class ScriptProtector
    {
        private const string AspQuickSubstring = "<%";
        private const string AspRegexPattern = "<%.*?%>";

        private const string DocTypeQuickSubstring = "<!DOCTYPE";
        private const string DocTypeRegexPattern = "<!DOCTYPE.*?>";

        private const string InlineScriptQuickSubstring = "<script";
        private const string InlineScriptRegexPattern = "<script.*?>.*?</script>";

        private const string TextareaQuickSubstring = "<textarea";
        private const string TextareaRegexPattern = "<textarea.*?>.*?</textarea>";

        private const string PreQuickSubstring = "<pre";
        private const string PreRegexPattern = "<pre.*?>.*?</pre>";

        private const string PhpQuickSubstring = "<?";
        /// <summary>
        /// The quick check uses the broader "&lt;?", but only blocks starting with "&lt;?php" are
        /// matched.
        /// </summary>
        private const string PhpRegexPattern = "<\\?php.*?\\?>";

        private const string ConditionalComments1QuickSubstring = "<!--[if";
        private const string ConditionalComments1RegexPattern = "<!--\\[if.*?\\]>";

        private const string ConditionalComments2QuickSubstring = "<![endif]-->";
        private const string ConditionalComments2RegexPattern = "<!\\[endif\\]-->";

        private readonly Dictionary<string, string> _protects = new Dictionary<string, string>();

        private string _beforeDocumentStart;

        public string ProtectScripts(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            // Order matters: earlier passes replace their blocks first, so a later pattern that
            // spans them stores text already holding placeholders.
            html = doProtectDocumentStart(html);
            html = doProtectScripts(html, DocTypeQuickSubstring, DocTypeRegexPattern, true);
            html = doProtectScripts(html, InlineScriptQuickSubstring, InlineScriptRegexPattern, true);
            html = doProtectScripts(html, AspQuickSubstring, AspRegexPattern, true);
            // Textarea and pre blocks become bare GUIDs in the text rather than comments.
            html = doProtectScripts(html, TextareaQuickSubstring, TextareaRegexPattern, false);
            html = doProtectScripts(html, PreQuickSubstring, PreRegexPattern, false);
            html = doProtectScripts(html, PhpQuickSubstring, PhpRegexPattern, true);

            html = doProtectScripts(
                html,
                ConditionalComments1QuickSubstring,
                ConditionalComments1RegexPattern,
                true
                );

            html = doProtectScripts(
                html,
                ConditionalComments2QuickSubstring,
                ConditionalComments2RegexPattern,
                true
                );

            return html;
        }

        private string doProtectDocumentStart(string html)
        {
            int idx = html.IndexOf(DocTypeQuickSubstring, StringComparison.InvariantCultureIgnoreCase);

            // Returns unchanged when there is no doctype or it already starts the string.
            // Otherwise the leading text, such as whitespace or an XML declaration, is kept in
            // _beforeDocumentStart.
            if (idx <= 0)
            {
                return html;
            }

            _beforeDocumentStart = html.Substring(0, idx);
            html = html.Substring(idx);

            return html;
        }

        private string doProtectScripts(
            string html,
            string quickSubstring,
            string regexPattern,
            bool replacementInsideComments
            )
        {
            // Both the quick check and the regex are case-sensitive here, so "<SCRIPT>" is not
            // protected. This differs from the case-insensitive doctype search above.
            if (!html.Contains(quickSubstring))
            {
                return html;
            }

            MatchCollection mc = Regex.Matches(html, regexPattern, RegexOptions.Singleline);

            foreach (Match match in mc)
            {
                string buddy = Guid.NewGuid().ToString("N");

                if (replacementInsideComments)
                {
                    // HtmlCompressor registers this comment form as a preserve pattern.
                    // Restoration matches the placeholder text exactly, so it must come back
                    // unchanged.
                    buddy = string.Format("<!-- PROTECTED: {0} -->", buddy);
                    html = html.Replace(match.Value, buddy);
                }
                else
                {
                    html = html.Replace(match.Value, buddy);
                }

                _protects.Add(buddy, match.Value);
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
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                html = html.Replace(keys[i], _protects[keys[i]]);
            }

            // The saved prefix is put back in front only after every placeholder has been
            // restored.
            if (!string.IsNullOrEmpty(_beforeDocumentStart))
            {
                html = _beforeDocumentStart + html;
            }

            return html;
        }
    }
}
