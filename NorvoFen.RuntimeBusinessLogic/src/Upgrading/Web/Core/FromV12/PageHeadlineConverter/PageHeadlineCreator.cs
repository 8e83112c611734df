/*
 * Replaces the rendered page title with explicit headline articles. CreateHeadlineArticles runs
 * when the project has a local layout whose default carries the show-page-title attribute, or when
 * HeadlineLookupInfo accepts the project. It loads the templates and walks every page under every
 * project folder, handling children before parents. A page whose inherited "show_pagetitle" is
 * true gets a Text-style article named after its title, placed before the items of the first
 * column in the first "Standard" paragraph, unless such an article already exists. The page then
 * gets "show_pagetitle" set to false, and afterwards the attribute is removed from the default.
 */
using System;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.IO;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.PageHeadlineConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	internal class PageHeadlineCreator
	{
		private const string AreaName = "Standard";
		private const string ArticleStyle = "Text";

		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;
		private readonly Cancelable _cancelable;

		[DebuggerStepThrough]
		public PageHeadlineCreator(IRuntimeBusinessLogicHost host, WebProject project, Cancelable cancelable)
		{
			_host = host;
			_project = project;
			_cancelable = cancelable;
		}

		public void CreateHeadlineArticles()
		{
			if ((LocalLayoutHelper.IsLocalLayout(_project) && HeadlineHelper.HasShowPageTitleAttributeInDefault(_project)) || HeadlineLookupInfo.IsProcessableProject(_project))
			{
				_project.EnsureTemplatesLoaded();

				var pfs = _project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All);
				foreach (var pf in pfs)
				{
					_cancelable.CheckThrowCancel();
					var pages1 = _project.PageManager.GetGlobalPages(pf, PageActiveMode.All, PageVisibleMode.All);
					// Cancellation is checked once per folder and on every 20th top-level page.
					// Pages reached by recursing into children are not counted.
					var i1 = 0;
					foreach (var currentPage in pages1)
					{
						i1 += 1;
						if (i1 % 20 == 0)
						{
							_cancelable.CheckThrowCancel();
						}
						doProcessPage(currentPage, "h1");
					}
				}
				HeadlineHelper.RemovePageTitleFromDefault(_project);
			}
		}

		private void doProcessPage(WebPage page, string hLevel)
		{
			// Children are handled first because they read the inherited attribute. Setting the
			// parent to false first would make its children inherit false and lose their
			// headlines.
			var childs = page.ChildPages;
			foreach (var p in childs)
			{
				doProcessPage(p, hLevel);
			}

			var showTitle = ConvertHelper.ToBoolean(page.GetInheritedAttributeValue("show_pagetitle"), true);
			if (showTitle)
			{
				var pageTitle = page.NameOrTitle;
				if (!string.IsNullOrWhiteSpace(pageTitle) && !doesHeadlineArticleAlreadyExists(page, pageTitle))
				{
					doCreateHeadlineArticle(page, pageTitle, hLevel);
				}
				// The attribute is cleared even when no article was created, for a blank title or
				// an existing headline, so the title is switched off on every page that showed it.
				page.SetAttribute("show_pagetitle", bool.FalseString, null);
			}
		}

		/// <summary>
		/// Matching inactive items too, by Text style and case-insensitive name, makes a repeated
		/// run skip pages that already have their headline.
		/// </summary>
		private static bool doesHeadlineArticleAlreadyExists(WebPage page, string title)
		{
			foreach (var par in page.GetParagraphs(AreaName))
			{
				foreach (var pageItem in par.GetPageItems(PageItemRetrieveActiveMode.ActiveAndInactive))
				{
					var article = pageItem as WebArticle;
					if (article != null && string.Equals(article.StyleName, ArticleStyle, StringComparison.InvariantCultureIgnoreCase) && string.Equals(article.Name, title, StringComparison.InvariantCultureIgnoreCase))
					{
						return true;
					}
				}
			}
			return false;
		}

		private void doCreateHeadlineArticle(WebPage page, string title, string hLevel)
		{
			// Paragraph
			var para = checkGetParagraph(page);

			// Column
			var column = checkGetColumn(para);
			var colPageItems = column.GetPageItems(PageItemRetrieveActiveMode.ActiveAndInactive);
			// Places the new article one slot before the first item returned for the column. For
			// example, a first item at position 3 gives 2, and an empty column gives 0.
			var orderPos = colPageItems.Count > 0 ? colPageItems[0].OrderPosition - 1 : 0;

			// create Article
			var style = _project.StyleManager.GetArticleStyleByName(ArticleStyle, WebStyleLookupKind.Bubble);
			var article = WebProjectCreationController.CreateNewArticle(page, AreaName, style, true);

			// populate
			article.Name = title;
			article.NameLevel = hLevel;
			// Keeps the headline on this page only; each child page gets its own headline from its
			// own title.
			article.UseInheritanceToChildren = false;
			article.OrderPosition = orderPos;
			article.Paragraph = para;
			article.ParagraphColumn = column;
			article.Store();
		}

		/// <summary>
		/// Reuses the first paragraph of the "Standard" area, or creates and stores a new one at
		/// order 0 so it has an ID the column can refer to.
		/// </summary>
		private WebParagraph checkGetParagraph(IWebPage page)
		{
			var paras = _project.ParagraphManager.GetParagraphsForPageAndArea(page.ID, AreaName);
			var para = paras.Count > 0 ? paras[0] : null;
			if (para == null)
			{
				para = new WebParagraph(_project) { PageID = page.ID, AreaName = AreaName, OrderPosition = 0 };
				para.Store();
			}
			return para;
		}

		/// <summary>
		/// Follows the same reuse-or-create rule for the paragraph's first column; a new column
		/// copies its page and area from the paragraph.
		/// </summary>
		private WebParagraphColumn checkGetColumn(WebParagraph para)
		{
			var cols = para.Columns;
			var col = cols.Count > 0 ? cols[0] : null;
			if (col == null)
			{
				col = new WebParagraphColumn(_project) { ParagraphID = para.ID, PageID = para.PageID, AreaName = para.AreaName, OrderPosition = 0 };
				col.Store();
			}
			return col;
		}
	}
}
