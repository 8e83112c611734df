/*
 * Turns page titles into headline articles for projects that qualify. CreateHeadlineArticles walks
 * every project folder and its global pages, and doProcessPage recurses through child pages.
 * Wherever the inherited show_pagetitle is true and no matching "Text" article exists, it creates
 * an h1 article named after the page in the "Standard" area, then switches the page's
 * show_pagetitle off. New articles go into the area's first paragraph and column, which
 * checkGetParagraph and checkGetColumn create and store when absent. Once all pages are done, the
 * page-title attribute is removed from the default.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.PageHeadlineConverter
{
	internal class PageHeadlineCreator
	{
		private const string AreaName = "Standard";
		private const string ArticleStyle = "Text";

		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;
		private readonly Cancelable _cancelable;

		[System.Diagnostics.DebuggerStepThrough]
		public PageHeadlineCreator(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
		{
			_host = host;
			_project = project;
			_cancelable = cancelable;
		}

		public void CreateHeadlineArticles()
		{
			// && binds tighter than ||, so this runs for a local layout whose default has the
			// show-page-title attribute, or for any project HeadlineLookupInfo accepts, whatever
			// its layout.
			if (LocalLayoutHelper.IsLocalLayout(_project) && HeadlineHelper.HasShowPageTitleAttributeInDefault(_project) || HeadlineLookupInfo.IsProcessableProject(_project))
			{
				_project.EnsureTemplatesLoaded();
				WebProjectFolderCollection allFolders = _project.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

				foreach (WebProjectFolder folder in allFolders)
				{
					CancelHelper.CheckThrowCancel(_cancelable, null);

					WebPageCollection pages = _project.PageManager.GetGlobalPages(folder, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);

					// The counter restarts in each folder, so cancellation is checked at the 20th,
					// 40th, ... page of a folder; a folder with fewer than 20 pages relies on the
					// per-folder check above.
					int counter = 0;
					foreach (WebPage page in pages)
					{
						// counter for checkpoints, checking cancel state every, here, 20 times
						if ((++counter) % 20 == 0)
						{
							CancelHelper.CheckThrowCancel(_cancelable, null); 
						}
						
						// Every page, nested children included, gets the level "h1".
						doProcessPage(page,"h1");
					}
				}

				HeadlineHelper.RemovePageTitleFromDefault(_project);
			}
		}

		private void doProcessPage(WebPage page, string hLevel)
		{
			// Children are handled before the page itself, so each child reads its inherited
			// show_pagetitle before this page's own attribute is set to false below.
			WebPageCollection childPages = page.ChildPages;
			foreach (WebPage childPage in childPages)
			{
				doProcessPage(childPage,hLevel);
			}

			{
				// true is passed as the fallback, so a page without the attribute is treated as
				// showing its title.
				bool showPageTitle = ConvertHelper.ToBoolean(page.GetInheritedAttributeValue("show_pagetitle"),true);
				
				if (showPageTitle)
				{
					string title = page.NameOrTitle;
					if(!string.IsNullOrWhiteSpace(title))
					{
						if(!doesHeadlineArticleAlreadyExists(page,title))
						{
							doCreateHeadlineArticle(page,title,hLevel);
						}
					}

					// The attribute is switched off even when the title is blank or a headline
					// already existed, so the page stops showing its title either way.
					page.SetAttribute("show_pagetitle", false.ToString(), null);
				}
			}
		}

		private static bool doesHeadlineArticleAlreadyExists(WebPage page, string title)
		{
			// A headline counts as existing when any article, active or inactive, in the
			// "Standard" area has the "Text" style and a name equal to the title, ignoring case.
			foreach (WebParagraph paragraph in page.GetParagraphs(AreaName))
			{
				foreach(WebPageItem pageItem in paragraph.GetPageItems(PageItemRetrieveActiveMode.ActiveAndInactive))
				{
					WebArticle article = pageItem as WebArticle;
					if (article != null)
					{
						if(string.Equals(article.StyleName, ArticleStyle, StringComparison.InvariantCultureIgnoreCase))
						{
							if (string.Equals(article.Name, title, StringComparison.InvariantCultureIgnoreCase))
							{
								return true;
							}
						}
					}
				}

			}
			return false;
		}

		private void doCreateHeadlineArticle(WebPage page, string title, string hLevel)
		{
			WebParagraph paragraph = checkGetParagraph(page);
			WebParagraphColumn column = checkGetColumn(paragraph);
			WebPageItemCollection items = column.GetPageItems(PageItemRetrieveActiveMode.ActiveAndInactive);
			// One less than the first listed item's position puts the new article ahead of that
			// item; e.g. a first item at 5 gives 4, and an empty column gives 0.
			int position = items.Count > 0 ? (items[0].OrderPosition - 1) : 0;

			// first get article style "Text" and then create new article for paragraph in area
			WebArticleStyle articleStyle = _project.StyleManager.GetArticleStyleByName(ArticleStyle, WebStyleLookupKind.Bubble);
			
			// The article is created for the area here, and the links to the chosen paragraph and
			// column are set below before it is stored.
			WebArticle article = WebProjectCreationController.CreateNewArticle(page, AreaName, articleStyle, true);

			// set ordering position: move to first...
			article.Name = title;
			article.NameLevel = hLevel;
			article.UseInheritanceToChildren = false;
			article.OrderPosition = position;

			// set paragraph and paragraph column relation!
			article.Paragraph = paragraph;
			article.ParagraphColumn = column;

			article.Store();
		}

		private WebParagraph checkGetParagraph(IWebPage page)
		{
			WebParagraphCollection paragraphs = _project.ParagraphManager.GetParagraphsForPageAndArea(page.ID, AreaName);
			WebParagraph paragraph = paragraphs.Count > 0 ? paragraphs[0] : null;
			if (paragraph == null)
			{
				// The new paragraph is stored at once so that its ID is available to the column
				// that checkGetColumn creates.
				paragraph = new WebParagraph(_project){PageID = page.ID,AreaName = AreaName, OrderPosition = 0};
				paragraph.Store();
			}
			return paragraph;
		}

		private WebParagraphColumn checkGetColumn(WebParagraph para)
		{
			WebParagraphColumnCollection columns = para.Columns;
			WebParagraphColumn column = columns.Count > 0 ? columns[0] : null;
			if (column == null)
			{
				// The column takes its page ID and area name from its paragraph, so it sits in the
				// same page and area.
				column = new WebParagraphColumn(_project){ParagraphID = para.ID,PageID = para.PageID,AreaName = para.AreaName,OrderPosition = 0};
				column.Store();
			}
			return column;
		}

	}
}
