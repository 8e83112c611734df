/*
 * Abstract base for rendering contexts. It holds the WebProject that subclasses query. Each
 * subclass decides where a page area's page items and paragraphs come from, where a rendered page
 * is written, and whether rendered pages are added to publishing. The constructor only stores the
 * project and does not check it for null.
 */
#region

using System;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Contexts
{
	public abstract class BaseRenderingInputOutputContexts : IRenderingInputOutputContexts
	{
		private readonly WebProject _webProject;

		#region Properties

		public WebProject WebProject
		{
			get { return _webProject; }
		}

		#endregion

		#region Constructors

		protected BaseRenderingInputOutputContexts(WebProject webProject)
		{
			_webProject = webProject;
		}

		#endregion

		#region IRenderingInputOutputContexts Members

		public abstract WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName);
		public abstract IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName);
		public abstract ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation);

		/// <summary>
		/// True means rendered pages are queued for publishing. Printing returns false because its
		/// output goes to a temporary file.
		/// </summary>
		public abstract Boolean AllAddRenderedPagesToBeAddedToPublishing { get; }

		#endregion
	}
}
