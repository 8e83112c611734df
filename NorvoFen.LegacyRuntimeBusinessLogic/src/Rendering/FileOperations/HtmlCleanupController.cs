/*
 * Cleans article HTML for a web project. CheckMakeXHtmlConform reads the project's XHTML and
 * cleanup settings and wraps the fragment in an XHTML frame with marker comments. It can then pass
 * the frame through an SGML reader and a shared XHtmlCleaner. Finally it cuts the fragment back
 * out between the markers and restores escaped server tags. CleanupAllArticles and
 * ReplaceNbspInAllArticles apply this, or the nbsp replacement, to all articles, active or
 * inactive. Each stores only the articles whose text changed.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Sgml;
using ZetaHtmlCleanup;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
	public sealed class HtmlCleanupController
	{
		#region Constants

		/// <summary>
		/// The marker comments let doMakeXHtmlConform find the fragment again after the whole frame
		/// has been rewritten.
		/// </summary>
		private const string XhtmlHelperFrame =
			@"
			<!DOCTYPE html 
				PUBLIC ""-//W3C//DTD XHTML 1.0 Strict//EN""
			   ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd"">
			<html xmlns=""http://www.w3.org/1999/xhtml"">
				<body>
					<!--CONTENTSTART-->{Content}<!--CONTENTEND-->
				</body>
			</html>
			";

		private const string XhtmlExtractorPattern =
			@"<!--\s*CONTENTSTART\s*-->(.*?)<!--\s*CONTENTEND\s*-->";

		/// <summary>
		/// Created on the first cleanup and then shared by all instances of this class.
		/// </summary>
		private static XHtmlCleaner _tidy;

		#endregion Constants

		#region Fields

		private readonly WebProject _webProject;

		#endregion Fields


		#region Constructors (1)

		public HtmlCleanupController(WebProject webProject)
		{
			_webProject = webProject;
		}

		#endregion Constructors


		#region Functions

		public string CheckTrim(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			else
			{
				text = text.Trim();
				// Only an exact, case-insensitive "<p>&nbsp;</p>" counts as empty. A paragraph
				// holding a plain space does not.
				if ((text.ToLowerInvariant() == "<p>&nbsp;</p>"))
				{
					return string.Empty;
				}
				else
				{
					return text;
				}
			}
		}

		/// <summary>
		/// Only when the first "$&gt;" lies after the first "&lt;$" are all such delimiters turned
		/// into square-bracket form. For example, "&lt;$x$&gt;" becomes "[$x$]", while "a $&gt; b
		/// &lt;$" is left alone.
		/// </summary>
		public static string MakeSafeNorvoFenScriptingTags(string content)
		{
			var result = content;
			if (!string.IsNullOrEmpty(result))
			{
				if (result.IndexOf("<$", StringComparison.Ordinal) >= 0)
				{
					if (result.IndexOf("$>", StringComparison.Ordinal) > result.IndexOf("<$", StringComparison.Ordinal))
					{
						result = result.Replace("<$", "[$");
						result = result.Replace("$>", "$]");
					}

				}
			}

			return result;
		}

		public string PreserveServerTags(string content)
		{
			var result = content;
			if (!string.IsNullOrEmpty(result))
			{
				// The global attribute is converted with true as the default passed to
				// ConvertHelper.
				string propVal = _webProject.AttributeManager.LookupGlobalAttributeValue("htmleditor_preserveservertags");
				var preserveServerTags = ConvertHelper.ToBoolean(propVal, true);

				if (preserveServerTags)
				{
					// Undoes HTML escaping of the "<$ $>", "<? ?>" and "<% %>" delimiters, for
					// example turning "&lt;%= x %&gt;" back into "<%= x %>".
					result = result.Replace("&lt;$", "<$");
					result = result.Replace("$&gt;", "$>");

					result = result.Replace("&lt;?", "<?");
					result = result.Replace("?&gt;", "?>");

					result = result.Replace("&lt;%", "<%");
					result = result.Replace("%&gt;", "%>");
				}
			}

			return result;
		}

		public string CheckMakeXHtmlConform(string inputHtml)
		{
			if (string.IsNullOrEmpty(inputHtml))
				return inputHtml;

			var xhtml = _webProject.SettingsGeneral.MakeArticlesXHtmlConform;
			var cleanup = _webProject.SettingsGeneral.CleanupArticleTextsHtml;

			// Server tags are restored in both branches, so escaped delimiters are unescaped even
			// when neither setting is on.
			if (xhtml || cleanup)
				return PreserveServerTags(doMakeXHtmlConform(inputHtml, xhtml, cleanup));
			else
				return PreserveServerTags(inputHtml);
		}

		public string EnsureAtLeastParagraphTag(string inputHtml)
		{
			if (string.IsNullOrEmpty(inputHtml) || ProducerHtmlHelper.IsHtmlEmpty(inputHtml))
			{
				return inputHtml;
			}
			else if(!inputHtml.Contains("<"))
			{
				return string.Format("<p>{0}</p>", inputHtml);
			}
			else
			{
				return inputHtml;
			}
		}

		private static string doMakeXHtmlConform(string inputHtml, bool xhtml, bool cleanup)
		{
			if (string.IsNullOrEmpty(inputHtml))
				return inputHtml;

			//werkzeug: Sgml-Parser needs an outer element to work use a template
			var html = XhtmlHelperFrame.Replace("{Content}", inputHtml);

		    string outputHtml;

            // When a script block is present, both the SGML pass and the cleanup are skipped; the
            // frame is only added and cut out again.
            var jsScript = containsScript(inputHtml);

			if (xhtml && jsScript == false)
			{
				//first do the basic work because we need unescaped tags for the following cruising
				using (var reader = new SgmlReader())
				{
					reader.DocType = "HTML";

					using (var sr = new StringReader(html))
					using (var sw = new StringWriter())
					using (var errWriter = new StringWriter())
					using (var xw = new XmlTextWriter(sw))
					{
						reader.InputStream = sr;
						reader.ErrorLog = errWriter;
						// The first Read positions the reader. Each WriteNode call copies one node
						// with its children and moves the reader past it.
						reader.Read();

						while (!reader.EOF)
						{
							xw.WriteNode(reader, true);
						}

						xw.Flush();
						xw.Close();

						var errorsDuringTranslation = errWriter.ToString();
						if (!string.IsNullOrEmpty(errorsDuringTranslation))
							LogCentral.Current.LogWarn(
								string.Format(
									"Errors while converting HTML to XHTML: {0}",
									errorsDuringTranslation
									)
								);

						outputHtml = sw.ToString();
					}
				}
			}
			else
			{
				outputHtml = html;
			}

			//do cleanup after preliminary xhtml
			if (cleanup)
			{
			    if (!jsScript)
			    {
			        outputHtml = doCleanUp(xhtml, outputHtml);
			    }
			}

			//extract content
			var matches = Regex.Match(
				outputHtml,
				XhtmlExtractorPattern,
				RegexOptions.IgnoreCase | RegexOptions.Singleline
				);

			// If the markers did not survive, the untouched input is returned rather than the
			// whole frame.
			if (!matches.Success)
				return inputHtml;

			return matches.Groups[1].Value;
		}

	    private static bool containsScript(string html)
	    {
	        if (string.IsNullOrEmpty(html))
	        {
	            return false;
	        }
	        else
	        {
	            int start = html.IndexOf("<script", StringComparison.InvariantCultureIgnoreCase);
	            if (start < 0)
	            {
	                return false;
	            }
	            else
	            {
	                int end = html.IndexOf("</script>", StringComparison.InvariantCultureIgnoreCase);
                    // True only when the first "</script>" comes after the first "<script". A lone
                    // closing tag, or one before the opening tag, gives false.
                    return end > start;
                }
            }
	    }

	    private static string doCleanUp(bool xhtml, string html)
		{
		    if (_tidy == null) _tidy = new XHtmlCleaner();

            // Script blocks are swapped for comment placeholders before the cleaner runs, and
            // restored in its output afterwards.
            var protector = new JavaScriptProtector();
            var html2 = protector.ProtectScripts(html);
            var html3 = _tidy.MakeXHtmlConform(xhtml, html2);
            var html4 = protector.UnprotectScripts(html3);

            return html4;
		}
		
		public void CleanupAllArticles()
		{
			var allArticles = _webProject.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
			if (allArticles != null)
			{
				foreach (WebArticle article in allArticles)
				{
					var articleChanged = false;
					WebArticleStyle style;
					string html;

					// Article Name
					style = article.GetStyle(Webbing.Styles.WebStyleLookupKind.Bubble);
					html = article.Name;
					article.Name = CheckMakeXHtmlConform(html);
					// The string comparison is by content, so an article counts as changed only if
					// its text differs.
					articleChanged |= (html != article.Name);

					// Article HTML fields
					foreach (Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase item in style.FieldDefinitions)
					{
						if(item.IsHtmlFieldType)
						{
							html = article.Values[item.Name] as string;
							article.Values[item.Name] = CheckMakeXHtmlConform(html);
							articleChanged |= (html != (article.Values[item.Name] as string));
						}
					}

					// Store Back
					if (articleChanged) article.Store();
				}
			}
		}
		
		public void ReplaceNbspInAllArticles()
		{
			var allArticles = _webProject.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
			if (allArticles != null)
			{
				foreach (WebArticle article in allArticles)
				{
					var articleChanged = false;
					WebArticleStyle style;
					string html;

					// Article HTML fields
					style = article.GetStyle(Webbing.Styles.WebStyleLookupKind.Bubble);
					foreach (Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase item in style.FieldDefinitions)
					{
						if (item.IsHtmlFieldType)
						{
							html = article.Values[item.Name] as string;
							article.Values[item.Name] = ReplaceNbsp(html);
							articleChanged |= (html != (article.Values[item.Name] as string));
						}
					}

					// Store Back
					if (articleChanged) article.Store();
				}
			}
		}

		public static string ReplaceNbsp(string text)
		{
		    if (string.IsNullOrEmpty(text))
			    return text;

		    // Only the exact lowercase entity is replaced; "&NBSP;" or "&#160;" stays as it is.
		    return text.Replace("&nbsp;", " ");
		}
		#endregion Functions
	}
}
