/*
 * Standard rendering context that reads area content from the project's managers. A pageItemID of
 * zero or less selects the whole area of the given page, filtered by an active mode that
 * RenderAreaParagraphsGrid derives from the output flavor. A positive ID renders only that one
 * page item, wrapped in an in-memory paragraph with a single column. The output path comes from
 * the page manager, and rendered pages are added to publishing.
 */
#region

using System;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using MemoryWebParagraphColumn = NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.MemoryWebParagraphColumn;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using MemoryWebParagraph = NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.MemoryWebParagraph;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Contexts
{
	public class NormalRenderingInputOutputContexts : BaseRenderingInputOutputContexts
	{
		#region Constructors

		public NormalRenderingInputOutputContexts(WebProject webProject) : base(webProject)
		{
		}

		#endregion

		#region Base Members

		public override bool AllAddRenderedPagesToBeAddedToPublishing
		{
			get { return true; }
		}

		#endregion

		#region IRenderingInputOutputContexts Members

		public override WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName)
		{
			// Zero or negative means no single item was requested, so the whole area is used.
			if (pageItemID <= 0)
			{
				return WebProject.PageManager.GetPageItems(page, areaName, RenderAreaParagraphsGrid.CalculateActiveMode(currentlyRenderedOutputFlavor, WebProject));
			}
			else
			{
				// The page and area are ignored here; only the item with this ID is returned.
				return new WebPageItemCollection {WebProject.PageItemManager.GetPageItemByID(pageItemID)};
			}
		}
		
		public override IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName)
		{
			if (pageItemID <= 0)
			{
				var paragraphCollection = WebProject.ParagraphManager.GetParagraphsForPageAndArea(page.ID, areaName, RenderAreaParagraphsGrid.CalculateActiveMode(currentlyRenderedOutputFlavor, WebProject));

				// Converts the collection into an interface array, one cast per paragraph.
				return Array.ConvertAll(paragraphCollection.ToArray(), x => (IWebParagraph)x);
			}
			else
			{
				// Builds a synthetic paragraph around the item. The column holds the item and
				// points back to the paragraph, and the paragraph's Columns holds that one column,
				// so the two are linked both ways.
				var memoryWebParagraph = new MemoryWebParagraph(WebProject);
				var webParagraphColumn = new MemoryWebParagraphColumn(WebProject);
				webParagraphColumn.PageItems.Add(WebProject.PageItemManager.GetPageItemByID(pageItemID));
				webParagraphColumn.Paragraph = memoryWebParagraph;
				memoryWebParagraph.Columns = new IWebParagraphColumn[] {webParagraphColumn};

				return new IWebParagraph[] {memoryWebParagraph};
			}
		}

		public override ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation)
		{
			return WebProject.PageManager.GetAbsolutePageOutputFilePath(page, templateProject, storeInformation);
		}

		#endregion
	}
}
