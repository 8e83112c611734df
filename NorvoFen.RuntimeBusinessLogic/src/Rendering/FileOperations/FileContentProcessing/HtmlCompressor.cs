/*
 * Runs optional compression stages over one HTML string in a fixed order: Tidy cleanup plus
 * whitespace compression inside script protection, then inline JavaScript minification, then
 * inline CSS minification. Each stage is switched on by its flag in HtmlCompressionInformation and
 * passes its output to the next. Script and style blocks are found with regular expressions, and
 * only their bodies are minified through CoreCompression.CompressionHelper.
 */
using System;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing.CoreCompression;
using ZetaHtmlCompressor;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    // The flat FileOperations.CompressionHelper (one namespace up) is the older engine's.
    using CompressionHelper = CoreCompression.CompressionHelper;

    internal static class HtmlCompressor
    {
        public static string Compress(HtmlCompressionInformation information, ILogTarget logTarget)
        {
            // Information must not be null. CompressionHelper.CompressHtml, the caller shown,
            // filters out null objects and empty Html first.
            var html = information.Html;
            if (information.CompressHtml)
            {
                // alle NorvoFen-Scripts skippen während wir HTMLtidy durchlaufen
                var noComment = new ScriptProtector();
                html = noComment.ProtectScripts(html);

                var xhtmlInputPrepared = doCleanupWithTidy(html);
                // Compression runs on Tidy's output. The preserve pattern in coreDoHtmlCompress
                // keeps comments of the "<!-- PROTECTED: ... -->" form intact through this step.
                html = coreDoHtmlCompress(xhtmlInputPrepared);
                html = noComment.UnprotectScripts(html);
            }

            if (information.CompressInlineJavaScript)
            {
                html = compressInlineJavaScript(html, information.Encoding, logTarget);
            }

            return information.CompressInlineCss
                ? compressInlineCss(html)
                : html;
        }

        private static string doCleanupWithTidy(string html)
        {
            // The stored allowHtmlTidy value defaults to true when it is absent. Setting it to
            // false passes the HTML unchanged to the compressor.
            var useTidy = ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("allowHtmlTidy", true));
            if (useTidy)
            {
                // Both log lines include the full HTML, so log volume grows with page size.
                LogAndTraceHelper.LogInfo($"About to call 'doTidy' with HTML=„{html}“.");

                var result = CoreHtmlCleanupController.Cleanup(html);
                LogAndTraceHelper.LogInfo($"Finished call to 'doTidy' with HTML=„{html}“. Result is „{result}“.");

                return result;
            }
            else
            {
                LogAndTraceHelper.LogInfo("Skipping HTML Tidy usage, because it is disabled by configuration setting.");
                return html;
            }
        }

        private static string coreDoHtmlCompress(string html)
        {
            var compressor = new HtmlContentCompressor();
            // The pattern is lazy and Singleline, so each placeholder comment is kept on its own,
            // even when it spans lines.
            compressor.AddPreservePattern(new Regex("<!-- PROTECTED: .*? -->", RegexOptions.IgnoreCase | RegexOptions.Singleline));
            return compressor.Compress(html);
        }

        private static string compressInlineJavaScript(string html, System.Text.Encoding encoding, ILogTarget logTarget)
        {
            // DO NOT use auto-conversion (could seldom cause ExecutionEngineExceptions)
            if (!html.Contains("<script"))
            {
                // This quick check is case-sensitive, so HTML with only upper-case <SCRIPT tags is
                // returned unchanged, even though the regex below ignores case.
                return html;
            }

            // Kompriemere JavaScriptblöcke
            const string scriptRegex = "(<script[^>]*>)(.*?)(</script>)";
            // The groups are the opening tag, the lazy body up to the first closing tag, and the
            // closing tag. For example, <script type="x">var a = 1;</script> gives the body "var a
            // = 1;", and only that body is minified.
            var matches = Regex.Matches(html, scriptRegex,
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

            // sometimes occured an exception here, so the entire process failed!
            foreach (Match match in matches)
            {
                var oldBlock = match.Groups[2].Value;

                // skip empty script blocks. an <script f="abc" /> is detected as match, too.
                if (string.IsNullOrEmpty(oldBlock) || isCDataSection(oldBlock))
                {
                    continue;
                }

                var newBlock = $"{match.Groups[1]}{CompressionHelper.CompressJavaScript(oldBlock, encoding, logTarget)}{match.Groups[3]}";
                // Replace swaps every occurrence of the matched text, so identical script blocks
                // are all rewritten by the first match, and later equal matches find nothing left
                // to replace.
                html = html.Replace(match.Value, newBlock);
            }

            return html;
        }

        /// <summary>
        /// Blocks that contain a CDATA opener are left as they are.
        /// </summary>
        private static bool isCDataSection(string javaScript)
        {
            return javaScript.Contains("<![CDATA[");
        }

        private static string compressInlineCss(string html)
        {
            if (!html.Contains("<style"))
            {
                return html;
            }

            // Kompriemere CSS-Blöcke
            const string cssRegex = "(<style[^>]*>)(.*?)(</style>)";
            var matches = Regex.Matches(html, cssRegex,
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                var oldBlock = match.Groups[2].Value;

                // skip empty style blocks. Is detected as match, too.
                if (string.IsNullOrEmpty(oldBlock))
                {
                    continue;
                }

                // Same grouping as the script pass: only the text between <style...> and </style>
                // goes through the YUI CSS compressor.
                var newBlock = $"{match.Groups[1]}{CompressionHelper.CompressCss(oldBlock)}{match.Groups[3]}";

                html = html.Replace(match.Value, newBlock);
            }

            return html;
        }
    }
}
