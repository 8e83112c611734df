/*
 * Describes one category in the page item selection, giving its sort key, display name and image
 * key; setting CategoryType fills the first sort position, the alternative display name and the
 * image key together.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Styles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
    public class PageItemSelectCategoryInformation
    {
        /// <summary>
        /// Localized name for the category type, shown instead of the entry name when the entry
        /// name is the standard category name.
        /// </summary>
        private string _alternativeEntryName;
        private PageItemSelectCategoryType _categoryType;
        private string _entryName;

        internal int FirstOrderPosition { get; private set; }

        internal int SecondOrderPosition { get; set; }

        internal int ThirdOrderPosition { get; set; }

        /// <summary>
        /// Packs three positions into one integer, highest weight first: positions 1, 2, 3 give
        /// 16777216 + 131072 + 768 = 16909056; the value orders by first, then second, then third
        /// position as long as the lower positions stay below 256.
        /// </summary>
        public int CompareItem { get { return (FirstOrderPosition << 24) + (SecondOrderPosition << 16) + (ThirdOrderPosition << 8); } }

        public string CategoryInternalName
        {
            get
            {
                // Before CategoryType is set the alternative name is null, so a standard entry has
                // a null name until then.
                return _entryName == WebStyleManager.StandardCategoryName ? _alternativeEntryName : _entryName;
            }
            internal set
            {
                _entryName = value;
            }
        }

        internal string RawEntryName
        {
            get { return _entryName; }
        }

        public PageItemSelectCategoryType CategoryType
        {
            get { return _categoryType; }
            set
            {
                _categoryType = value;
                // Articles, databases and forms share first position 0 and widgets get 1, so a
                // widget gets the larger CompareItem.
                switch (_categoryType)
                {
                    case PageItemSelectCategoryType.Article:
                    case PageItemSelectCategoryType.Database:
                    case PageItemSelectCategoryType.Form:
                        FirstOrderPosition = 0;
                        break;
                    case PageItemSelectCategoryType.Widget:
                        FirstOrderPosition = 1;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                switch (_categoryType)
                {
                    case PageItemSelectCategoryType.Article:
                        _alternativeEntryName = Properties.Resources.PageItemSelectCategoryInformation_CategoryType_Articles;
                        ImageKey = "articles";
                        break;
                    case PageItemSelectCategoryType.Database:
                        _alternativeEntryName = Properties.Resources.PageItemSelectCategoryInformation_CategoryType_Databases;
                        ImageKey = "databases";
                        break;
                    case PageItemSelectCategoryType.Widget:
                        _alternativeEntryName = Properties.Resources.PageItemSelectCategoryInformation_CategoryType_Active_objects;
                        ImageKey = "activeobjects";
                        break;
                    case PageItemSelectCategoryType.Form:
                        _alternativeEntryName = Properties.Resources.PageItemSelectCategoryInformation_CategoryType_Forms;
                        ImageKey = "forms";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string ImageKey { get; private set; }

        public override string ToString()
        {
            // Returns the resolved display name, so anything that shows this object as text shows
            // the localized name for the standard category.
            return CategoryInternalName;
        }
    }
}
