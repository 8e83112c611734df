/*
 * Base class for IRenderingInputOutputContexts implementations. It stores the web project passed
 * in and leaves every interface member abstract for subclasses to answer.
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
	public abstract class BaseRenderingInputOutputContexts : IRenderingInputOutputContexts
	{
		private readonly WebProject _webProject;

		/// <summary>
		/// The project is fixed at construction and exposed read-only through WebProject.
		/// </summary>
		protected BaseRenderingInputOutputContexts(WebProject webProject)
		{
			_webProject = webProject;
		}

		public WebProject WebProject
		{
			get { return _webProject; }
		}

		#region IRenderingInputOutputContexts Members

		public abstract WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page,
		                                                          int pageItemID, string areaName);

		public abstract IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page,
															 int pageItemID, string areaName);

		public abstract ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject,
														StoreInformation storeInformation);

		public abstract bool AllAddRenderedPagesToBeAddedToPublishing { get; }

		#endregion
	}
}
