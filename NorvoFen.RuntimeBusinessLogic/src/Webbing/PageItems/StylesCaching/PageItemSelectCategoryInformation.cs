/*
 * Describes one category in a page item selection list: its type, its display name and an image
 * key. Setting CategoryType fixes the first sort position, picks a localized fallback name and
 * sets the image key. CategoryInternalName uses that fallback name when the raw name is the
 * standard category name. CompareItem packs the three positions into one integer for ordering.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Styles;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.StylesCaching {

    public class PageItemSelectCategoryInformation {

        /// <summary>
        /// Localized name chosen by CategoryType; shown in place of the standard category name.
        /// </summary>
        private string _alternativeEntryName;
        private PageItemSelectCategoryType _categoryType;
        private string _entryName;

        internal int FirstOrderPosition { get; private set; }

        internal int SecondOrderPosition { get; set; }

        internal int ThirdOrderPosition { get; set; }

        /// <summary>
        /// Each position sits in its own byte, highest first; for example, a widget with second 2
        /// and third 3 gives (1&lt;&lt;24)+(2&lt;&lt;16)+(3&lt;&lt;8) = 16909056.
        /// </summary>
        public int CompareItem { get { return (FirstOrderPosition << 24) + (SecondOrderPosition << 16) + (ThirdOrderPosition << 8); } }

        public string CategoryInternalName {
            // The setter stores the raw name; the getter swaps in the localized name only for the
            // standard category.
            get { return (_entryName == WebStyleManager.StandardCategoryName) ? _alternativeEntryName : _entryName; }
            internal set { _entryName = value; }
        }

        /// <summary>
        /// Gives the stored name without the standard-name substitution.
        /// </summary>
        internal string RawEntryName { get { return _entryName; } }

        public PageItemSelectCategoryType CategoryType {
            get { return _categoryType; }
            set {
                _categoryType = value;
                // Articles, databases and forms share first position 0 and widgets get 1, so
                // widgets sort after the other three types.
                switch (_categoryType) {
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
                // Any type not handled here throws, so the fallback name and image key always
                // match the type set.
                switch (_categoryType) {
                    case PageItemSelectCategoryType.Article:
                        _alternativeEntryName = Resources.PageItemSelectCategoryInformation_CategoryType_Articles;
                        ImageKey = "articles";
                        break;

                    case PageItemSelectCategoryType.Database:
                        _alternativeEntryName = Resources.PageItemSelectCategoryInformation_CategoryType_Databases;
                        ImageKey = "databases";
                        break;

                    case PageItemSelectCategoryType.Widget:
                        _alternativeEntryName = Resources.PageItemSelectCategoryInformation_CategoryType_Active_objects;
                        ImageKey = "activeobjects";
                        break;

                    case PageItemSelectCategoryType.Form:
                        _alternativeEntryName = Resources.PageItemSelectCategoryInformation_CategoryType_Forms;
                        ImageKey = "forms";
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string ImageKey { get; private set; }

        public override string ToString() { return CategoryInternalName; }
    }

}
