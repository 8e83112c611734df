/*
 * Rendering context for printing a set of pages at once. It ignores the page, pageItemID and
 * flavor it is given. For the requested area it concatenates the only-active page items or
 * paragraphs of each page ID passed to the constructor, in array order. Output goes to the
 * project's temp folder, named after the page, and rendered pages are not added to publishing.
 */
#region

using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Data.Caching;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Contexts
{
	public class PrintingRenderingInputOutputContexts : BaseRenderingInputOutputContexts
	{
		/// <summary>
		/// The order of these IDs sets the output order, and an ID listed twice contributes its
		/// content twice.
		/// </summary>
		private readonly Int32[] _pageIDs;

		#region Constructors

		public PrintingRenderingInputOutputContexts(WebProject webProject, Int32[] pageIDs) : base(webProject)
		{
			this._pageIDs = pageIDs;
		}

		#endregion

		#region Base Members

		public override bool AllAddRenderedPagesToBeAddedToPublishing
		{
			get { return false; }
		}

		#endregion

		#region IRenderingInputOutputContexts Members

		public override WebPageItemCollection GetPageItemsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName)
		{
			var webPageItemCollections = new WebPageItemCollection();

			foreach (var p in this._pageIDs)
			{
				// Uses cached page data when it is available.
				var w = WebProject.PageManager.GetPageByID(p, DataCacheUsage.UseIfAvailable);
				webPageItemCollections.AddRange(WebProject.PageManager.GetPageItems(w, areaName, PageItemRetrieveActiveMode.OnlyActive));
			}

			return webPageItemCollections;
		}

		public override IWebParagraph[] GetParagraphsForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, Int32 pageItemID, String areaName)
		{
			var webParagraphs = new List<IWebParagraph>();

			foreach (var p in this._pageIDs)
			{
				var webParagraphCollection = WebProject.ParagraphManager.GetParagraphsForPageAndArea(p, areaName, PageItemRetrieveActiveMode.OnlyActive);
				// Paragraphs keep their order within each page and follow the order of the page
				// IDs.
				webParagraphCollection.ForEach(webParagraphs.Add);
			}

			return webParagraphs.ToArray();
		}

		public override ZlpFileInfo GetOutputFilePath(WebPage page, TemplateProject templateProject, StoreInformation storeInformation)
		{
			// FileName and FileType are joined with no separator, so "index" and ".html" give
			// TempFolder/index.html.
			return new ZlpFileInfo(ZlpPathHelper.Combine(WebProject.SettingsGeneral.TempFolder.FullName, page.FileName + page.FileType));
		}

		#endregion
	}
}
