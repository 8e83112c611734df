/*
 * A paragraph exposes its database ID and order position and hands out its columns, filtered by
 * page item active state; each IWebParagraphColumn links back to it through its Paragraph
 * property.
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
	public interface IWebParagraph
	{
		int DatabaseID { get; }
		int OrderPosition { get; }

		IWebParagraphColumn[] GetColumns(PageItemRetrieveActiveMode retrieveActiveMode);
	}
}
