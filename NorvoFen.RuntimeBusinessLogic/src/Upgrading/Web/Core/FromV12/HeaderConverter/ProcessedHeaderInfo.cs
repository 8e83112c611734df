/*
 * Holds the record of one page whose old header was converted: the page itself, the ID and values
 * of the page item created for it, and where and how the old header was found on the page.
 */
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	[System.Diagnostics.DebuggerDisplay("Page = [ID: {Page.ID}, name = {Page.Name}, parent page ID = {Page.ParentPageID}], created page item ID = {CreatedPageItemID}")]
	class ProcessedHeaderInfo
	{
		public WebPage Page { get; set; }
		public int CreatedPageItemID { get; set; }

		/// <summary>
		/// ProcessedHeaderInfoHelper compares these values between a page and its parent page to
		/// find a parent whose header matches.
		/// </summary>
		public StringObjectDictionary CreatedPageItemValues { get; set; }

		public HeaderLocation OldHeaderLocation { get; set; }
		public WebArticle[] OldHeaderArticleInfos { get; set; }
		public HeaderOnPageLocator.AttributeInfo OldHeaderAttributeInfo { get; set; }
		public LayoutStockImage OldHeaderLayoutInfo { get; set; }

		public ProcessedHeaderInfo()
		{
		}
	}
}
