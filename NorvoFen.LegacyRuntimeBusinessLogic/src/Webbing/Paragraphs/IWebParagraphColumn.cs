/*
 * A column inside a paragraph, with its own database ID and order position; GetPageItems returns
 * the column's page items as a WebPageItemCollection, filtered by the same active-state mode that
 * IWebParagraph.GetColumns takes.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
	public interface IWebParagraphColumn
	{
		int DatabaseID { get; }
		int OrderPosition { get; }
		IWebParagraph Paragraph { get; }

		WebPageItemCollection GetPageItems(PageItemRetrieveActiveMode retrieveActiveMode);
	}
}
