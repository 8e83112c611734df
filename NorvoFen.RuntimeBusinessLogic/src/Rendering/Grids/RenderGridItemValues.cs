/*
 * Holds the data for one grid row: the page, database item, paragraph, item template or form
 * element it renders, a set of named values, and the rendering context for nested output. Grid
 * classes fill instances while preparing rows and read them back while formatting each row.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBase.Model;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids
{
    public class RenderGridItemValues
    {
        #region Public Members

        public int MenuItemPageID { get; set; }
        public bool MenuItemHasSubPages { get; set; }

        WebPageItem _pageItem;
        /// <summary>
        /// Falls back to the database item's Database when no page item was set and a database item
        /// exists. Otherwise it returns the stored page item, which may be null.
        /// </summary>
        public WebPageItem PageItem
        {
            get
            {
                if (EmptyHelper.IsNullOrEmpty(_pageItem) && !EmptyHelper.IsNullOrEmpty(DatabaseItem))
                {
                    return DatabaseItem.Database;
                }
                else
                {
                    return _pageItem;
                }
            }
            set
            {
                _pageItem = value;
            }
        }

        public WebDatabaseItem DatabaseItem { get; set; }

        public IWebParagraph Paragraph { get; set; }
        public IWebParagraphColumn ParagraphColumn { get; set; }
        
        
        public ItemTemplate ItemTemplate { get; set; }
        public WebFormAssetElement FormElement { get; set; }
        StringObjectDictionary _values = new StringObjectDictionary();
        /// <summary>
        /// Starts as an empty dictionary. The setter replaces the whole dictionary rather than
        /// merging into it.
        /// </summary>
        public StringObjectDictionary Values { get { return _values; } set { _values = value; } }
        /// <summary>
        /// Context used for output nested under this row, such as the sub-menu built for a menu
        /// row.
        /// </summary>
        public RenderingContext NewContext { get; set; }

        public bool IsDatabaseHeader { get; set; }
        public bool IsDatabaseUrl { get; set; }
        public bool IsDatabaseImage { get; set; }

        #endregion
    }
}
