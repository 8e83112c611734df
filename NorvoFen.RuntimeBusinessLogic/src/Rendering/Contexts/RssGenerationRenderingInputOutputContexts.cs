/*
 * Rendering context that always renders the single page item given at construction. It ignores the
 * page, area, pageItemID and flavor it is asked about. Its paragraphs are one in-memory paragraph
 * whose single column holds that item, which is the same wrapping the normal context uses for a
 * single item. The output path comes from the page manager, and rendered pages are added to
 * publishing.
 */
#region

using System;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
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
	public class RssGenerationRenderingInputOutputContexts : BaseRenderingInputOutputContexts
	{
		private readonly IRenderingInputOutputContexts _cloneFrom;
		private readonly WebPageItem _pageItem;

		#region Constructors

		public RssGenerationRenderingInputOutputContexts(IRenderingInputOutputContexts cloneFrom, WebProject webProject, WebPageItem pageItem) : base(webProject)
		{
			_cloneFrom = cloneFrom;
			_pageItem = pageItem;
		}

		#endregion

		#region Base Members

		public override Boolean AllAddRenderedPagesToBeAddedToPublishing
		{
			get { return true; }
		}

		#endregion

		#region IRenderingInputOutputContexts Members

		public override WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName)
		{
			// Returns the same item on every call, whatever area is requested.
			return new WebPageItemCollection {_pageItem};
		}

		public override IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName)
		{
			// A new paragraph and column are built on each call. The column and the paragraph
			// reference each other.
			var memoryWebParagraph = new MemoryWebParagraph(WebProject);
			var webParagraphColumn = new MemoryWebParagraphColumn(WebProject);
			webParagraphColumn.PageItems.Add(_pageItem);
			webParagraphColumn.Paragraph = memoryWebParagraph;
			memoryWebParagraph.Columns = new IWebParagraphColumn[] {webParagraphColumn};

			return new IWebParagraph[] {memoryWebParagraph};
		}

		public override ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation)
		{
			return WebProject.PageManager.GetAbsolutePageOutputFilePath(page, templateProject, storeInformation);
		}

		#endregion
	}
}
