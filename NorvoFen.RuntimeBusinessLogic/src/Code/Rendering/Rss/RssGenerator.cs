/*
 * Builds an RSS 2.0 feed from a web project's articles and writes it to the project's feed file.
 * CreateRss switches the shared render engine to absolute URLs and calls generateRssDocument,
 * which picks, sorts and caps the articles and builds one item per article. Each item's body comes
 * from renderArticle, which renders the article through a one-cell area grid with a temporary
 * RenderInterpreter plug-in, fills it into a framework text and makes media URLs absolute. The
 * class is also its own IRenderEnvironment, passing plug-in, log and URL settings through to the
 * engine and GUI it was given. Both the engine's plug-in and its absolute-URL flag are changed for
 * the run and restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using Zeta.EnterpriseLibrary.Windows;
using Zeta.EnterpriseLibrary.Exceptions;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Templating;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Sys.Tools.Sys.Projects.Webring;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using Zeta.EnterpriseLibrary.Logging;
using Zeta.EnterpriseLibrary.Data;
using System.IO;
using System.Web;
using Zeta.EnterpriseLibrary.Net;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.ProducerExtensions;
using System.Text;
using System.Resources;
using System.IO.Compression;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Meta.HtmlHelperTags;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core.RenderPage;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.FormBuilding;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Meta.Serializers;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.UrlManagement;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.TweetParsing;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.References;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities.FileSizes;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Analytics.Google;
using RssToolkit.Rss;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Analytics.Piwik;
using NorvoFen.RuntimeBusinessLogic.Code.Sys.PropertyGridSupport.CoreHandling;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.ExternPlugIn;
using System.Xml;
using System.Xml.XPath;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Filters;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.BulkPageCreation;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Rss
{
	/// <summary>
	/// The ComVisible attribute exposes the class to COM clients; rendering calls reach it through
	/// the IRenderEnvironment members at the end of the class.
	/// </summary>
	[ComVisible(true)]
	public class RssGenerator : RssGeneratorBase, IRenderEnvironment
	{
		#region private fields

		/// <summary>
		/// Used to poll for cancellation during the item loops and returned as the environment's
		/// log.
		/// </summary>
		private readonly IRenderGui _renderGui = null;
		/// <summary>
		/// Used only to choose the dispatcher overload in renderArticle and to pick the project
		/// folder of the dummy render page; an empty context means no rendering context is present.
		/// </summary>
		private readonly RenderingContext _context = null;
		/// <summary>
		/// Shared with other callers: its PlugIn and MakeAllRenderedUrlsAbsolute are changed during
		/// a run, so every change here is undone in a finally block.
		/// </summary>
		private readonly RenderEngine _engine = null;

		#endregion

		#region constructors

		public RssGenerator(WebProject webProject, 
			WebPage scopePage, 
			VersioningVersion versioningVersion,
			TemplateProject templateProject, 
			IRenderGui renderGui, 
			RenderEngine engine, RenderingContext context)
			: base(webProject, scopePage, versioningVersion, templateProject)
		{
			_renderGui = renderGui;
			_context = context;
			_engine = engine;
		}

		#endregion

		#region private methods

		/// <summary>
		/// Returns the feed XML, or null when feeds are switched off for the project or no article
		/// qualifies; CreateRss then writes no file.
		/// </summary>
		private string generateRssDocument()
		{
			if (WebProject.Settings.RssGenerationOption == ProjectRssGenerationOption.DoNotGenerateAnyRssFeed)
			{
				return null;
			}

			RssDocument rss = new RssDocument();

			// Read once so that PubDate and LastBuildDate get the same moment.
			DateTime now = DateTime.Now;

			rss.Channel = new RssChannel();

			rss.Version = "2.0";
			rss.Channel.Title = GetRssFeedName();
			// The "r" format gives the RFC 1123 date form that RSS uses, for example "Tue, 05 Mar
			// 2024 14:30:00 GMT".
			rss.Channel.PubDate = now.ToString("r");
			rss.Channel.LastBuildDate = now.ToString("r");
			rss.Channel.WebMaster = IntelligentGetAttributeValue("rss_author_email");
			// Falls back to the site slogan attribute when no feed description is set.
			rss.Channel.Description = IntelligentGetAttributeValueOrAFallBackAttributeValue("rss_description", "web_name_slogan");
			rss.Channel.Link = WebProject.Settings.WwwAddress;
			rss.Channel.ManagingEditor = IntelligentGetAttributeValue("rss_author_email");

			WebArticleTypedCollection articles;
			// Only the last argument of the query differs: false for the option that feeds all
			// items except the marked articles, true for every other option.
			if (WebProject.Settings.RssGenerationOption == ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles)
			{
				articles = new WebArticleTypedCollection(WebProject.PageItemManager.GetAllArticlesWithRssFlag(
					ScopePage, PageItemRetrieveActiveMode.OnlyActive, VersioningVersion, false
				));
			}
			else
			{
				articles = new WebArticleTypedCollection(WebProject.PageItemManager.GetAllArticlesWithRssFlag(
					ScopePage, PageItemRetrieveActiveMode.OnlyActive, VersioningVersion, true
				));
			}

			// Negating the comparison sorts newest first, so the cap below keeps the most recently
			// changed articles.
			articles.Sort(delegate(WebArticle a, WebArticle b)
			{
				return -a.ModifyDate.CompareTo(b.ModifyDate);
			});

			// The attribute is converted to an int, with 50 passed as the fallback value.
			int maxItems = ConvertHelper.ToInt32(IntelligentGetAttributeValue("rss_max_items"), 50);

			WebArticleTypedCollection relevantArticles = new WebArticleTypedCollection();

			for (int f = 0; f < articles.Count; f++)
			{
				// Polls for a cancel request on every tenth article (indexes 0, 10, 20 and so on),
				// so a stop request ends the loop within at most ten articles.
				if (f % 10 == 0) _renderGui.CheckAsyncStopProcessing();

				WebArticle article = articles[f];

				if (IsArticleSuitableForRss(article))
				{
					relevantArticles.Add(article);
				}

				// Checked after each article so the scan stops as soon as the cap is reached; with
				// a cap of 3 and the first three articles suitable, the fourth is never looked at.
				if (relevantArticles.Count >= maxItems)
				{
					break;
				}
			}

			if (relevantArticles.Count <= 0)
			{
				return null;
			}

			rss.Channel.Items = new List<RssItem>();

			int counter = 0;
			foreach (WebArticle article in relevantArticles)
			{
				if (counter % 10 == 0) _renderGui.CheckAsyncStopProcessing();

				// getFullText below computes the same URL again for its {Article.FullUrl}
				// placeholder.
				string url = getFullUrl(article);
				string text = getFullText(article);
				// HTML tags are removed from the article name because the RSS title is plain text.
				string pureText = ProducerStringHelper.StripHtmlTags(article.Name);

				// The item's GUID is the article URL, so each article keeps the same identity in
				// the feed for as long as its URL stays the same.
				RssItem item = new RssItem
				{
					Guid = new RssGuid
					{
						Text = url,
					},
					PubDate = article.ModifyDate.ToString("r"),
					PubDateParsed = article.ModifyDate,
					Title = pureText,
					Description = text,
					Link = url
				};

				// The author comes from the article's page or one of its ancestors first, then
				// from the generator's own attribute; when both are empty the item has no author
				// element.
				string itemAuthor = article.Page.GetInheritedAttributeValue("rss_author_name");

				if (String.IsNullOrEmpty(itemAuthor))
				{
					itemAuthor = IntelligentGetAttributeValue("rss_author_name");
				}

				if (!String.IsNullOrEmpty(itemAuthor))
				{
					item.Author = itemAuthor;
				}

				rss.Channel.Items.Add(item);

				counter++;
			}

			return rss.ToXml(DocumentType.Rss);
		}

		/// <summary>
		/// Gets the info of the area an article is rendered on.
		/// </summary>
		private static WebPageAreaInfo getAreaInfo(WebPageItem article)
		{
			// Null here makes IsArticleSuitableForRss skip the area check and go on to the page
			// attribute check.
			if (article == null)
			{
				return null;
			}

			if (String.IsNullOrEmpty(article.AreaName))
			{
				return null;
			}

			// The area info comes from the project's primary template, so the lookup below is by
			// the exact area name stored on the article.
			WebPageAreaInfoCollection areaInfoCollection = article.WebProject.PrimaryTemplateProject.GetAreaInfos(article.Page);

			WebPageAreaInfo areaInfo;
			if (areaInfoCollection.AreaInfos.TryGetValue(article.AreaName, out areaInfo))
			{
				return areaInfo;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// An article is excluded when its area forbids feeds from page items; otherwise a
		/// non-empty inherited rss_allow value on its page decides; with neither, it is included.
		/// </summary>
		public static bool IsArticleSuitableForRss(WebPageItem article)
		{
			WebPageAreaInfo areaInfo = getAreaInfo(article);
			if (areaInfo != null && !areaInfo.AllowRssFeedFromPageItems)
			{
				return false;
			}

			string pageSpecificAllow = article.Page.GetInheritedAttributeValue("rss_allow");
			if (!String.IsNullOrEmpty(pageSpecificAllow))
			{
				bool allow = ConvertHelper.ToBoolean(pageSpecificAllow);
				return allow;
			}

			return true;
		}

		/// <summary>
		/// Builds the absolute article URL: the page URL is taken relative to a temporary in-memory
		/// page at folder "/" of the same project folder, joined to the site address, and the "#a"
		/// anchor is added, so article 42 ends in "#a42".
		/// </summary>
		private string getFullUrl(WebPageItem article)
		{
			WebPage linkPage = new WebPage(article.Page.ProjectFolder)
			{
				IsTemporaryInMemoryOnly = true,
				FolderName = "/",
				ProjectFolder = article.Page.ProjectFolder,
			};

			string relativePageUrl = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(linkPage, article.Page, TemplateProject, TemplateProject, VersioningVersion);

			string urlSuffix = String.Format("#a{0}", article.ID);

			string fullUrl = PathHelper.CombineVirtual(WebProject.Settings.WwwAddressWithProtocol, relativePageUrl) + urlSuffix;

			return fullUrl;
		}

		/// <summary>
		/// The framework text is looked up on the article's page and its ancestors, then on the
		/// generator's attribute, then in the built-in resource; its three placeholders are then
		/// replaced.
		/// </summary>
		private string getFullText(WebPageItem article)
		{
			string txt = article.Page.GetInheritedAttributeValue("rss_article_framework");
			if (String.IsNullOrEmpty(txt))
			{
				txt = IntelligentGetAttributeValue("rss_article_framework");
			}
			if (String.IsNullOrEmpty(txt))
			{
				txt = Properties.Resources.SR_RssArticleFramework;
			}

			txt = txt.Replace("{Article.Content}", buildArticleFullText(article));
			txt = txt.Replace("{Article.FullUrl}", getFullUrl(article));
			txt = txt.Replace("{Article.ID}", article.ID.ToString());

			return txt;
		}

		private string buildArticleFullText(WebPageItem article)
		{
			string renderedArticle = renderArticle(article);

			renderedArticle = makeRelativeMediaUrlsAbsolute(renderedArticle, article);

			return renderedArticle;
		}

		/// <summary>
		/// The base URL is the site address joined with the feed file's folder, which is the feed
		/// file URL with the feed file name removed, so relative media links resolve from the
		/// feed's location.
		/// </summary>
		private string makeRelativeMediaUrlsAbsolute(string text, WebPageItem article)
		{
			if (String.IsNullOrEmpty(text))
			{
				return text;
			}

			WebPage page = article.Page;
			string baseUrl = PathHelper.CombineVirtual(WebProject.Settings.WwwAddressWithProtocol, GetRssFileUrl(page).Replace(RssFileName, String.Empty));
			string absoluted = UrlAbsoluter.MakeUrlsAbsolute(text, baseUrl);
			return absoluted;
		}

		/// <summary>
		/// Renders one page item on its own by wrapping it in a one-row, one-column area grid that
		/// names the item by ID; the grid template comes from an attribute, with "Standard" as the
		/// default.
		/// </summary>
		private string renderArticle(IWorkflowEnabledItem article)
		{
			string parentTemplateName = IntelligentGetAttributeValue("rss_dummy_areagrid_template_name");
			if (String.IsNullOrEmpty(parentTemplateName))
			{
				parentTemplateName = "Standard";
			}

			string gridText = String.Format(
@"<zp:grid type=""area"">
						<zp:param name=""area-name"" value=""__internal__RenderPageItem"" />
						<zp:param name=""orderposition"" value=""0"" />
						<zp:param name=""rows"" value=""1"" />
						<zp:param name=""cols"" value=""1"" />
						<zp:param name=""grid-template"" value=""{0}"" />
						<zp:param name=""page-item-id"" value=""{1}"" />
						<zp:param name=""valid-articlestyle"" value=""*"" />
					</zp:grid>", parentTemplateName, article.ID);

			// The plug-in is set through the environment interface, which writes it straight to
			// the shared engine, so the old plug-in is kept to restore afterwards.
			IRenderEnvironment renderEnvironment = this;
			IRenderPlugIn oldPlugIn = renderEnvironment.PlugIn;
			RenderInterpreter plugIn = new RenderInterpreter(renderEnvironment.WebProject);
			renderEnvironment.PlugIn = plugIn;

			// The finally block puts the old plug-in back even if rendering throws.
			try
			{
				if (hasRenderingContext)
				{
					// RenderDispatcher renders gridText in place through the ref parameter, so
					// after this call gridText holds the rendered HTML and no longer the grid
					// markup.
					new RenderDispatcher(renderEnvironment.Dispatcher, _context, ref gridText);
				}
				else
				{
					new RenderDispatcher(renderEnvironment.Page, ref gridText);
				}
			}
			finally
			{
				renderEnvironment.PlugIn = oldPlugIn;
			}

			renderEnvironment.PlugIn = oldPlugIn;

			return gridText;
		}

		/// <summary>
		/// True when a non-empty rendering context was passed to the constructor.
		/// </summary>
		private bool hasRenderingContext
		{
			get
			{
				return !_context.IsEmpty;
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Erstellt den RSS-Feed
		/// </summary>
		public FileInfo CreateRss()
		{
			// Kept so the engine's setting can be put back whatever happens below.
			bool makeUrlsAbsoluteOld = _engine.MakeAllRenderedUrlsAbsolute;
			try
			{
				// Set for the whole run so every URL rendered into the article bodies is absolute,
				// since feed readers read the content away from the site.
				_engine.MakeAllRenderedUrlsAbsolute = true;

				string rssXml = generateRssDocument();
				// Null means no feed is produced for this call, and no file is written.
				if (rssXml == null)
				{
					return null;
				}

				XmlDocument xmlDoc = XmlHelper.CreateDocument();
				// Disallowed control characters are removed first so LoadXml does not reject the
				// rendered article text.
				xmlDoc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(rssXml));

				// When the XML has a declaration, its encoding is set to utf-8.
				if (xmlDoc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
				{
					XmlDeclaration xmlDeclarationNode = (XmlDeclaration)xmlDoc.FirstChild;
					xmlDeclarationNode.Encoding = "utf-8";
				}

				FileInfo rssFileInfo = RssFilePath;
				// The file path is read from RssFilePath a second time for the write; the FileInfo
				// read just before it is what the caller gets back.
				writeCode(xmlDoc.InnerXml, RssFilePath);

				return rssFileInfo;
			}
			finally
			{
				_engine.MakeAllRenderedUrlsAbsolute = makeUrlsAbsoluteOld;
			}
		}

		/// <summary>
		/// The encoding comes from DetectHtmlEncoding applied to the XML text; the BOM choice
		/// follows the host setting.
		/// </summary>
		private static void writeCode(string xml, FileInfo filePath)
		{
			Encoding htmlEncoding = UnicodeString.DetectHtmlEncoding(xml);
			UnicodeString.WriteTextFile(
				filePath,
				xml,
				htmlEncoding,
				Host.Current.WriteTextFilesWithBomIfApplicable,
				UnicodeString.HtmlCharSetChange.Change);
		}

		#endregion

		#region IRenderEnvironment

		/// <summary>
		/// Reads and writes go straight to the shared engine, which is why renderArticle has to
		/// restore the previous plug-in.
		/// </summary>
		IRenderPlugIn IRenderEnvironment.PlugIn
		{
			get
			{
				return _engine.PlugIn;
			}

			set
			{
				_engine.PlugIn = value;
			}
		}

		NorvoFen.PlugInConnector.IRenderingPipelineExtender IRenderEnvironment.PipelineExtender
		{
			get
			{
				return _engine.PipelineExtender;
			}
		}

		/// <summary>
		/// Builds a new temporary, uncached dummy page on every read: its folder comes from the
		/// scope page or "/", its project folder from the context's current article or else the
		/// first active visible project folder.
		/// </summary>
		RenderPage IRenderEnvironment.Page
		{
			get
			{
				WebPage page = new WebPage(WebProject.PageManager)
				{
					IsTemporaryInMemoryOnly = true,
					FolderName = ScopePage == null ? "/" : ScopePage.FolderName,
					FileName = "dummy",
					DontCachePageItems = true,
					ProjectFolder = _context.CurrentArticle == null ? WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible) : _context.CurrentArticle.Page.ProjectFolder,
				};

				RenderPage renderPage = new RenderPage(_engine, page, WebProject.Settings.PrimaryTemplateLink, _engine.Log, VersioningVersion);
				return renderPage;
			}
		}

		RenderEngine IRenderEnvironment.Engine
		{
			get
			{
				return _engine;
			}
		}

		RenderDispatcher IRenderEnvironment.Dispatcher
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Render log messages go to the GUI passed to the constructor.
		/// </summary>
		ILogTarget IRenderEnvironment.Log
		{
			get
			{
				return _renderGui;
			}
		}

		VersioningVersion IRenderEnvironment.VersioningVersion
		{
			get
			{
				return VersioningVersion;
			}
		}

		WebPage IRenderEnvironment.WebPage
		{
			get
			{
				return null;
			}
		}

		WebProject IRenderEnvironment.WebProject
		{
			get
			{
				return WebProject;
			}
		}

		WebProjectFolder IRenderEnvironment.ProjectFolder
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The primary template link of the project settings is used here, not the template project
		/// given to the constructor.
		/// </summary>
		TemplateProject IRenderEnvironment.TemplateProject
		{
			get
			{
				return WebProject.Settings.PrimaryTemplateLink.TemplateProject;
			}
		}

		WebSettingsTemplateLink IRenderEnvironment.TemplateLink
		{
			get
			{
				return WebProject.Settings.PrimaryTemplateLink;
			}
		}

		/// <summary>
		/// While CreateRss runs this is true, because the flag is set before any rendering starts.
		/// </summary>
		bool IRenderEnvironment.MakeAllRenderedUrlsAbsolute
		{
			get
			{
				return _engine.MakeAllRenderedUrlsAbsolute;
			}
		}

		#endregion
	}
}
