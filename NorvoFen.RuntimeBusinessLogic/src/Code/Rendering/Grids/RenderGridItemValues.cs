/*
 * Holds what one grid item needs while it is rendered: menu page data, the page or database item,
 * item template, form element, a value dictionary, a new rendering context and flags for the
 * standard database templates. Apart from the PageItem fallback and the combined template flag it
 * only stores values.
 */
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
    public class RenderGridItemValues
    {
        #region Properties

        public int MenuItemPageID { get; set; }

        public bool MenuItemHasSubPages { get; set; }

        public WebPageItem PageItem
        {
            get
            {
                // With no page item set but a database item present, the getter returns the
                // database item's Database, so the value read can differ from the value last set.
                if (DBObjectBase.IsNullOrEmpty(_pageItem) && !DBObjectBase.IsNullOrEmpty(_databaseItem))
                {
                    return _databaseItem.Database;
                }
                return _pageItem;
            }
            set { _pageItem = value; }
        }

        public WebDatabaseItem DatabaseItem
        {
            get { return _databaseItem; }
            set { _databaseItem = value; }
        }

        public ItemTemplate ItemTemplate { get; set; }

        public WebFormAssetElement FormElement { get; set; }

        public StringObjectDictionary Values
        {
            get { return _values; }
            set { _values = value; }
        }

        public RenderingContext NewContext { get; set; }

        public bool IsDatabaseHeader { get; set; }

        public bool IsDatabaseUrl { get; set; }

        public bool IsDatabaseImage { get; set; }

        /// <summary>
        /// True when any one of the header, URL or image flags is set.
        /// </summary>
        public bool IsStandardDatabaseTemplate
        {
            get { return IsDatabaseHeader || IsDatabaseUrl || IsDatabaseImage; }
        }

        public bool IsForGuiOnly { get; set; }

        #endregion

        #region Private Member

        /// <summary>
        /// Starts as an empty dictionary, so Values is non-null unless the setter assigns null.
        /// </summary>
        private StringObjectDictionary _values = new StringObjectDictionary();
        private WebPageItem _pageItem;
        private WebDatabaseItem _databaseItem;

        #endregion
    }
}
