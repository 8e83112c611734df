/*
 * Minifies a whole HTML page. Blocks that must not change are first hidden behind ScriptProtector
 * placeholders. The page is then tidied, its body is merged back into the untouched surroundings,
 * and the compressor collapses the markup while keeping the placeholder comments. Finally the
 * blocks are restored. Inline JavaScript is compressed last, after restoration, because until then
 * the scripts are hidden. One ScriptProtector instance handles both calls, since it holds the
 * placeholder map.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using ZetaHtmlCompressor;
using ZetaHtmlTidy;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    internal static class HtmlCompressor
    {
        public static string Compress(string html, bool compressInlineJavaScript, Encoding encoding)
        {
            ScriptProtector protector = new ScriptProtector();
            
            html = protector.ProtectScripts(html);
            html = doTidy(html);
            html = coreDoHtmlCompress(html);
            html = protector.UnprotectScripts(html);

            if (compressInlineJavaScript)
            {
                html = compressInlineJavascripts(html, encoding);
            }

            return html;
        }

        private static string coreDoHtmlCompress(string html)
        {
            HtmlContentCompressor hyperCompressor = new HtmlContentCompressor();

            // Registers the "<!-- PROTECTED: ... -->" comments written by ScriptProtector as text
            // to preserve, so the blocks they stand for can be put back afterwards.
            hyperCompressor.AddPreservePattern(
                new Regex("<!-- PROTECTED: .*? -->", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                );

            string result = hyperCompressor.Compress(html);
            return result;
        }

        private static string compressInlineJavascripts(string html, Encoding encoding)
        {
            // A quick case-sensitive check avoids running the regex. The pattern itself ignores
            // case.
            if (html.Contains("<script"))
            {
                // Matches only script tags with at least one character after "<script" and
                // "javascript" somewhere in the opening tag, e.g. <script type="text/javascript">.
                // A bare "<script>" is not touched. Group 2 is the lazily captured body.
                MatchCollection mc = Regex.Matches(html,
                                                   "(<script[^>]+javascript[^>]*>)(.*?)(</script>)",
                                                   RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                foreach (Match match in mc)
                {
                    string js = match.Groups[2].Value;

                    if (!string.IsNullOrEmpty(js))
                    {
                        string r = string.Format("{0}{1}{2}",
                                                 match.Groups[1],
                                                 CompressionHelper.CompressJavaScript(js, encoding),
                                                 match.Groups[3]
                            );

                        // Replace swaps every identical copy of the matched block at once. Empty
                        // bodies are skipped.
                        html = html.Replace(match.Value, r);
                    }
                }
                return html;
            }
            return html;
        }

        private static string doTidy(string html)
        {
            string originalHtml = html;

            using (HtmlTidy tidy = new HtmlTidy())
            {
                // Tidy leaves URIs and empty paragraphs as they are and writes no doctype. When
                // Compress calls this, any doctype written as "<!DOCTYPE" is already hidden in a
                // placeholder.
                tidy.FixUri = false;
                tidy.DropEmptyParas = false;
                tidy.DoctypeMode = DoctypeMode.Omit;

                string tidied = tidy.CleanHtml(html);

                if (string.IsNullOrEmpty(tidied))
                {
                    return originalHtml;
                }

                string mergedHtml = mergeBody2IntoHtml1(originalHtml, tidied);

                return cleanupAfterTidy(mergedHtml);
            }
        }

        private static string mergeBody2IntoHtml1(string originalHtml, string modifiedHtml)
        {
            if (string.IsNullOrEmpty(originalHtml) && string.IsNullOrEmpty(modifiedHtml))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(originalHtml))
            {
                return modifiedHtml;
            }

            if (string.IsNullOrEmpty(modifiedHtml))
            {
                return originalHtml;
            }

            // Keeps the original text outside the body and takes the tidied body, from "<body" up
            // to but not including "</body". For original "<head>H</head><body>x</body>" and
            // tidied "<head>T</head><body><p>x</p></body>", the result is
            // "<head>H</head><body><p>x</p></body>". If either page lacks a body pair, the tidied
            // page is used whole.
            int s1 = originalHtml.IndexOf("<body", StringComparison.InvariantCultureIgnoreCase);
            int s2 = originalHtml.IndexOf("</body", StringComparison.InvariantCultureIgnoreCase);

            int m1 = modifiedHtml.IndexOf("<body", StringComparison.InvariantCultureIgnoreCase);
            int m2 = modifiedHtml.IndexOf("</body", StringComparison.InvariantCultureIgnoreCase);

            if (s1 >= 0 && s2 > s1 && m1 >= 0 && m2 > m1)
            {
                string result = originalHtml.Substring(0, s1) +
                                modifiedHtml.Substring(m1, m2 - m1) +
                                originalHtml.Substring(s2);

                return result;
            }

            return modifiedHtml;
        }

        private static string cleanupAfterTidy(string result)
        {
            // Removes a generator meta element, matched only when its content text is exactly the
            // one in this pattern.
            result = Regex.Replace(
                result,
                "<meta\\s*name\\s*=\"generator\"\\s*content\\s*=\\s*\"HTML Tidy for Windows \\(vers 1 September 2005\\), see www\\.w3\\.org\"\\s*/{0,1}>",
                string.Empty,
                RegexOptions.Multiline | RegexOptions.Singleline
                );

            return result;
        }
    }
}
