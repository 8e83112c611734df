/*
 * Renders a sitemaps.org XML urlset for one scope page and writes it to the sitemap file.
 * CreateSitemap runs the pipeline: build the document, splice in extra XML fragments from an
 * attribute, then write the text to SitemapFilePath. Pages flagged for the sitemap are sorted
 * newest first, filtered by the inherited sitemap_allow attribute and capped at a configurable
 * count. Their absolute URLs are resolved by following object references. The class also serves as
 * an IRenderEnvironment backed by the supplied RenderEngine, with the render GUI as its log
 * target.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps {
public sealed class SitemapGenerator : SitemapGeneratorBase, IRenderEnvironment {
    readonly RenderEngine _engine;
    readonly IRuntimeBusinessLogicHost _host;
    readonly IRenderGui _renderGui;

    #region Constructor
    public SitemapGenerator(IRuntimeBusinessLogicHost host, WebProject webProject, WebPage scopePage, StoreInformation storeInformation, TemplateProject templateProject, IRenderGui renderGui, RenderEngine engine)
		: base(webProject, scopePage, storeInformation, templateProject) {
        _host = host;
		_renderGui = renderGui;

		_engine = engine;
    }
    #endregion

	#region Processing

	IRenderPlugIn IRenderEnvironment.PlugIn {
		get { return _engine.PlugIn;}
		set { _engine.PlugIn=value;}
	}
	/// <summary>
	/// A new RenderPage is built on every read, so callers that need the same instance must keep
	/// the returned value.
	/// </summary>
	RenderPage IRenderEnvironment.Page {
		get {
			RenderPage renderPage =
				new RenderPage(_host, _engine, ScopePage, WebProject.SettingsTemplateLink.PrimaryTemplateLink, _engine.InputOutputContexts, _engine.Log, StoreInformation);
			return renderPage;
			}
	}
	RenderEngine IRenderEnvironment.Engine {
		get { return _engine; }
	}
	RenderDispatcher IRenderEnvironment.Dispatcher {
		// No dispatcher exists in this environment, so reading this property always throws.
		get { throw new NotImplementedException("The render dispatcher cannot be accessed from within the Sitemap generator."); }
	}
	ILogTarget IRenderEnvironment.Log { get { return _renderGui; } }
	WebPage IRenderEnvironment.WebPage { get { return null; } }
	WebProject IRenderEnvironment.WebProject { get { return WebProject; } }

	TemplateProject IRenderEnvironment.TemplateProject { get { return WebProject.SettingsTemplateLink.PrimaryTemplateLink.GetTemplateProject(); } }

	/// <summary>
	/// Returns null when generation is turned off or no page qualifies, and throws for an option
	/// value neither case handles.
	/// </summary>
	string generateSitemapDocument() {
		switch (WebProject.SettingsGeneral.SitemapGenerationOption) {
			case ProjectSitemapGenerationOption.DoNotGenerateSitemap:
				return null;
			case ProjectSitemapGenerationOption.GenerateSitemapForAllItemsExceptTheMarkedPages:
				using(StringWriterWithEncoding sw = new StringWriterWithEncoding(Encoding.UTF8)) {
					using(XmlTextWriter writer = new XmlTextWriter(sw)) {
						writer.Formatting = Formatting.Indented;
						writer.WriteStartDocument();
						writer.WriteStartElement("urlset");
						writer.WriteAttributeString("xmlns", "http://www.sitemaps.org/schemas/sitemap/0.9");

						WebPageCollection pages = new WebPageCollection(WebProject.PageManager.GetAllPagesWithSitemapFlag(ScopePage, PageRetrieveActiveMode.OnlyActive, false));
						// The negated comparison sorts by modify date descending, so the newest
						// pages come first and survive the item limit.
						pages.Sort(delegate(WebPage a, WebPage b) {
							return -a.ModifyDate.CompareTo(b.ModifyDate);
						});
						// The maximum item count comes from the sitemap_max_items attribute, with
						// 50000 passed to the conversion as its fallback.
						int limit = ConvertHelper.ToInt32(IntelligentGetAttributeValue("sitemap_max_items"), 50000);

						WebPageCollection pagesForSitemap = new WebPageCollection();
						const int checkAsyncStopProcessingNumberForRepCheckAsync = 10;
						for (int i = 0; i < pages.Count; i++) {
							// Cancellation is checked on iterations 0, 10, 20 and so on, not on
							// every page.
							if (i % checkAsyncStopProcessingNumberForRepCheckAsync == 0)
								_renderGui.CheckAsyncStopProcessing();

							WebPage page = pages[i];
							if (isPageSuitableForSitemap(page))
								pagesForSitemap.Add(page);
							// Counts only accepted pages, so with a limit of 3 the loop stops as
							// soon as the third suitable page is added, however many were skipped.
							if (pagesForSitemap.Count >= limit)
								break;
						}

						// Returning here leaves the using blocks, so the writers are disposed and
						// CreateSitemap writes no file.
						if (pagesForSitemap.Count <= 0)
							return null;
						
						int j = 0;
						foreach (WebPage page in pagesForSitemap) {
							if (j % checkAsyncStopProcessingNumberForRepCheckAsync == 0)
								_renderGui.CheckAsyncStopProcessing();

							// Inline editing placeholders are stripped from the resolved URL
							// before it goes into loc.
							string u = PreviewManager.RemoveInlineEditingPlaceholders(getFullUrl(page), false);


							// Attributes are read from the page's inheritance chain and fall back
							// to the scope page; missing values default to weekly and 0.5.
							string changefreq = IntelligentGetAttributeValue("sitemap_changefreq", page);
							if (String.IsNullOrEmpty(changefreq))
								changefreq = "weekly";
							string priority = IntelligentGetAttributeValue("sitemap_priority", page);
							if (String.IsNullOrEmpty(priority))
								priority = "0.5";

							writer.WriteStartElement("url");
							writer.WriteElementString("loc", u);
							// lastmod uses only the date part of the page's modify date.
							writer.WriteElementString("lastmod", page.ModifyDate.ToString("yyyy-MM-dd"));
							writer.WriteElementString("changefreq", changefreq);
							writer.WriteElementString("priority", priority);
							writer.WriteEndElement();
							j++;
						}

						writer.WriteEndElement();
						writer.WriteEndDocument();
						writer.Flush();
						writer.Close();
						return sw.ToString();
					}
				}
			default:
				throw new Exception(String.Format("Invalid Sitemap generation option '{0}'.", WebProject.SettingsGeneral.SitemapGenerationOption));
		}
	}
	/// <summary>
	/// A page is included when the inherited sitemap_allow is absent or empty, or when it converts
	/// to true.
	/// </summary>
	static bool isPageSuitableForSitemap(WebPage page) {
		string val = page.GetInheritedAttributeValue("sitemap_allow");
		return String.IsNullOrEmpty(val) || ConvertHelper.ToBoolean(val);
	}
	string getFullUrl(WebPage page) {
		ICollection<int> pageIDsFromOverworking = new HashSet<int>();
		return coreGetFullUrl(page, pageIDsFromOverworking);
	}
	/// <summary>
	/// Resolves a page to an absolute URL by following object references, recording each visited
	/// page ID in pageIDs to detect loops.
	/// </summary>
	string coreGetFullUrl(WebPage page, ICollection<int> pageIDs) {
		if (page == null)
			return null;

		// A page seen earlier in the same chain means a reference cycle; it is logged and yields
		// null instead of recursing forever.
		if (pageIDs.Contains(page.ID)) {
			Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogWarn(String.Format("Twice-visiting page '{0}' while getting full page URL.", page.ID));
			return null;
		}

		// The count is checked before adding, so 31 IDs can be recorded and the 32nd page in one
		// chain throws.
		const int maxNestedPages = 30;
		if (pageIDs.Count > maxNestedPages)
			throw new Exception(Properties.Resources.SitemapGenerator_coreGetFullUrl_TooNested);
		pageIDs.Add(page.ID);


		// A temporary in-memory page at the folder root "/" of the target's project folder is the
		// origin, so the relative URL is measured from the site root.
		WebPage fakePage = new WebPage(page.ProjectFolder) {
			IsTemporaryInMemoryOnly = true,
			FolderName = "/",
			ProjectFolder = page.ProjectFolder
		};

		string relUrl = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(fakePage, page, TemplateProject, TemplateProject, StoreInformation, false);

		string virtualUrl;
		if (relUrl.StartsWith("oid://")) {
			ObjectType ot = WebHelper.DetectObjectType(relUrl, out virtualUrl);

			if(ot == ObjectType.Page) {
				return coreGetFullUrl(WebProject.PageManager.GetPageByObjectID(virtualUrl), pageIDs);
			} else if (ot == ObjectType.Article) {
				WebPageItem item = WebProject.PageItemManager.GetPageItemByObjectID(virtualUrl);
				// For an article, the URL of its page gets the item's anchor appended.
				return coreGetFullUrl(item == null ? null : item.Page, pageIDs) + RenderingHelper.MakeAnchor(item);
			} else if(ot == ObjectType.File) {
				WebFileAsset fileAsset = WebProject.AssetManager.GetFileAssetByObjectID(virtualUrl);
				if (fileAsset == null)
					throw new Exception(String.Format(Properties.Resources.SitemapGenerator_coreGetFullUrl_File_asset_with_object_ID___0___was_not_found_during_sitemap_generation_, virtualUrl));

				WebFileAssetController controller = new WebFileAssetController(fileAsset);
				string relativePath = controller.GetFileAssetRelativeVirtualFilePath(TemplateProject, fakePage, _engine.StoreInformation);
				
				// Asset paths already absolute are returned unchanged; relative ones are joined to
				// the project's WWW address with protocol.
				if (NorvoFen.LegacyRuntimeBase.Sys.UrlAbsoluter.IsAbsoluteUrl(relativePath))
					return relativePath;
				
				string real = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol, relativePath);
				return real;
			} else if(ot==ObjectType.Image) {
				WebImageAsset imageAsset = WebProject.AssetManager.GetImageAssetByObjectID(virtualUrl);
				if(imageAsset==null)
					throw new Exception(String.Format(Properties.Resources.SitemapGenerator_coreGetFullUrl_Image_asset_with_object_ID___0___was_not_found_during_sitemap_generation_, virtualUrl));

				string relativePath = WebImageAssetFileNameController.GetImageAssetRelativeVirtualFilePath(imageAsset, TemplateProject, ImageFileVersion.ContentCopy, fakePage);

				if (NorvoFen.LegacyRuntimeBase.Sys.UrlAbsoluter.IsAbsoluteUrl(relativePath))
					return relativePath;

				string real = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol, relativePath);
				return real;
			} else {
				// Object types other than page, article, file and image are rejected.
				throw new Exception(String.Format(Properties.Resources.SitemapGenerator_coreGetFullUrl_UnsupportedObjectID, relUrl));
			}
		}
		// A plain URL that is already absolute is kept; otherwise it is prefixed with the WWW
		// address, so page "a/b.html" becomes that address plus "/a/b.html".
		if (NorvoFen.LegacyRuntimeBase.Sys.UrlAbsoluter.IsAbsoluteUrl(relUrl))
			return relUrl;

		string full = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol, relUrl);
		return full;
	}
	/// <summary>
	/// Returns null without writing anything when no document was generated.
	/// </summary>
	public ZlpFileInfo CreateSitemap() {
		string xml = generateSitemapDocument();
		if (xml == null)
			return null;

		// SitemapFilePath is recomputed on every read from the current attributes and store
		// information.
		ZlpFileInfo file = SitemapFilePath;

		xml = checkInsertAdditionalSitemapCode(xml);
		writeCode(xml, SitemapFilePath);
		return file;
	}
	/// <summary>
	/// Splices the sitemap_additional_url_xml_fragments attribute into the document just before the
	/// closing urlset tag.
	/// </summary>
	string checkInsertAdditionalSitemapCode(string xml) {
		string code = IntelligentGetAttributeValue("sitemap_additional_url_xml_fragments");
		if(String.IsNullOrEmpty(code) == false && code.Trim().Length > 0) {
			// The search ignores case; if the closing tag is not found, the document is returned
			// without the fragment.
			int position = xml.IndexOf("</urlset>", StringComparison.InvariantCultureIgnoreCase);
			if (position < 0)
				return xml;
			xml = xml.Insert(position, code);
		}

		return xml;
	}
	/// <summary>
	/// The output encoding is detected from the XML text, and whether a byte order mark is written
	/// follows the host setting.
	/// </summary>
	void writeCode (string xml, ZlpFileInfo filePath) {
		UnicodeString.WriteTextFile(filePath, xml, UnicodeString.DetectHtmlEncoding(xml), _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
	}
	#endregion

}
}
