/*
 * Prepares article HTML for storage and output. It trims empty paragraphs, turns entity-escaped
 * server tags back into raw tags, wraps plain text in a paragraph and, when the project settings
 * ask for it, converts fragments to XHTML or cleans them. Conversion wraps the fragment in a full
 * XHTML page between two marker comments, runs it through SgmlReader and the shared XHtmlCleaner,
 * then cuts the content back out between the markers. Two batch methods apply this to every
 * article, covering each HTML field of the article's style, and store only articles whose text
 * changed.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using ZetaHtmlCleanup;
using NorvoFen.RuntimeBase.Html;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    public sealed class HtmlCleanupController
    {
        /// <summary>
        /// The marker comments let the fragment be found again after the whole page has been
        /// rewritten. {Content} is replaced literally.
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
        /// The match is lazy and uses Singleline at the call, so the capture spans line breaks and
        /// stops at the first end marker.
        /// </summary>
        private const string XhtmlExtractorPattern = "<!--\\s*CONTENTSTART\\s*-->(.*?)<!--\\s*CONTENTEND\\s*-->";

        /// <summary>
        /// Created on first use, then shared by every instance and every call.
        /// </summary>
        private static XHtmlCleaner _tidy;
        private readonly WebProject _webProject;

        public HtmlCleanupController(WebProject webProject)
        {
            _webProject = webProject;
        }

        public string CheckTrim(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            text = text.Trim();

            // The comparison runs after trimming and ignores case, so "  <P>&NBSP;</P>" also
            // yields an empty string.
            if (text.ToLowerInvariant() == "<p>&nbsp;</p>")
            {
                return string.Empty;
            }

            return text;
        }

        public static string MakeSafeNorvoFenScriptingTags(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            // Rewrites only when a "<$" is found and the first "$>" comes after it. Every
            // occurrence of both is then swapped, so "a <$x$> b" becomes "a [$x$] b". A "$>"
            // before the first "<$", or no "$>" at all, leaves the text unchanged.
            int idx = content.IndexOf("<$", StringComparison.Ordinal);
            if (idx >= 0)
            {
                int idx2 = content.IndexOf("$>", StringComparison.Ordinal);

                if (idx2 <= idx)
                {
                    return content;
                }

                return content.Replace("<$", "[$").Replace("$>", "$]");
            }

            return content;
        }

        public string PreserveServerTags(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            // The project-wide attribute is read on every call and converted with
            // ConvertHelper.ToBoolean, with true as its second argument.
            string s = _webProject.AttributeManager.LookupGlobalAttributeValue("htmleditor_preserveservertags");
            bool preserve = ConvertHelper.ToBoolean(s, true);

            if (preserve)
            {
                // Undoes entity escaping for the three server-tag delimiters, so "&lt;%= x %&gt;"
                // becomes "<%= x %>".
                content = content.Replace("&lt;$", "<$");
                content = content.Replace("$&gt;", "$>");

                content = content.Replace("&lt;?", "<?");
                content = content.Replace("?&gt;", "?>");

                content = content.Replace("&lt;%", "<%");
                content = content.Replace("%&gt;", "%>");
            }

            return content;
        }

        public string CheckMakeXHtmlConform(string inputHtml)
        {
            if (string.IsNullOrEmpty(inputHtml))
            {
                return inputHtml;
            }

            bool xhtml = _webProject.SettingsGeneral.MakeArticlesXHtmlConform;
            bool cleanup = _webProject.SettingsGeneral.CleanupArticleTextsHtml;

            // Either setting triggers the shared conversion routine, which checks each flag on its
            // own. Server tags are restored on both paths.
            if (xhtml || cleanup)
            {
                return
                    PreserveServerTags(
                        doMakeXHtmlConform(
                            inputHtml,
                            xhtml,
                            cleanup
                            )
                        );
            }
            return PreserveServerTags(inputHtml);
        }

        public string EnsureAtLeastParagraphTag(string inputHtml)
        {
            if (string.IsNullOrEmpty(inputHtml) || ProducerHtmlHelper.IsHtmlEmpty(inputHtml))
            {
                return inputHtml;
            }

            // Any "<" counts as markup, so "Hello" becomes "<p>Hello</p>" but "a < b" is left
            // alone.
            if (!inputHtml.Contains("<"))
            {
                return string.Format("<p>{0}</p>", inputHtml);
            }

            return inputHtml;
        }

        private static string doMakeXHtmlConform(string inputHtml, bool xhtml, bool cleanup)
        {
            if (string.IsNullOrEmpty(inputHtml))
            {
                return inputHtml;
            }

            string input2 = XhtmlHelperFrame.Replace("{Content}", inputHtml);
            string output;

            // Fragments holding a complete script element skip both the SGML conversion and the
            // cleanup. Only the marker extraction runs on them.
            bool containsScript1 = containsScript(inputHtml);

            if (xhtml && containsScript1 == false)
            {
                using (var sgmlReader = new Sgml.SgmlReader())
                {
                    // SgmlReader parses the framed page as HTML and XmlTextWriter writes it back
                    // out as XML. Parse problems go to the error writer and are only logged as a
                    // warning.
                    sgmlReader.DocType = "HTML";

                    using (var sr1 = new StringReader(input2))
                    using (var sw = new StringWriter())
                    using (StringWriter error = new StringWriter())
                    using (var xw = new XmlTextWriter(sw))
                    {
                        sgmlReader.InputStream = sr1;
                        sgmlReader.ErrorLog = error;

                        // The first Read positions the reader on its first node. WriteNode with
                        // true copies that node with its subtree and moves past it, so the loop
                        // ends at EOF.
                        sgmlReader.Read();

                        while (!sgmlReader.EOF)
                        {
                            xw.WriteNode(sgmlReader, true);
                        }

                        xw.Flush();
                        xw.Close();

                        string err = error.ToString();

                        if (!string.IsNullOrEmpty(err))
                        {
                            LogCentral.Current.LogWarn(string.Format("Errors while converting HTML to XHTML: {0}", err));
                        }

                        output = sw.ToString();
                    }
                }
            }
            else
            {
                output = input2;
            }

            if (cleanup)
            {
                if (!containsScript1)
                {
                    output = doCleanUp(xhtml, output);
                }
            }
            {
                // If the markers are no longer found, the original input is returned unchanged.
                Match m = Regex.Match(output, XhtmlExtractorPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                if (!m.Success)
                {
                    return inputHtml;
                }

                return m.Groups[1].Value;
            }
        }

        private static bool containsScript(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return false;
            }

            // True only when "<script" appears and the first "</script>" starts after it, both
            // searched case-insensitively. An unclosed script tag counts as no script.
            int idx = html.IndexOf("<script", StringComparison.InvariantCultureIgnoreCase);

            if (idx < 0)
            {
                return false;
            }

            int endIdx = html.IndexOf("</script>", StringComparison.InvariantCultureIgnoreCase);

            return endIdx > idx;
        }

        private static string doCleanUp(bool xhtml, string html)
        {
            if (_tidy == null)
            {
                _tidy = new XHtmlCleaner();
            }

            // A new protector per call holds the GUID placeholders, so the same instance must wrap
            // the cleaner call on both sides.
            JavaScriptProtector jsProtector = new JavaScriptProtector();

            string stuffProtected = jsProtector.ProtectScripts(html);

            string tidyCleaned = _tidy.MakeXHtmlConform(xhtml, stuffProtected);

            string stuffProtectedBack = jsProtector.UnprotectScripts(tidyCleaned);

            return stuffProtectedBack;
        }

        public void CleanupAllArticles()
        {
            // Covers active and inactive articles. A null list does nothing.
            var all = _webProject.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);

            if (all != null)
            {
                foreach (var art in all)
                {
                    bool changed = false;

                    // Fields come from the style resolved with WebStyleLookupKind.Bubble, and only
                    // those flagged as HTML types are processed.
                    WebArticleStyle style = art.GetStyle(WebStyleLookupKind.Bubble);

                    string name1 = art.Name;
                    art.Name = CheckMakeXHtmlConform(name1);

                    // Changes are tracked by comparing strings before and after. The article is
                    // stored once, and only if its name or any HTML field differs.
                    changed |= name1 != art.Name;

                    foreach (WebStyleFieldDefinitionBase fieldDef in style.FieldDefinitions)
                    {
                        if (fieldDef.IsHtmlFieldType)
                        {
                            string content = art.Values[fieldDef.Name] as string;
                            art.Values[fieldDef.Name] = CheckMakeXHtmlConform(content);

                            changed |= content != (art.Values[fieldDef.Name] as string);
                        }
                    }

                    if (changed)
                    {
                        art.Store();
                    }
                }
            }
        }

        public void ReplaceNbspInAllArticles()
        {
            var all = _webProject.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);

            if (all != null)
            {
                foreach (var art in all)
                {
                    bool changed = false;
                    WebArticleStyle style = art.GetStyle(WebStyleLookupKind.Bubble);

                    foreach (WebStyleFieldDefinitionBase fieldDef in style.FieldDefinitions)
                    {
                        if (fieldDef.IsHtmlFieldType)
                        {
                            string content = art.Values[fieldDef.Name] as string;
                            art.Values[fieldDef.Name] = ReplaceNbsp(content);

                            changed |= content != (art.Values[fieldDef.Name] as string);
                        }
                    }

                    if (changed)
                    {
                        art.Store();
                    }
                }
            }
        }

        /// <summary>
        /// Only the exact lowercase entity is replaced, ordinally, so "a&amp;nbsp;b" becomes "a b"
        /// while "&amp;NBSP;" stays.
        /// </summary>
        public static string ReplaceNbsp(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            text = text.Replace("&nbsp;", " ");
            return text;
        }
    }
}
