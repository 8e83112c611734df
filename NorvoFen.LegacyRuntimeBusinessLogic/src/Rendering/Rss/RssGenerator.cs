/*
 * Builds an RSS 2.0 feed from a web project's articles and writes it to the feed file. CreateRss
 * forces absolute URLs on the shared engine and calls generateRssDocument. That method picks
 * articles by their RSS flag according to the project option, sorts them newest first, and filters
 * them by area and the inherited rss_allow attribute. It then caps them at rss_max_items and
 * renders each article's body. To render, renderArticle runs a one-cell area grid through a
 * RenderDispatcher, with this class as the IRenderEnvironment. The engine's URL flag and plug-in
 * are swapped only for the duration and restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using RssToolkit.Rss;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss
{
	/// <summary>
	/// Rss 文档生成器类。
	/// </summary>
	public class RssGenerator : RssGeneratorBase, IRenderEnvironment
	{
		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="host"></param>
		/// <param name="webProject">网页项目对象。</param>
		/// <param name="scopePage">生成 Rss 页面对象。</param>
		/// <param name="storeInformation">存储信息。</param>
		/// <param name="templateProject">模板项目对象。</param>
		/// <param name="renderGui"></param>
		/// <param name="engine"></param>
		/// <param name="context"></param>
		/// <param name="inputOutputContexts"></param>
		public RssGenerator(IRuntimeBusinessLogicHost host, WebProject webProject,
			WebPage scopePage, StoreInformation storeInformation,
			TemplateProject templateProject, IRenderGui renderGui,
			RenderEngine engine, RenderingContext context,
			IRenderingInputOutputContexts inputOutputContexts)
			: base(webProject, scopePage, storeInformation, templateProject)
		{

			_host = host;
			_renderGui = renderGui;
			_context = context;
			_inputOutputContexts = inputOutputContexts;
			_engine = engine;
		}

		private readonly RenderingContext _context;
		private readonly RenderEngine _engine;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly IRenderingInputOutputContexts _inputOutputContexts;
		private readonly IRenderGui _renderGui;

		/// <summary>
		/// True when the supplied context is not empty; renderArticle uses this to choose between
		/// passing a clone of the context and passing default.
		/// </summary>
		private bool hasRenderingContext
		{
			get { return !(_context.IsEmpty); }
		}

		#region IRenderEnvironment Members

		/// <summary>
		/// Reads and writes the engine's own plug-in, so a change here is seen by everything
		/// sharing that engine; renderArticle uses this to install its interpreter temporarily.
		/// </summary>
		IRenderPlugIn IRenderEnvironment.PlugIn
		{
			get { return (_engine.PlugIn); }
			set { _engine.PlugIn = value; }
		}

		RenderPage IRenderEnvironment.Page
		{
			get
			{
				// Each read builds a new in-memory page named "dummy" that does not cache page
				// items. Its folder comes from ScopePage ("/" when there is none). Its project
				// folder is the current page item's, or the first active, visible project folder
				// when there is no current item.
				WebPageItem pageItem = _context.CurrentPageItem;
				var dummyPage = new WebPage(WebProject.PageManager)
				{
					IsTemporaryInMemoryOnly = true,
					FolderName = ((ScopePage == null) ? "/" : (ScopePage.FolderName)),
					FileName = "dummy",
					DontCachePageItems = true,
					ProjectFolder =
						((pageItem == null)
						? WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible)
						: (pageItem.Page.ProjectFolder))
				};
				var result = new RenderPage(_host, _engine, dummyPage,
					WebProject.SettingsTemplateLink.PrimaryTemplateLink, _inputOutputContexts, _engine.Log, StoreInformation);
				return result;
			}
		}

		RenderEngine IRenderEnvironment.Engine
		{
			get { return (_engine); }
		}

		RenderDispatcher IRenderEnvironment.Dispatcher
		{
			// Accessing this always throws; renderArticle gives the child dispatcher the page
			// instead, so it does not read this.
			get { throw new NotImplementedException("The render dispatcher cannot be accessed from within the RSS generator."); }
		}

		/// <summary>
		/// Log output goes to the render GUI rather than to the engine's log.
		/// </summary>
		ILogTarget IRenderEnvironment.Log
		{
			get { return (_renderGui); }
		}

		WebPage IRenderEnvironment.WebPage
		{
			get { return (null); }
		}

		WebProject IRenderEnvironment.WebProject
		{
			get { return (WebProject); }
		}

		/// <summary>
		/// Resolved from the primary template link on every read, not from the template project
		/// given to the constructor.
		/// </summary>
		TemplateProject IRenderEnvironment.TemplateProject
		{
			get { return (WebProject.SettingsTemplateLink.PrimaryTemplateLink.GetTemplateProject()); }
		}

		#endregion

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Zeta.VoyagerLibrary.Common.DebugSupport.AssertHelper.Assert(System.Boolean,System.String,System.String)")]
		private string generateRssDocument()
		{
			// A project set not to produce a feed yields null, which CreateRss treats as nothing
			// to write.
			if (WebProject.SettingsGeneral.RssGenerationOption == ProjectRssGenerationOption.DoNotGenerateRssFeed)
				return null;

			var rootDocument = new RssDocument();
			// A single timestamp feeds both PubDate and LastBuildDate, so the two always match.
			DateTime now = DateTime.Now;

			rootDocument.Channel = new RssChannel();
			rootDocument.Version = "2.0";
			rootDocument.Channel.Title = GetRssFeedName();
			rootDocument.Channel.PubDate = RssXmlHelper.ToRfc822(now);
			rootDocument.Channel.LastBuildDate = RssXmlHelper.ToRfc822(now);
			// Reads rss_description, with web_name_slogan passed as the fallback attribute name.
			rootDocument.Channel.Description = IntelligentGetAttributeValueOrAFallBackAttributeValue("rss_description", "web_name_slogan");
			rootDocument.Channel.Link = WebProject.SettingsGeneral.WwwAddress;
			WebArticleTypedCollection articles;
			// The last argument to GetAllArticlesWithRssFlag is false for the "all except marked"
			// option and true for "none except marked"; any other option value throws.
			switch (WebProject.SettingsGeneral.RssGenerationOption)
			{
				case ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles:
					articles =
						new WebArticleTypedCollection(WebProject.PageItemManager.GetAllArticlesWithRssFlag(
							ScopePage, PageItemRetrieveActiveMode.OnlyActive, false));
					break;
				case ProjectRssGenerationOption.GenerateRssFeedForNoItemsExceptTheMarkedArticles:
					articles =
						new WebArticleTypedCollection(WebProject.PageItemManager.GetAllArticlesWithRssFlag(
							ScopePage, PageItemRetrieveActiveMode.OnlyActive, true));
					break;
				default:
					throw new Exception(string.Format("Invalid RSS generation option '{0}'.",
						WebProject.SettingsGeneral.RssGenerationOption));
			}

			// Orders by ModifyDate descending; equal dates fall back to descending ID, so two
			// articles with the same date and IDs 7 and 12 come out as 12, then 7.
			articles.Sort(
				(a, b) =>
					{
						int cmp = -(a.ModifyDate.CompareTo(b.ModifyDate));
						if (cmp != 0)
						{
							return (cmp);
						}
						return (-(a.ID.CompareTo(b.ID)));
					});

			// 50 is passed as the default for rss_max_items.
			int maxItems = ConvertHelper.ToInt32(IntelligentGetAttributeValue("rss_max_items"), 50);
			var validArticles = new WebArticleTypedCollection();
			for (int pos = 0; pos < articles.Count; pos++)
			{
				// At positions 0, 10, 20 and so on, the GUI gets a chance to stop a long run.
				if (((pos) % 10) == 0)
				{
					_renderGui.CheckAsyncStopProcessing();
				}

				WebArticle article = articles[pos];
				if (IsArticleSuitableForRss(article))
				{
					validArticles.Add(article);
				}
				// Only suitable articles count toward the cap, so more than maxItems articles may
				// be examined before the loop stops.
				if (validArticles.Count >= maxItems)
				{
					break;
				}
			}

			// With no suitable article the result is null, so CreateRss writes no file instead of
			// an empty feed.
			if (validArticles.Count <= 0)
			{
				return null;
			}

			rootDocument.Channel.Items = new List<RssItem>();
			int loopCounter = 0;
			foreach (WebArticle article in validArticles)
			{
				if (((loopCounter) % 10) == 0)
				{
					_renderGui.CheckAsyncStopProcessing();
				}

				// The cleaned URL serves as both the item's guid and its link.
				string articleUrlAbsolute = PreviewManager.RemoveInlineEditingPlaceholders(
					getFullUrl(article),
					false);
				string articleTextAbsolute = PreviewManager.RemoveInlineEditingPlaceholders(
					getFullText(article),
					false);

				var rssItem = new RssItem();
				rssItem.Guid = new RssGuid();
				rssItem.Guid.Text = articleUrlAbsolute;
				rssItem.PubDate = RssXmlHelper.ToRfc822(article.ModifyDate);
				// HTML tags are stripped from the name first; checkGetNonEmptyTitle replaces a
				// blank result.
				rssItem.Title = checkGetNonEmptyTitle(article, ProducerStringHelper.StripHtmlTags(article.Name));
				rssItem.Description = articleTextAbsolute;
				rssItem.Link = articleUrlAbsolute;
				rootDocument.Channel.Items.Add(rssItem);
				loopCounter++;
			}

			return (rootDocument.ToXml(DocumentType.Rss));
		}

		/// <summary>
		/// Returns the trimmed title, e.g. "  News " gives "News"; a null, empty or whitespace-only
		/// title is replaced by the resource text formatted with the article's ID.
		/// </summary>
		private static string checkGetNonEmptyTitle(WebPageItem article, string title)
		{
			if ((!(string.IsNullOrEmpty(title))) && (title.Trim().Length > 0))
			{
				return (title.Trim());
			}
			return (string.Format(Resources.RssEmptyArticleTitle, article.ID));
		}

		/// <summary>
		/// Returns null when the article is null, has no area name, or its area is not among the
		/// primary template project's areas for the article's page.
		/// </summary>
		private static WebPageAreaInfo getAreaInfo(WebPageItem article)
		{
			if ((article == null) || string.IsNullOrEmpty(article.AreaName))
			{
				return (null);
			}

			WebPageAreaInfoCollection areaInfos = article.WebProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(
				article.Page);
			WebPageAreaInfo areaInfo;
			if (!areaInfos.AreaInfos.TryGetValue(article.AreaName, out areaInfo))
			{
				return (null);
			}

			return (areaInfo);
		}

		/// <summary>
		/// An article is rejected by its area only when the area is known and disallows feeds.
		/// Otherwise the inherited rss_allow value decides: empty or missing means allowed,
		/// anything else is converted to a boolean.
		/// </summary>
		private static bool IsArticleSuitableForRss(WebPageItem article)
		{
			WebPageAreaInfo pageAreaInfo = getAreaInfo(article);

			if ((pageAreaInfo != null) && (!pageAreaInfo.AllowRssFeedFromPageItems))
			{
				return (false);
			}

			string valueInPageOrParent = article.Page.GetInheritedAttributeValue("rss_allow");
			return (string.IsNullOrEmpty(valueInPageOrParent) || ConvertHelper.ToBoolean(valueInPageOrParent));
		}

		private string getFullUrl(WebPageItem article)
		{
			// Computes the URL from a temporary root page ("/") of the article's project folder to
			// the article's page. An absolute result is used as is; a relative one is combined
			// with the project's address including protocol. The article's anchor is appended in
			// both cases.
			string urlToCurrentPage = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(new WebPage(article.Page.ProjectFolder)
			{
				IsTemporaryInMemoryOnly = true,
				FolderName = "/",
				ProjectFolder = article.Page.ProjectFolder
			}, article.Page, TemplateProject, TemplateProject, StoreInformation, false);

			string anchor = RenderingHelper.MakeAnchor(article);

			if (UrlAbsoluter.IsAbsoluteUrl(urlToCurrentPage))
			{
				return (urlToCurrentPage + anchor);
			}

			string url = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol, urlToCurrentPage) + anchor;
			return (url);
		}

		private string getFullText(WebPageItem article)
		{
			// The framework is looked up first on the article's page or its parents, then as a
			// generator attribute, then from the built-in resource. Its {Article.Content},
			// {Article.FullUrl} and {Article.ID} placeholders are then filled, with the ID in
			// invariant culture.
			string framework = article.Page.GetInheritedAttributeValue("rss_article_framework");
			if (string.IsNullOrEmpty(framework))
			{
				framework = IntelligentGetAttributeValue("rss_article_framework");
			}
			if (string.IsNullOrEmpty(framework))
			{
				framework = Resources.SR_RssArticleFramework;
			}
			framework = framework.Replace("{Article.Content}", buildArticleFullText(article));
			framework = framework.Replace("{Article.FullUrl}", getFullUrl(article));
			framework = framework.Replace("{Article.ID}", article.ID.ToString(System.Globalization.CultureInfo.InvariantCulture));
			return (framework);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private string buildArticleFullText(WebPageItem article)
		{
			// The name is blanked only while the article renders; the finally block restores it
			// even when rendering throws.
			string oldName = article.Name;
			article.Name = string.Empty;
			string fullText;
			try
			{
				fullText = renderArticle(article);
			}
			finally
			{
				article.Name = oldName;
			}

			// After rendering, inline-editing placeholders are removed and relative media URLs are
			// made absolute against the feed file's folder.
			fullText = PreviewManager.RemoveInlineEditingPlaceholders(fullText, false);
			fullText = makeRelativeMediaUrlsAbsolute(fullText);

			return (fullText);
		}

		private string makeRelativeMediaUrlsAbsolute(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return (text);
			}

			// GetRssFileUrlAbsolute() contains the RSS file name at its end.
			// Remove it in order to get a base directory URL.
			string baseUrl = GetRssFileUrlAbsolute().Replace(RssFileName, string.Empty);

			// Returns null or empty input unchanged.
			return (UrlAbsoluter.MakeUrlsAbsolute(text, baseUrl));
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private string renderArticle(WebPageItem article)
		{
			// Builds area-grid markup for a single cell showing only this article, using
			// rss_dummy_areagrid_template_name or "Standard" as the grid template. A
			// RenderInterpreter is installed as the engine plug-in, and areaText is passed by ref
			// to a RenderDispatcher. The returned text is whatever the dispatcher leaves in
			// areaText, and the previous plug-in is restored in finally.
			IRenderEnvironment thisin = this;
			IRenderPlugIn plugIn = thisin.PlugIn;

			string template = IntelligentGetAttributeValue("rss_dummy_areagrid_template_name");
			if (string.IsNullOrEmpty(template))
			{
				template = "Standard";
			}
			string areaText = string.Format(@"<zp:grid type=""area"">
						<zp:param name=""subtype"" value=""pageitems"" />
						<zp:param name=""area-name"" value=""__internal__RenderPageItem"" />
						<zp:param name=""orderposition"" value=""0"" />
						<zp:param name=""rows"" value=""1"" />
						<zp:param name=""cols"" value=""1"" />
						<zp:param name=""grid-template"" value=""{0}"" />
						<zp:param name=""page-item-id"" value=""{1}"" />
						<zp:param name=""valid-articlestyle"" value=""*"" />
					</zp:grid>", template, article.ID);

			RenderInterpreter interpreter = new RenderInterpreter(_host, thisin.WebProject);
			thisin.PlugIn = (interpreter);
			try
			{
				// A clone is passed so the child render works on its own copy rather than on this
				// generator's context.
				if (this.hasRenderingContext)
				{
					RenderingContext childContext = ((RenderingContext) (this._context.Clone()));
					new RenderDispatcher(
						_host,
						thisin.Page,
						childContext,
						new RssGenerationRenderingInputOutputContexts(_inputOutputContexts, WebProject, article),
						ref areaText);
				}
				else
				{
					new RenderDispatcher(
						_host,
						thisin.Page,
						default(RenderingContext),
						new RssGenerationRenderingInputOutputContexts(_inputOutputContexts, WebProject, article),
						ref areaText);
				}
			}
			finally
			{
				thisin.PlugIn = (plugIn);
			}

			thisin.PlugIn = plugIn;
			return (areaText);
		}

		#region --- 生成 Rss 文件 RssFilePath ---

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Zeta.VoyagerLibrary.Common.DebugSupport.AssertHelper.Assert(System.Boolean,System.String,System.String)")]
		public ZlpFileInfo CreateRss()
		{
			// The engine's absolute-URL flag is saved, forced on for the whole generation, and
			// restored in finally, including on the early null return and on exceptions.
			bool altMakeAllRenderedUrlsAbsolute = _engine.MakeAllRenderedUrlsAbsolute;
			try
			{
				_engine.MakeAllRenderedUrlsAbsolute = (true);

				string xml = generateRssDocument();
				if (xml == null)
				{
					return (null);
				}

				XmlDocument xmlDocument = XmlHelper.CreateDocument();
				// Invalid XML characters are removed before parsing; when the document starts with
				// a declaration, its encoding is set to utf-8 before writing.
				xmlDocument.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(xml));
				if (xmlDocument.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
				{
					var xmlDeclaration = ((XmlDeclaration) (xmlDocument.FirstChild));
					xmlDeclaration.Encoding = ("utf-8");
				}
				ZlpFileInfo filePath = RssFilePath;
				// 写生成的 Rss 到文档 RssFilePath
				writeCode(xmlDocument.InnerXml, RssFilePath);

				return filePath;
			}
			finally
			{
				_engine.MakeAllRenderedUrlsAbsolute = altMakeAllRenderedUrlsAbsolute;
			}
		}

		/// <summary>
		/// The encoding is detected from the XML text itself; whether a byte order mark is written
		/// follows the host setting.
		/// </summary>
		private void writeCode(string xml, ZlpFileInfo filePath)
		{
			UnicodeString.WriteTextFile(filePath, xml,
				UnicodeString.DetectHtmlEncoding(xml),
				_host.WriteTextFilesWithBomIfApplicable,
				UnicodeString.HtmlCharSetChange.Change);
		}

		#endregion
	}
}
