/*
 * Holds the state passed along while rendering: an area name, a menu level that defaults to 1, a
 * menu page id, the current page item and a unique id created the first time it is read. Because
 * this is a struct, assignments copy it, and Clone returns a boxed copy.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
    public struct RenderingContext : ICloneable
    {
        private string _areaName;
        private WebPageItem _currentPageItem;
        private int _menuLevel;
        private bool _menuLevelEverSet;
        private int _menuPageID;
        private string _unique;

        public string AreaName
        {
            get { return _areaName; }
            set { _areaName = value; }
        }

        /// <summary>
        /// Reads 1 until the setter has run; after that it returns the stored value, even 0.
        /// </summary>
        public int MenuLevel
        {
            get
            {
                if (_menuLevelEverSet)
                    return _menuLevel;
                else
                    return 1;
            }
            set
            {
                _menuLevelEverSet = true;
                _menuLevel = value;
            }
        }

        public int MenuPageID
        {
            get { return _menuPageID; }
            set { _menuPageID = value; }
        }

        public WebPageItem CurrentPageItem
        {
            get { return _currentPageItem; }
            set { _currentPageItem = value; }
        }

        /// <summary>
        /// Checks the raw menu level field, so an untouched context reports MenuLevel 1 but still
        /// counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return
                    (_areaName == null)
                    && (_menuLevel == 0)
                    && (_menuPageID == 0)
                    && (_currentPageItem == null);
            }
        }


        public string UniqueID
        {
            // Created lazily as a 32-digit hex GUID; reading it on a copy of the struct stores the
            // id only in that copy.
            get { return _unique ?? (_unique = Guid.NewGuid().ToString("N")); }
        }

        #region ICloneable Member

        public object Clone()
        {
            RenderingContext retValue = new RenderingContext();

            retValue._areaName = _areaName;
            retValue._menuLevel = _menuLevel;
            retValue._menuLevelEverSet = _menuLevelEverSet;
            retValue._menuPageID = _menuPageID;
            retValue._currentPageItem = _currentPageItem;
            // The id is carried over only if it was already created; otherwise the original and
            // the clone each create their own id later.
            retValue._unique = _unique;

            return retValue;
        }
        #endregion
    }
}
