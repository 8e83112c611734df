using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
	/// <summary>
	/// Encapsulates an item template with different current values. 
	/// These values are specific to one grid row.
	/// </summary>
	public class RenderGridItemValues
	{
		/// <summary>
		/// The page id of the current menu item.
		/// </summary>
		public int MenuItemPageID { get; set; }

		/// <summary>
		/// Determines whether the current page has sub pages.
		/// </summary>
		public bool MenuItemHasSubPages { get; set; }

		/// <summary>
		/// If the rendering grid is connected to a web page, i.e. the
		/// grid that shows all pages, this property gives access to the
		/// parent web page object.
		/// </summary>
		public WebPageItem PageItem
		{
			get
			{
				// When no page item was set, this falls back to the database that owns the
				// database item.
				return _pageItem.IsNullOrEmpty() && !DatabaseItem.IsNullOrEmpty()
					? DatabaseItem.Database
					: _pageItem;
			}
			set { _pageItem = value; }
		}

		/// <summary>
		/// A reference to a database item.
		/// </summary>
		public WebDatabaseItem DatabaseItem { get; set; }

		/// <summary>
		/// A reference to a paragraph.
		/// </summary>
		public IWebParagraph Paragraph { get; set; }

		/// <summary>
		/// A reference to a column
		/// </summary>
		public IWebParagraphColumn ParagraphColumn { get; set; }

		/// <summary>
		/// Gets or sets the item template for the current RenderGrid item.
		/// </summary>
		public ItemTemplate ItemTemplate { get; set; }

		/// <summary>
		/// The form element of the current grid item.
		/// </summary>
		public WebFormAssetElement FormElement { get; set; }

		/// <summary>
		/// Gets or sets the list of item values.
		/// </summary>
		public StringObjectDictionary Values
		{
			get { return _values; }
			set { _values = value; }
		}

		/// <summary>
		/// New rendering context
		/// </summary>
		public RenderingContext NewContext { get; set; }

		public bool IsDatabaseHeader { get; set; }

		public bool IsDatabaseUrl { get; set; }

		public bool IsDatabaseImage { get; set; }

		/// <summary>
		/// Starts non-null, so callers can index Values without creating it first.
		/// </summary>
		private StringObjectDictionary _values = new StringObjectDictionary();

		private WebPageItem _pageItem;
	}
}
