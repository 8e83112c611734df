using System;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering {
    /// <summary>
    ///  Context passed to rendering dispatcher chains.
    /// </summary>
    public struct RenderingContext : ICloneable {

        /// <summary>
        /// The area, processed for this render chain.
        /// </summary>
        public string AreaName
        {
            get {
                return _areaName;
            }
            set {
                _areaName = value;
            }
        }

        /// <summary>
        /// For rendering menus, this property contains the level currently processed.
        /// </summary>
        public int MenuLevel
        {
            get {
                if (_menuLevelEverSet)
                    return _menuLevel;

                // Until MenuLevel has been set, it reads as 1. An explicit 0 is kept and returned
                // as 0.
                return 1;
            }
            set {
                _menuLevelEverSet = true;
                _menuLevel = value;
            }
        }

        /// <summary>
        /// For rendering detail pages, we need to lookup the corresponding menu-entry for
        /// rendering neighbour entries. So we need the site-map ID of the menu entry.
        /// </summary>
        public int MenuPageID
        {
            get {
                return _menuPageID;
            }
            set {
                _menuPageID = value;
            }
        }
        
        /// <summary>
        /// For articles referencing to an database, the article is stored here
        /// </summary>
        public WebArticle CurrentArticle
        {
            get {
                return _currentArticle;
            }
            set {
                _currentArticle = value;
            }
        }

        /// <summary>
        /// Returns true, when there is no any information stored
        /// in this structure.
        /// </summary>
        public bool IsEmpty
        {
            get {
                // IsEmpty checks the raw menu level, not the property, so a default context, whose
                // MenuLevel reads as 1, still counts as empty.
                return _areaName == null &&
                _menuLevel == 0 &&
                _menuPageID == 0 &&
                (object) _currentArticle == null;
            }
        }

        /// <summary>
        /// Rendering-Context inside implemented of interface ICloneable.
        /// </summary>
        public object Clone ()
        {
            // This is a field-by-field copy, so the article is shared by reference and not
            // duplicated.
            RenderingContext t, result;
            result = new RenderingContext ();
            t = result;

            t._areaName = _areaName;
            t._menuLevel = _menuLevel;
            t._menuLevelEverSet = _menuLevelEverSet;
            t._menuPageID = _menuPageID;
            t._currentArticle = _currentArticle;

            return t;
        }

        private string _areaName;
        private int _menuPageID;
        private WebArticle _currentArticle;
        private int _menuLevel;
        private bool _menuLevelEverSet;
    }

}
