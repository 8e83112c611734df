/*
 * Rebuilds a project's whole font usage record and web-font history from scratch. It clears every
 * usage entry, then runs the handler for the project and the layout variant. Next it handles each
 * page and, nested below it, its containers, paragraphs, columns and articles, followed by all
 * attributes and page attributes. Finally the history is emptied and refilled from the web fonts
 * that the usage controller reports as needed.
 */
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{
	public sealed class WebProjectWebFontsAllParser
	{
		private WebProject _project;

		public WebProjectWebFontsAllParser(WebProject project)
		{
			_project = project;
		}
		// ReSharper disable once MethodTooLong
		public void Parse()
		{
			// This clear is not gated by Enabled, so with handling disabled the record ends up
			// empty.
			new ActuallyUsedFontsController(_project).RemoveAllFonts(true);

			new ProjectFontUsageHandler(_project).HandleModified(_project);
			new LayoutFontUsageHandler(_project).HandleModified(_project.GetVariant(true));

			// All active modes, dirty modes and flavors are included, so inactive pages are parsed
			// too; the article handler still drops inactive articles.
			var ids = _project.PageManager.GetAllPageIDsDeep(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All);
			ids.ForEach(pID =>
			{
				var page = _project.PageManager.GetPageByID(pID);
				new PageFontUsageHandler(_project).HandleModified(page);

				page?.GetContainers().ForEach(cont =>
				{
					new ContainerFontUsageHandler(_project).HandleModified(cont);

					cont.Paragraphs?.ForEach(para =>
					{
						new ParagraphFontUsageHandler(_project).HandleModified(para);

						para.Columns?.ForEach(col =>
						{
							new ParagraphColumnFontUsageHandler(_project).HandleModified(col);

							col.GetArticles(ArticleActiveMode.All).ForEach(art =>
							{
								new ArticleFontUsageHandler(_project).HandleModified(art);
							});
						});
					});
				});
			});

			_project.AttributeManager.GetAttributes().ForEach(attr =>
			{
				new AttributeFontUsageHandler(_project).HandleModified(attr);
			});

			_project.AttributeManager.GetAllPageAttributes().ForEach(attr =>
			{
				new AttributeFontUsageHandler(_project).HandleModified(attr);
			});

			var hc = new WebProjectWebFontsHistoryController(_project.SettingsDynamic);
			hc.RemoveAllFontFamilies();
			var webFonts = new ActuallyUsedFontsController(_project).GetAllWebFontsThatNeedToBeIncluded(null, false);
			if (webFonts == null)
			{
				return;
			}

			// Each family is added with the same value 10; a null result leaves the history empty.
			webFonts.ForEach(f => hc.AddUsedFontFamily(f.Family, 10));
		}
	}
}
