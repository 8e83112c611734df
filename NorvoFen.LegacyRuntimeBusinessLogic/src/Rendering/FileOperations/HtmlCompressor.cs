/*
 * Compresses an HTML string by hiding script, preformatted and markup-sensitive blocks behind
 * placeholders with a ScriptProtector, running the HTML content compressor with those placeholders
 * preserved, then restoring the blocks. Inline JavaScript is optionally compressed afterwards,
 * once the original script text is back in place.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
    /// <summary>
    /// HTML compression and optional inline JavaScript compression
    /// </summary>
    internal static class HtmlCompressor
    {
        /// <summary>
        /// The same protector instance must protect and unprotect, since it holds the map from
        /// placeholder to original text. JavaScript compression runs after unprotect because until
        /// then the script bodies are placeholders.
        /// </summary>
        public static string Compress(string html, bool compressInlineJavaScript, Encoding encoding)
        {
            // Create our protector
            var protector = new ScriptProtector();

            // First, protect scripts
            html = protector.ProtectScripts(html);

            html = doTidy(html);

            // Do HTML compression
            html = coreDoHtmlCompress(html);

            // Now, unprotect the scripts
            html = protector.UnprotectScripts(html);

            // Now, do JavaScript compression
            if (compressInlineJavaScript)
            {
                html = compressInlineJavascripts(html, encoding);
            }
            return html;
        }

        private static string coreDoHtmlCompress(string html)
        {
            var htmlCompressor = new ZetaHtmlCompressor.HtmlContentCompressor();
            // This pattern matches the comment-wrapped placeholders ScriptProtector inserts, so
            // the compressor keeps them verbatim; the bare hex placeholders used for textarea and
            // pre blocks are not covered by it.
            htmlCompressor.AddPreservePattern
                (new Regex("<!-- PROTECTED: .*? -->", RegexOptions.Singleline | RegexOptions.IgnoreCase));

            string result = htmlCompressor.Compress(html);
            return result;
        }

        private static string compressInlineJavascripts(string html, Encoding encoding)
        {
            // Nothing to do without script blocks
            if (!html.Contains("<script"))
            {
                return html;
            }

            // Iterate through all JavaScript blocks
            var matches = Regex.Matches(html,
                @"(<script[^>]+javascript[^>]*>)(.*?)(</script>)",
                RegexOptions.Singleline | RegexOptions.Multiline | RegexOptions.IgnoreCase);

            // Only blocks whose opening tag has attributes containing "javascript" match, e.g.
            // <script type="text/javascript">; a bare <script> does not. Each block is swapped
            // through string.Replace on its whole text, so identical blocks are all rewritten on
            // the first hit.
            foreach (Match match in matches)
            {
                var gr = match.Groups[2];
                var innerHtml = gr.Value;

                // Do not compress an empty block
                if (string.IsNullOrEmpty(innerHtml))
                {
                    continue;
                }
                var compressedInner = CompressionHelper.CompressJavaScript(innerHtml, encoding);
                var combined = string.Format("{0}{1}{2}", match.Groups[1], compressedInner, match.Groups[3]);
                html = html.Replace(match.Value, combined);
            }

            return html;
        }

        private static string doTidy(string html)
        {
            return html;
        }
    }
}
