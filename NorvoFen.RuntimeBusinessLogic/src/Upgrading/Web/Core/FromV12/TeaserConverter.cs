/*
 * Migrates page-level attributes in the "HTML" category into Text-style articles. ConvertTeaser
 * does nothing when no such attributes exist. Otherwise it re-applies the layout and converts only
 * if no linked template's .html file still contains "#html(". Conversion walks every page and then
 * every project folder, pairs each attribute with its "_title" sibling and maps the attribute name
 * to a target area. It then creates the article, moves its paragraph, deletes the attributes and
 * records a per-page key so the same teaser is not converted twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaHtmlCleanup;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.IO;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	/// <summary>
	/// Migrates Attributes with Renderer #html (V10 and below) to Articles.
	/// </summary>
	public class TeaserConverter
	{
		readonly Cancelable _cancelable;
		readonly IRuntimeBusinessLogicHost _host;
		readonly WebProject _webProject;

		/// <summary>
		/// Holds the keys of teasers already converted, in the form "&lt;text attribute
		/// name&gt;-&lt;page ID&gt;". The list lives as long as the converter.
		/// </summary>
		readonly List<string> _createdTeasersOnPage = new List<string>();

		public TeaserConverter(IRuntimeBusinessLogicHost host, WebProject webProject, Cancelable cancelable)
		{
			_host = host;
			_webProject = webProject;
			_cancelable = cancelable;
		}

		public void ConvertTeaser()
		{
			// checks whether attributes exist -> if not: nothing to migrate anymore.
			if(checkHasAnyTeaserAttributes())
			{
				// The layout is re-applied whenever HTML attributes exist, even if the template
				// check below then stops the conversion. Both passes use DoNotAllowButDoNotThrow.
				reApplyLayout();

				// If any template still contains "#html(", nothing is converted and the attributes
				// stay in place.
				if(!checkHasAnyHtmlAttributesInHtmlTemplates())
				{
					var changeCount = 0;
					convertAttributes(ref changeCount);
				}
			}
		}

		bool checkHasAnyTeaserAttributes()
		{
			return _webProject.AttributeManager.HasAnyPageLevelAttributesInCategory("HTML");
		}

		void reApplyLayout()
		{
			new LayoutController().HighLevelApplyTemplateModificationsToWebProject(_host, _webProject, OverrideAllowApplyLayout.DoNotAllowButDoNotThrow);
			new TemplateRefreshController(_host, _webProject, _webProject.TemplateProjectsManager).ApplyTemplateModificationsToWebProject(false, OverrideAllowApplyLayout.DoNotAllowButDoNotThrow);
		}

		bool checkHasAnyHtmlAttributesInHtmlTemplates()
		{
			// Searches all .html files in the templates folder of every linked template, using an
			// ordinal, case-sensitive match. The first hit ends the scan, and missing folders are
			// skipped.
			foreach(var webSettingsTemplateLink in _webProject.SettingsTemplateLink.TemplateLinks)
			{
				_cancelable.CheckThrowCancel();

				var ptp = webSettingsTemplateLink.GetTemplateProject();
				var templatesFolder = ptp.Settings.TemplatesFolder;
				if(templatesFolder.Exists)
				{
					foreach(var file in templatesFolder.GetFiles("*.html"))
					{
						_cancelable.CheckThrowCancel();

						Encoding enc;
						var text = UnicodeString.ReadTextFile(file, out enc);
						if(text.IndexOf("#html(", StringComparison.Ordinal) >= 0)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		void convertAttributes(ref int changeCount)
		{
			_cancelable.CheckThrowCancel();

			// We are going to do it very simply! Hard coded! It is incredible no one has ever done it like this so far!
			// This overrides normal behavior (even though I know there is little chance someone still has a custom template here)
			var pages = _webProject.PageManager.GetAllPagesDeep(PageActiveMode.All, PageRetrieveDirtyMode.DirtyAndClean, StoreInformation.All);
			foreach(var page in pages)
			{
				_cancelable.CheckThrowCancel();

				if(!page.IsProjectFolder)
				{
					var pageAttributes = _webProject.AttributeManager.GetAttributesByCategory("HTML", page);
					if(pageAttributes.Count > 0)
					{
						// get area infos
						var areaInfos = _webProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(page);

						// create pairs
						var pairs = makePairs(pageAttributes);

						foreach(var teaser in pairs)
						{
							createArticleOnPage(teaser, page, areaInfos);
							changeCount++;
						}
					}
				}
			}
			{
				// V11 has explicit page folders -> V12 has none -> move attributes
				var projectFolders = _webProject.PageManager.GetAllProjectFolders();
				foreach(var projectFolder in projectFolders)
				{
					_cancelable.CheckThrowCancel();

					var pfAttributes = _webProject.AttributeManager.GetAttributesByCategory("HTML", projectFolder);

					if(pfAttributes.Count > 0)
					{
						// Folder attributes move to the folder's inheritance root page. When that
						// page is null, the attributes are left untouched.
						var firstStandardPage = projectFolder.CheckGetInheritanceRootPage();
						if(firstStandardPage != null)
						{
							// get area infos
							var areaInfos = _webProject.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(firstStandardPage);

							// create pairs
							var pairs = makePairs(pfAttributes);

							foreach(var teaser in pairs)
							{
								createArticleOnPage(teaser, firstStandardPage, areaInfos);
								changeCount++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns one pair for each attribute whose name does not end in "_title". Item1 is the
		/// matching "&lt;name&gt;_title" attribute or null, and Item2 is the attribute itself. For
		/// example, "banner", "banner_title" and "fusszeile" give (banner_title, banner) and (null,
		/// fusszeile). A "_title" attribute without a base attribute is never paired, so it is
		/// neither converted nor deleted.
		/// </summary>
		static IEnumerable<MyTuple<WebAttribute, WebAttribute>> makePairs(List<WebAttribute> attributes)
		{
			var arr = new List<MyTuple<WebAttribute, WebAttribute>>();

			foreach(var attribute in attributes)
			{
				// Bilder haben auch eine Beschriftung und die muss abgefangen werden...
				if(!attribute.Name.EndsWith("_title", StringComparison.InvariantCultureIgnoreCase))
				{
					var titleName = string.Format("{0}_title", attribute.Name);
					var titleAttribute = attributes.Find(x => string.Equals(x.Name, titleName, StringComparison.InvariantCultureIgnoreCase));
					arr.Add(new MyTuple<WebAttribute, WebAttribute>(titleAttribute, attribute));
				}
			}

			return arr.ToArray();
		}

		void createArticleOnPage(MyTuple<WebAttribute, WebAttribute> teaser, WebPage page, WebPageAreaInfoCollection areaInfos)
		{
			if(!didCreateTeaserOnPage(teaser, page))
			{
				// Names are matched after invariant lowercasing. Names not listed return early, so
				// their attributes are not deleted or marked.
				var name = (teaser.Item2.Name ?? string.Empty).ToLowerInvariant();

				WebPageAreaInfo areaInfo;
				bool first;
				bool addParagraphToBack;

				// first is passed as the after argument: true appends the paragraph at the end of
				// the area and false moves it to 0. addParagraphToBack is passed as isActive. As a
				// result, "nach menü" and "nach logo" articles go to the top of the banner area
				// and are created inactive.
				switch(name)
				{
					case "banner":
						areaInfo = areaInfos.GetByNameIntelligent("banner");
						first = true;
						addParagraphToBack = true;
						break;

					case "fusszeile":
						areaInfo = areaInfos.GetByNameIntelligent("footer");
						first = true;
						addParagraphToBack = true;
						break;

					case "vor news":
						areaInfo = areaInfos.GetByNameIntelligent("news");
						first = false;
						addParagraphToBack = true;
						break;

					case "nach news":
						areaInfo = areaInfos.GetByNameIntelligent("news");
						first = true;
						addParagraphToBack = true;
						break;

					case "nach menü":
					case "nach logo":
						areaInfo = areaInfos.GetByNameIntelligent("banner");
						first = true;
						addParagraphToBack = false;
						break;

					default:
						return;
				}

				// A missing target area falls back to "standard", with the paragraph appended. If
				// that area is also missing, the upgrade throws with the teaser name.
				if(areaInfo == null)
				{
					areaInfo = areaInfos.GetByNameIntelligent("standard");
					first = true;
				}
				if(areaInfo == null)
					throw new Exception(string.Format(WebUpgradingResources.AreaForTeaserNotFound, name));

				var title = teaser.Item1 != null ? (teaser.Item1.Value ?? string.Empty) : string.Empty;
				var text = teaser.Item2 != null ? (teaser.Item2.Value ?? string.Empty) : string.Empty;
				// The article inherits to children when either the text attribute or the title
				// attribute did.
				var entail = (teaser.Item2 != null && teaser.Item2.Entail) || (teaser.Item1 != null && teaser.Item1.Entail);
				createArticleInArea(title, text, entail, page, areaInfo.Name, first, addParagraphToBack);

				// Delete after use
				if(teaser.Item1 != null)
				{
					teaser.Item1.Delete();
				}
				if(teaser.Item2 != null)
				{
					teaser.Item2.Delete();
				}

				// mark
				markTeaserCreatedOnPage(teaser, page);
			}
		}

		static string makeKey(MyTuple<WebAttribute, WebAttribute> teaser, WebPage page)
		{
			// The key uses the text attribute's name and the page ID, so each teaser on a page
			// gets its own key whether or not it has a title.
			return string.Format("{0}-{1}", teaser.Item2 == null ? null : teaser.Item2.Name, page.ID);
		}

		bool didCreateTeaserOnPage(MyTuple<WebAttribute, WebAttribute> teaser, WebPage page)
		{
			return _createdTeasersOnPage.Contains(makeKey(teaser, page));
		}

		void markTeaserCreatedOnPage(MyTuple<WebAttribute, WebAttribute> teaser, WebPage page)
		{
			_createdTeasersOnPage.Add(makeKey(teaser, page));
		}

		/// <summary>
		/// Stores the article first and then adjusts its paragraph. With after set, the paragraph
		/// count is taken after the store, so a count of 3 gives position 4. The order is written
		/// only when it differs.
		/// </summary>
		void createArticleInArea(string title, string text, bool entail, WebPage page, string areaName, bool after, bool isActive)
		{
			var style = getDefaultArticleStyle();
			var newArticle = WebProjectCreationController.CreateNewArticle(page, areaName, style, true);

			newArticle.Name = title;
			newArticle.Values["Text"] = text;
			newArticle.UseInheritanceToChildren = entail;
			newArticle.IsActive = isActive;
			newArticle.Store();

			var par = newArticle.Paragraph;
			// WORKAROUND because the particular InMemoryDelay sometimes does not work with the particular Paragraph layout in combination with an adapting style
			if(after)
			{
				// besser wäre es es vor dem neu storen zu setzen, aber dann geht das delay zu früh los
				var paragraphCount = _webProject.ParagraphManager.CountParagraphs(page.ID, areaName);
				if(par.OrderPosition != paragraphCount + 1)
				{
					par.OrderPosition = paragraphCount + 1;
					par.StoreOrderPosition();
				}
			}
			else
			{
				// otherwise the paragraph may be already on position 1 and therefore the script does not reorder
				if(par.OrderPosition != 0)
				{
					par.OrderPosition = 0;
					par.StoreOrderPosition();
				}
			}

			// create inheritance
			if(entail)
			{
				// Inheritance is propagated only for entailed articles, and only after the article
				// has been stored.
				_webProject.InheritancePropagationManager.NotifyPageItemChanged(newArticle, InheritancePageItemNotifyMode.AfterStoreNew);
			}
		}

		WebStyleBase getDefaultArticleStyle()
		{
			// The "Text" style is looked up with the Bubble kind; if it is not found, the upgrade
			// throws.
			var style = _webProject.StyleManager.GetArticleStyleByName("Text", WebStyleLookupKind.Bubble);
			if(style == null)
				throw new Exception(WebUpgradingResources.ArticleStyleTextNotFound);
			return style;
		}
	}
}
