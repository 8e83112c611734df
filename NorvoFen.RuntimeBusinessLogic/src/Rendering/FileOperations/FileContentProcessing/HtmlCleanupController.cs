using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Html;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    /// <summary>
    /// Turns article HTML into XHTML-conformant fragments while keeping template and server script
    /// tags intact, and rewrites non-breaking spaces in stored articles.
    /// </summary>
    public sealed class HtmlCleanupController
    {
        private WebProject bbl;

        /// <summary>
        /// The content is wrapped in a full XHTML document so the SGML reader sees a complete page;
        /// the comment markers let the fragment be cut out again afterwards.
        /// </summary>
        private const string XhtmlHelperFrame = @"
            <!DOCTYPE html 
                PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN""
               ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd"">
            <html xmlns=""http://www.w3.org/1999/xhtml"">
                <body>
                    <!--CONTENTSTART-->{Content}<!--CONTENTEND-->
                </body>
            </html>
            ";

        /// <summary>
        /// Fallback used only when the plain markers are not found verbatim, for example when a
        /// cleanup step pads the comments with whitespace.
        /// </summary>
        private const string XhtmlExtractorPattern =
            @"<!--\s*CONTENTSTART\s*-->(.*?)<!--\s*CONTENTEND\s*-->";

        // Quick-scan fast-paths for the dominant marker shapes ("<!--CONTENTSTART-->" with
        // no internal whitespace). The regex above is still consulted as a fallback for any
        // whitespace-padded variant.
        private const string XhtmlExtractorPatternStartSimple = "<!--CONTENTSTART-->";
        private const string XhtmlExtractorPatternEndSimple = "<!--CONTENTEND-->";

        public HtmlCleanupController(WebProject project)
        {
            bbl = project;
        }

        /// <summary>
        /// Returns an empty string for null, empty, or a lone empty paragraph such as
        /// "&lt;p&gt;&amp;nbsp;&lt;/p&gt;" or "&lt;p&gt; &lt;/p&gt;"; any other text is returned
        /// trimmed.
        /// </summary>
        public static string CheckTrim(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            text = text.Trim();
            var testText = text.ToLowerInvariant();

            return testText == "<p>&nbsp;</p>"
                   || Regex.IsMatch(testText, @"^<p>\s*</p>$", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                   ? string.Empty
                   : text;
        }

        /// <summary>
        /// Rewrites "&lt;$" to "[$" and "$&gt;" to "$]" only when the first "$&gt;" does not come
        /// before the first "&lt;$". If the first closing tag precedes the first opening tag, or
        /// there is no closing tag at all (IndexOf gives -1), the content is returned unchanged.
        /// </summary>
        public static string MakeSafeNorvoFenScriptingTags(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            var pos = content.IndexOf("<$", System.StringComparison.Ordinal);
            if (pos >= 0)
            {
                var pos2 = content.IndexOf("$>", System.StringComparison.Ordinal);
                return pos2 < pos
                    ? content
                    : content.Replace("<$", "[$").Replace("$>", "$]");
            }
            return content;
        }

        public string PreserveServerTags(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            // Defaults to true, so escaped server tags are restored unless the global attribute
            // turns this off.
            var preserveServerTags = ConvertHelper.ToBoolean(bbl.AttributeManager.GetGlobalAttribute(
                "htmleditor_preserveservertags", string.Empty), true);

            if (preserveServerTags)
            {
                // Undoes the entity escaping that cleanup applies to "<$", "<?" and "<%" tags and
                // their closing forms, so they leave this class as raw tags.
                content = content.Replace("&lt;$", "<$");
                content = content.Replace("$&gt;", "$>");
                content = content.Replace("&lt;?", "<?");
                content = content.Replace("?&gt;", "?>");
                content = content.Replace("&lt;%", "<%");
                content = content.Replace("%&gt;", "%>");
            }

            return content;
        }

        /// <summary>
        /// Recommended way for using this class: Convert the HTML content to conform XHTML
        /// </summary>
        /// <param name="inputHtml">HTML input</param>
        /// <returns>actually cleaned up HTML output</returns>
        public string CheckMakeXHtmlConform(string inputHtml)
        {
            if (string.IsNullOrEmpty(inputHtml))
            {
                return inputHtml;
            }

            // only cleanup text if wanted
            var doHtmlCleanup = bbl.SettingsGeneral.CleanupArticleTextsHtml;
            // Server tags are restored even when cleanup is off, because the input may already
            // contain escaped tags.
            var cleaned = doHtmlCleanup ? doMakeXHtmlConform(inputHtml) : inputHtml;
            return PreserveServerTags(cleaned);
        }

        /// <summary>
        /// Wraps inline-only content in a paragraph. Empty HTML and content that already has a
        /// block element are returned unchanged.
        /// </summary>
        public static string EnsureAtLeastParagraphTag(string inputHtml)
        {
            if (string.IsNullOrEmpty(inputHtml) || ProducerHtmlHelper.IsHtmlEmpty(inputHtml))
            {
                return inputHtml;
            }

            return ProducerHtmlHelper.ContainsHtmlBlockElement(inputHtml)
                ? inputHtml
                : $"<p>{inputHtml}</p>";
        }

        private static string doMakeXHtmlConform(string inputHtml)
        {
            if (string.IsNullOrEmpty(inputHtml))
            {
                return inputHtml;
            }

            // Each call uses a new protector, because its key map must pair one ProtectScripts
            // call with its matching UnprotectScripts call.
            var sp = new ZpScriptProtector();

            // first replace all norvofen-scripts. '<!-- PROTECTED: ... -->'
            inputHtml = sp.ProtectScripts(inputHtml);

            // insert both into the skeleton and protect nbsps during the azure fixup
            var skeleton = XhtmlHelperFrame.Replace("{Content}", NbspProtector.ProtectNbsp(inputHtml));

            string xhtmlInput;
            // The SGML round trip and tidy are skipped when a complete script block is present;
            // the skeleton is then cut apart without being changed.
            var performSgmlRoundTrip = !containsScript(inputHtml);

            if (performSgmlRoundTrip)
            {
                // due to bugs in the library we have to convert to XML before we can use it ...  :(
                using var sgmlReader = new Sgml.SgmlReader
                    {DocType = "HTML", IgnoreDtd = true};

                using var xhtmlInputReader = new StringReader(skeleton);
                using var xhtmlOutputStringWriter = new StringWriter();
                using var xhtmlErrorLogWriter = new StringWriter();
                using var htmlToXhtmlConverter = new XmlTextWriter(xhtmlOutputStringWriter);

                sgmlReader.InputStream = xhtmlInputReader;
                sgmlReader.ErrorLog = xhtmlErrorLogWriter;

                // read sgml document
                sgmlReader.Read();

                // write the xml
                while (!sgmlReader.EOF)
                {
                    htmlToXhtmlConverter.WriteNode(sgmlReader, true);
                }

                htmlToXhtmlConverter.Flush();
                htmlToXhtmlConverter.Close();

                var sgmlErrorLogRead = xhtmlErrorLogWriter.ToString();
                if (!string.IsNullOrEmpty(sgmlErrorLogRead))
                {
                    // Conversion errors are only logged. The converted output is still used.
                    LogAndTraceHelper.LogWarn($"Errors while converting HTML to XHTML: {sgmlErrorLogRead}");
                }

                xhtmlInput = xhtmlOutputStringWriter.ToString();
            }
            else
            {
                xhtmlInput = skeleton;
            }

            // note: wenn der HTML-Output von Tidy gesäubert wird, wird der HTML-Code des
            // norvofen-Scripts wieder vernichtet. Stattdessen setzen wir vorher die
            // HTML-Kommentarmarkierungen später im Output um datt se wieder uffn plaz sind. imma
            if (performSgmlRoundTrip)
            {
                xhtmlInput = doCleanUp(xhtmlInput);
            }

            // cut output
            var start = xhtmlInput.IndexOf(XhtmlExtractorPatternStartSimple, System.StringComparison.Ordinal);
            var end = xhtmlInput.IndexOf(XhtmlExtractorPatternEndSimple, System.StringComparison.Ordinal);
            string xhtmlOutput;
            // If the markers are missing or out of order, the regex fallback runs. If that also
            // fails, the original input is returned without nbsp restoration, because the input
            // never held the nbsp placeholders.
            if (start >= 0 && end > start)
            {
                var contentStart = start + XhtmlExtractorPatternStartSimple.Length;
                var contentLength = end - contentStart;
                xhtmlOutput = NbspProtector.UnprotectNbsp(xhtmlInput.Substring(contentStart, contentLength));
            }
            else
            {
                var match = Regex.Match(
                    xhtmlInput,
                    XhtmlExtractorPattern,
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);

                xhtmlOutput = match.Success
                    ? NbspProtector.UnprotectNbsp(match.Groups[1].Value)
                    : inputHtml;
            }

            // now insert protectes and return
            return sp.UnprotectScripts(xhtmlOutput);
        }

        /// <summary>
        /// This check is not really accurate, but does the job. It is relatively fast, but
        /// not accurate (could e.g. detect scripts in comments).
        /// </summary>
        private static bool containsScript(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return false;
            }

            // Counts a script only when a closing tag appears after the first opening tag; an
            // unclosed "<script" counts as no script.
            var scriptStart = html.IndexOfNoCase("<script");
            if (scriptStart < 0)
            {
                return false;
            }

            return html.IndexOfNoCase("</script>") > scriptStart;
        }

        private static string doCleanUp(string html)
        {
            // In kommentare eingebettete scripts nicht tidyn (sonst gehen sie kaputt)
            var nsp = new JavaScriptProtector();
            var noComment = nsp.ProtectScripts(html);

            var useTidy = ConvertHelper.ToBoolean(
                System.Configuration.ConfigurationManager.AppSettings["allowHtmlTidy"],
                true);

            // When tidy is disabled the original html is passed on. It contains no placeholders,
            // so unprotecting it does nothing.
            string xhtmlInputPrepared = useTidy ? CoreHtmlCleanupController.Cleanup(noComment) : html;

            return nsp.UnprotectScripts(xhtmlInputPrepared);
        }

        /// <summary>
        /// Saves only those articles whose field values actually changed.
        /// </summary>
        public void ReplaceNbspInAllArticles()
        {
            var allStyles = bbl.ArticleManager.GetAllArticles(ArticleActiveMode.All);

            // we need an explicit HTML conversion here, to convert &nbsp; (13032005-1
            // changes), as the frontends would leave them unconverted (which would take half
            // of the point of this tool rendering moot.

            // replace all nbsps with real spaces
            foreach (var neArticle in allStyles)
            {
                var articleHasChanged = false;
                var neStyle = neArticle.GetStyle();

                if (neStyle != null)
                {
                    foreach (var fieldDefinition in neStyle.FieldDefinitions)
                    {
                        // Abwärtskompatibilität zu 3.x: nur denn ändern, wenn texteditor
                        if (fieldDefinition.IsHtmlFieldType)
                        {
                            var originalText = neArticle.Values[fieldDefinition.Name] as string;
                            if (!string.IsNullOrEmpty(originalText))
                            {
                                neArticle.Values[fieldDefinition.Name] = ReplaceNbsp(originalText);
                                // Compares the stored value again after writing it, so
                                // articleHasChanged is set only by a real replacement.
                                articleHasChanged = articleHasChanged || originalText != (string)neArticle.Values[fieldDefinition.Name];
                            }
                        }
                    }

                    // if the style has an HTML field (not only plain text boxes), the fields in question
                    // could have been truncated to simple text! For these cases, we have to
                    // check all fields
                    if (neStyle.FieldDefinitions.Any(fd => fd.IsHtmlFieldType))
                    {
                        // Keys are copied to an array because the loop writes to the dictionary
                        // while iterating it.
                        foreach (var key in neArticle.Values.Keys.ToArray())
                        {
                            if (neArticle.Values[key] is string fieldContent && !string.IsNullOrEmpty(fieldContent))
                            {
                                var newContent = ReplaceNbsp(fieldContent);
                                if (newContent != fieldContent)
                                {
                                    neArticle.Values[key] = newContent;
                                    articleHasChanged = true;
                                }
                            }
                        }
                    }
                }

                if (articleHasChanged)
                {
                    neArticle.Store();
                }
            }
        }

        /// <summary>
        /// Replaces the "&amp;nbsp;" entity with a plain space. A literal U+00A0 character is left
        /// as it is.
        /// </summary>
        public static string ReplaceNbsp(string text)
        {
            return string.IsNullOrEmpty(text)
                ? text
                : text.Replace("&nbsp;", " ");
        }
    }
}
