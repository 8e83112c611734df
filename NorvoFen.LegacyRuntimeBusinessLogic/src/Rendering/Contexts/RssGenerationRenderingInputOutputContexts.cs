/*
 * Rendering context that narrows every area to one fixed page item. Any area query, whatever its
 * flavor, page, item ID or area name, returns just that item, either in a one-item collection or
 * inside a single in-memory paragraph with one column. Output paths come from the project's page
 * manager, and every rendered page is reported as to be added to publishing.
 */
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts
{
	public class RssGenerationRenderingInputOutputContexts : BaseRenderingInputOutputContexts
	{
		private readonly IRenderingInputOutputContexts _cloneFrom;
		private readonly WebPageItem _pageItem;

		public RssGenerationRenderingInputOutputContexts(IRenderingInputOutputContexts cloneFrom, WebProject webProject, WebPageItem pageItem) : base(webProject)
		{
			_cloneFrom = cloneFrom;
			_pageItem = pageItem;
		}

		public override bool AllAddRenderedPagesToBeAddedToPublishing
		{
			get { return true; }
		}

		public override WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page,
		                                                          int pageItemID, string areaName)
		{
			WebPageItemCollection result = new WebPageItemCollection();
			result.Add(_pageItem);
			return result;
		}

		public override IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page,
		                                                     int pageItemID, string areaName)
		{
			MemoryWebParagraph paragraph = new MemoryWebParagraph(WebProject);
			MemoryWebParagraphColumn column = new MemoryWebParagraphColumn(WebProject);
			// The column and paragraph point to each other: the column holds the item and a back
			// reference to the paragraph, which lists that column as its only entry.
			column.PageItems.Add(_pageItem);
			column.Paragraph = paragraph;
			paragraph.Columns = new IWebParagraphColumn[] {column};

			return new IWebParagraph[] {paragraph};
		}

		public override ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject,
		                                              StoreInformation storeInformation)
		{
			return WebProject.PageManager.GetAbsolutePageOutputFilePath(page, templateProject, storeInformation);
		}
	}
}
