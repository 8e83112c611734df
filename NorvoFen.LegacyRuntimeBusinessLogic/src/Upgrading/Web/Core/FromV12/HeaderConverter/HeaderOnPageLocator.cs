/*
 * Decides whether a page has an old-style header, and from which of three sources: header articles
 * on the page or its ancestors, the header_* page attributes, or the layout's stock image.
 * HasHeaderOnPage tries the allowed sources in the order the caller gives and reports the first
 * one that yields something. There are two attribute checks: one counts a header only when an
 * image is set, the other accepts any of image, title or text. The layout check depends only on
 * the project, so it gives the same answer for every page.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	internal class HeaderOnPageLocator
	{

		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;

		public HeaderOnPageLocator(IRuntimeBusinessLogicHost host, WebProject project)
		{
			_host = host;
			_project = project;
		}

		#region Public methods

		/// <summary>
		/// The order of allowedLocations sets the priority. For example, {Attribute, Article}
		/// reports Attribute when a page has both. An empty array, or no match, gives null, and an
		/// unknown enum value throws.
		/// </summary>
		public HeaderLocation? HasHeaderOnPage(WebPage page, HeaderLocation[] allowedLocations, bool allowInheritLookup)
		{
			foreach (var headerLocation in allowedLocations)
			{
				switch (headerLocation)
				{
					case HeaderLocation.Article:
						{
							var array = CheckGetLocaleHeaderOnPage(page);
							if (array.Length > 0)
							{
								return HeaderLocation.Article;
							}
							break;
						}

					case HeaderLocation.Attribute:
						{
							var attributes = CheckGetAttributeHeaderOnPage(page, allowInheritLookup);
							if (attributes != null)
							{
								return HeaderLocation.Attribute;
							}
							break;
						}

					case HeaderLocation.Layout:
						{
							// Every call reloads the project through HeaderImageFromLayoutLocator,
							// so this check costs the same on every page.
							var stockImage = CheckGetLayoutHeader();
							if (stockImage != null)
							{
								return HeaderLocation.Layout;
							}
						}
						break;
					default:
						throw new System.ArgumentOutOfRangeException();
				}
			}
			return null;
		}

		public WebArticle[] CheckGetLocaleHeaderOnPage(WebPage page)
		{
			// The search climbs from the page through ParentPageOrProjectFolder until null, and
			// the nearest level with any match wins. Only active items count. A match must be an
			// article whose area is "Header" by either area property and whose style name is
			// exactly "Header", compared case-sensitively.
			while (page != null)
			{
				var array =
					_project.PageManager.GetPageItems(page, PageRetrieveActiveMode.OnlyActive).Where(
						pi =>
						pi.Type == PageItemType.Article &&
						(pi.AreaName == "Header" || pi.AreaNameIntelligent == "Header")
						&& pi.StyleName == "Header").Cast<WebArticle>().ToArray();

				if (array.Length > 0)
				{
					return array;
				}
				page = page.ParentPageOrProjectFolder;
			}
			// An empty array rather than null, because callers test Length.
			return new WebArticle[0];
		}

		/// <summary>
		/// Carries the values read from the header_* attributes. PageID is the page that holds
		/// header_image, or 0 when there is no image attribute.
		/// </summary>
		public class AttributeInfo
		{
			public int PageID { get; set; }
			public string ImageOid { get; set; }
			public string Title { get; set; }
			public string Text { get; set; }
		}

		/// <summary>
		/// Without inherit lookup, any one of the three attributes coming from another page rejects
		/// the page. A result is built when any of image, title or text is non-empty, so title or
		/// text alone is enough.
		/// </summary>
		public static AttributeInfo ForceCheckGetAttributeHeaderOnPage(WebPage page, bool allowInheritLookup)
		{
			var htmlImageOnPage = page.GetInheritedAttribute("header_image");
			var titleOnPage = page.GetInheritedAttribute("header_title");
			var textOnPage = page.GetInheritedAttribute("header_text");
			if (!allowInheritLookup)
			{
				if ((htmlImageOnPage != null) && htmlImageOnPage.PageID != page.ID)
				{
					return null;
				}
				if ((titleOnPage != null) && titleOnPage.PageID != page.ID)
				{
					return null;
				}
				if ((textOnPage != null) && textOnPage.PageID != page.ID)
				{
					return null;
				}
			}
			string imageOid = (htmlImageOnPage == null) ? string.Empty : htmlImageOnPage.Value;
			string title = (titleOnPage == null) ? string.Empty : titleOnPage.Value;
			string text = (textOnPage == null) ? string.Empty : textOnPage.Value;
			var info = ((!string.IsNullOrEmpty(imageOid) || !string.IsNullOrEmpty(title)) || !string.IsNullOrEmpty(text)) ? new AttributeInfo
			{
				ImageOid = imageOid,
				Title = (title == "Inhalte bearbeiten") ? string.Empty : title,
				Text = (text == @"Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button ""Bearbeiten"".")
											? string.Empty
											: text, 
				PageID = (htmlImageOnPage == null) ? 0 : htmlImageOnPage.PageID
			} : null;
			return info;
		}

		/// <summary>
		/// Only header_image decides the outcome. Title or text without an image gives null, and
		/// the inherit restriction checks only where the image attribute comes from.
		/// </summary>
		public static AttributeInfo CheckGetAttributeHeaderOnPage(WebPage page, bool allowInheritLookup)
		{
			var htmlImageOnPage = page.GetInheritedAttribute("header_image");
			var titleOnPage = page.GetInheritedAttribute("header_title");
			var textOnPage = page.GetInheritedAttribute("header_text");
			if (!allowInheritLookup && htmlImageOnPage != null && htmlImageOnPage.PageID != page.ID)
			{
				return null;
			}
			string imageOid = (htmlImageOnPage == null) ? string.Empty : htmlImageOnPage.Value;
			string title = (titleOnPage == null) ? string.Empty : titleOnPage.Value;
			string text = (textOnPage == null) ? string.Empty : textOnPage.Value;
			var info = !string.IsNullOrEmpty(imageOid) ? new AttributeInfo
			{
				ImageOid = imageOid,
				Title = (title == "Inhalte bearbeiten") ? string.Empty : title,
				Text =
					(text ==
					 @"Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button ""Bearbeiten"".")
						? string.Empty
						: text,
				PageID = (htmlImageOnPage == null) ? 0 : htmlImageOnPage.PageID
			} : null;
			return info;
		}

		public LayoutStockImage CheckGetLayoutHeader()
		{
			return HeaderImageFromLayoutLocator.GetStockImage(_host, _project);
		}

		#endregion
	}
}
