/*
 * Turns page-level attributes of category "HTML" into text articles placed in page areas.
 * ConvertTeaser does nothing unless such attributes exist. Otherwise it first reapplies layout and
 * template modifications, then walks all pages and project folders. makePairs groups each content
 * attribute with its optional "_title" attribute. createArticleOnPage maps the teaser name to an
 * area and a position, creates an article with the "Text" style through createArticleInArea, and
 * then deletes the source attributes. _createdTeasersOnPage records which teaser name was already
 * converted on which page, so each is created at most once per page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaAsync;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	public class TeaserConverter
	{
		// ------------------------------------------------------------

		readonly Cancelable _cancelable;
		readonly IRuntimeBusinessLogicHost _host;
		readonly WebProject _webProject;
		/// <summary>
		/// Holds keys built by makeKey ("&lt;content attribute name&gt;-&lt;page ID&gt;"). The list
		/// lives as long as this instance, so a second call on the same converter also skips
		/// teasers converted by an earlier call.
		/// </summary>
		readonly List<string> _createdTeasersOnPage = new List<string>();

		// ------------------------------------------------------------

		public TeaserConverter(
			IRuntimeBusinessLogicHost host,
			WebProject webProject,
			Cancelable cancelable)
		{
			_host = host;
			_webProject = webProject;
			_cancelable = cancelable;
		}

		// ------------------------------------------------------------

		public void ConvertTeaser()
		{
			if (checkHasAnyTeaserAttributes())
			{
				reApplyLayout();

				var count = 0;
				convertAttributes(ref count);
			}
		}

		// ------------------------------------------------------------

		bool checkHasAnyTeaserAttributes()
		{
			var attrMgr = _webProject.AttributeManager;
			return attrMgr.HasAnyPageLevelAttributesInCategory("HTML");
		}

		void reApplyLayout()
		{
			var layouCtrl = new LayoutController();
			layouCtrl.HighLevelApplyTemplateModificationsToWebProject(_host, _webProject, OverrideAllowApplyLayout.DoNotAllowButDoNotThrow);

			var tctController = new TemplateRefreshController(_host, _webProject, _webProject.TemplateProjectsManager);
			tctController.ApplyTemplateModificationsToWebProject(false, OverrideAllowApplyLayout.DoNotAllowButDoNotThrow);
		}

		bool checkHasAnyHtmlAttributesInHtmlTemplates()
		{
			// Wurde mal implementiert, damit man sofort sieht, ob man re-converten
			// kann.

			foreach (var twlk in _webProject.SettingsTemplateLink.TemplateLinks)
			{
				CancelHelper.CheckThrowCancel(_cancelable);
				var templateProject = twlk.GetTemplateProject();
				var templateFolder = templateProject.Settings.TemplatesFolder;
				if (templateFolder.Exists)
				{ 
					foreach (var file in templateFolder.GetFiles("*.html"))
					{
						CancelHelper.CheckThrowCancel(_cancelable);
						// Uses an ordinal search for the "#html(" marker; the first matching file
						// ends the scan with true.
						const string finding = "#html(";
						Encoding encoding;
						var content = NorvoFen.LegacyRuntimeBase.Sys.UnicodeString.ReadTextFile(file, out encoding);
						if (content.IndexOf(finding, StringComparison.Ordinal) >= 0)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Works in two passes. Normal pages get articles on themselves. Attributes stored on
		/// project folders go to the folder's inheritance root page, and a folder without a root
		/// page is skipped with its attributes kept. changeCount grows by one for every pair handed
		/// to createArticleOnPage, including pairs that createArticleOnPage then skips.
		/// </summary>
		void convertAttributes(ref int changeCount)
		{
			CancelHelper.CheckThrowCancel(_cancelable);
			var allPages = _webProject.PageManager.GetAllPagesDeep(
				PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean, StoreInformation.All);
			foreach (var page in allPages)
			{
				CancelHelper.CheckThrowCancel(_cancelable);
				if (page.IsProjectFolder == false)
				{
					 var attrs = _webProject.AttributeManager.GetAttributesByCategory("HTML", page);
					 if (attrs.Count > 0)
					 {
					 	// Area information always comes from the primary template project.
					 	var areaInfos = _webProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(page);
					 	var pairs = makePairs(attrs);
					 	foreach (var pair in pairs)
					 	{
					 		createArticleOnPage(pair, page, areaInfos);
					 		changeCount += 1;
					 	}
					 }
				}
			}

			{
				var allProjectFolders = _webProject.PageManager.GetAllProjectFolders();
				foreach (var projFolder in allProjectFolders)
				{
					CancelHelper.CheckThrowCancel(_cancelable);
					var attrs = _webProject.AttributeManager.GetAttributesByCategory("HTML", projFolder);
					if (attrs.Count > 0)
					{
						var rootPage = InheritanceParentChildPageHelper.CheckGetInheritanceRootPage(projFolder);
						if (rootPage != null)
						{
							var areaInfos = _webProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(rootPage);
							var pairs = makePairs(attrs);
							foreach (var pair in pairs)
							{
								createArticleOnPage(pair, rootPage, areaInfos);
								changeCount += 1;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A title attribute only joins a pair and never starts one. Example: "banner",
		/// "Banner_Title" and "fusszeile" give (Banner_Title, banner) and (null, fusszeile), while
		/// a "news_title" without a "news" is dropped. Item1 is the title or null; Item2 is the
		/// content attribute.
		/// </summary>
		static IEnumerable<MyTuple<WebAttribute, WebAttribute>> makePairs(List<WebAttribute> attributes)
		{
			var resultList = new List<MyTuple<WebAttribute, WebAttribute>>();
			foreach (var attr in attributes)
			{
				if (attr.Name.EndsWith("_title", StringComparison.InvariantCultureIgnoreCase) == false)
				{
					var titleName = string.Format("{0}_title", attr.Name);
					var titleAttr = attributes.Find(x => string.Equals(x.Name, titleName, StringComparison.InvariantCultureIgnoreCase));
					resultList.Add(new MyTuple<WebAttribute, WebAttribute>(titleAttr, attr));
				}
			}
			return resultList.ToArray();
		}

		void createArticleOnPage(MyTuple<WebAttribute, WebAttribute> teaser, WebPage page, WebPageAreaInfoCollection areaInfos)
		{
			// A teaser whose content name was already converted on this page is skipped and its
			// attributes stay. One case is a root page's own "banner" followed by its project
			// folder's "banner".
			if (didCreateTeaserOnPage(teaser, page) == false)
			{
				var teaserName = (teaser.Item2.Name ?? string.Empty).ToLowerInvariant();
				WebPageAreaInfo areaInfo;
				bool after;
				bool isActive;
				// Names are matched in lower case. "nach menü" and "nach logo" go after the banner
				// area but stay inactive. Any other name returns without creating, deleting or
				// marking anything.
				switch (teaserName)
				{
					case "banner":
						areaInfo = areaInfos.GetByNameIntelligent("banner");
						after = true;
						isActive = true;
						break;

					case "fusszeile":
						areaInfo = areaInfos.GetByNameIntelligent("footer");
						after = true;
						isActive = true;
						break;

					case "vor news":
						areaInfo = areaInfos.GetByNameIntelligent("news");
						after = false;
						isActive = true;
						break;

					case "nach news":
						areaInfo = areaInfos.GetByNameIntelligent("news");
						after = true;
						isActive = true;
						break;

					case "nach menü":
					case "nach logo":
						areaInfo = areaInfos.GetByNameIntelligent("banner");
						after = true;
						isActive = false;
						break;

					default:
						return;
				}

				// The standard-area fallback always appends but keeps the isActive value chosen
				// above, so a "vor news" teaser without a news area ends up last in the standard
				// area.
				if (areaInfo == null)
				{
					// if we can not find the area, fall back to the standard area.
					areaInfo = areaInfos.GetByNameIntelligent("standard");
					after = true;
				}
				if (areaInfo == null)
				{
					// This exception propagates out of ConvertTeaser with the teaser's attributes
					// still in place.
					throw new Exception(string.Format(WebUpgradingResources.AreaForTeaserNotFound, teaserName));
				}

				var title = teaser.Item1 != null ? teaser.Item1.Value ?? string.Empty : string.Empty;
				var text = teaser.Item2 != null ? teaser.Item2.Value ?? string.Empty : string.Empty;
				// The article inherits to children if either the content or the title attribute
				// had Entail set.
				var entail = teaser.Item2 != null && teaser.Item2.Entail || teaser.Item1 != null && teaser.Item1.Entail;
				createArticleInArea(title, text, entail, page, areaInfo.Name, after: after, isActive: isActive);

				// Attributes are deleted only after the article was created and stored, so a
				// failure in createArticleInArea leaves them in place.
				if (teaser.Item1 != null)
				{
					teaser.Item1.Delete();
				}
				if (teaser.Item2 != null)
				{
					teaser.Item2.Delete();
				}

				markTeaserCreatedOnPage(teaser, page);
			}
		}

		static string makeKey(MyTuple<WebAttribute, WebAttribute> teaser, WebPage page)
		{
			// A null content attribute formats as an empty name, which gives "-<ID>".
			return string.Format("{0}-{1}", (teaser.Item2 == null) ? null : teaser.Item2.Name, page.ID);
		}

		bool didCreateTeaserOnPage(MyTuple<WebAttribute, WebAttribute> teaser, WebPage page)
		{
			var key = makeKey(teaser, page);
			var resultValue = _createdTeasersOnPage.Contains(key);
			return resultValue;
		}

		void markTeaserCreatedOnPage(MyTuple<WebAttribute, WebAttribute> teaser, WebPage page)
		{
			var key = makeKey(teaser, page);
			_createdTeasersOnPage.Add(key);
		}

		/// <summary>
		/// Stores the article before adjusting its paragraph order and before reporting it to
		/// inheritance with AfterStoreNew.
		/// </summary>
		void createArticleInArea(string title, string text, bool entail, WebPage page, string areaName, bool after, bool isActive)
		{
			var style = getDefaultArticleStyle();
			var article = WebProjectCreationController.CreateNewArticle(page, areaName, style, true);
			article.Name = title;
			article.Values["Text"] = text;
			article.UseInheritanceToChildren = entail;
			article.IsActive = isActive;
			article.Store();

			var paragraph = article.Paragraph;
			if (after)
			{
				// put it to the end
				var count = _webProject.ParagraphManager.CountParagraphs(page.ID, areaName);
				if (paragraph.OrderPosition != (count + 1))
				{
					paragraph.OrderPosition = (count + 1);
					// The order is written only when it differs, and synchronously, so the next
					// teaser's paragraph count is taken after this position is stored.
					paragraph.StoreOrderPosition(null, AsynchronousMode.Synchronously, null);
				}
			}
			else
			{
				// Position 0 places "vor news" teasers ahead of the existing paragraphs of the
				// area.
				if (paragraph.OrderPosition != 0)
				{
					paragraph.OrderPosition = 0;
					paragraph.StoreOrderPosition(null, AsynchronousMode.Synchronously, null);
				}
			}

			if (entail)
			{
				// Only articles marked for inheritance to children are reported to the propagation
				// manager, as a newly stored item.
				_webProject.InheritancePropagationManager.NotifyPageItemChanged(
					article, InheritancePageItemNotifyMode.AfterStoreNew);
			}
		}

		WebStyleBase getDefaultArticleStyle()
		{
			var articleStyleCollection = _webProject.StyleManager;
			// Looks up the article style named "Text" with Bubble lookup. A missing style throws
			// before anything is created on the page, and every teaser then fails the same way.
			var result = articleStyleCollection.GetArticleStyleByName("Text",
				WebStyleLookupKind.Bubble);
			if (result == null)
			{
				throw new Exception(WebUpgradingResources.ArticleStyleTextNotFound);
			}
			return result;
		}

		// ------------------------------------------------------------
	}
}
