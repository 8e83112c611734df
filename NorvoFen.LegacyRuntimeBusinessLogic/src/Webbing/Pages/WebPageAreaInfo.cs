using System;
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
    /// <summary>
    /// Diese Klasse stellt Informationen über eine bestimmte Haupt-Area der Webseite
    /// zur Verfügung
    /// </summary>
    public class WebPageAreaInfo : IComparable, IComparable<WebPageAreaInfo>
    {
        /// <summary>
        /// die context-Root-Datei (z.B. /index/main) für diese Area.
        /// </summary>
        public string RootFileName
        {
            get { return _rootFileName; }
            set { _rootFileName = value; }
        }
        /// <summary>
        /// der normale Name dieser Area
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// ein intelligenter, für den User gut lesbarer Name dieser Area.
        /// </summary>
        public string NameIntelligent => WebPageItem.BeautifyAreaName(_name);

        /// <summary>
        /// Der User-Name dieser Area, der für die User-Interfaces benutzt werden soll.
        /// </summary>
        public string UIName
        {
            get { return _uiName; }
            set { _uiName = value; }
        }

        /// <summary>
        /// Only settable from outside; it is read solely by CompareTo for sorting.
        /// </summary>
        public int OrderPosition { set { _orderPosition = value; } }

        /// <summary>
        /// Die maximale Anzahl an Spalten für diesen Bereich.
        /// Wird zur Zeit nur von der GalleryPage ausgewertet.
        /// 5 steht für bestmögliche Groessenanpassung, wenn 5 7 Bilder in einer Zeile sind.
        /// (schmale Bilder werden schlecht angepasst).
        /// 1 steht für bestmögliche Größenanpassung, bei einer rein vertikalen Darstellung aller Bilder.
        /// Die Gültigen Werte liegen im Range von 1 bis 5.
        /// <remarks>Erst ab PageItem-Version 12 (ab Version 9.0 für CMS Beta 11) implementiert.</remarks>
        /// </summary>
        public int MaxColumns { get; set; }

        /// <summary>
        /// Rssfeed von Pageitems soll in der Area-Homepage angezeigt werden.
        /// </summary>
        public bool AllowRssFeedFromPageItems
        {
            get { return _allowRssFeedFromPageItems; }
            set { _allowRssFeedFromPageItems = value; }
        }

        /// <summary>
        /// Alle Artikel-Styles, die für diese Area gelten.
        /// </summary>
        public List<string> ValidArticleStyles { get { return _validArticleStyles; } }

        /// <summary>
        /// Alle Datenbank-Styles, die für diese Area gelten.
        /// </summary>
        public List<string> ValidDatabaseStyles { get { return _validDatabaseStyles; } }

        /// <summary>
        /// Normale Methode für Vergleich
        /// </summary>
        public int CompareTo(object obj)
        {
            // Casting to the generic interface reaches the explicit implementation below. A
            // non-area argument becomes null there, and dereferencing other then throws
            // NullReferenceException rather than ordering nulls first.
            return ((IComparable<WebPageAreaInfo>)this).CompareTo(obj as WebPageAreaInfo);
        }
        int IComparable<WebPageAreaInfo>.CompareTo(WebPageAreaInfo other)
        {
            // Order is decided by OrderPosition first, then UI name, name and root file name, so
            // areas with equal positions still sort deterministically. OrderPosition is write-only
            // and defaults to 0, which puts every area without it in one group.
            var retVal = _orderPosition.CompareTo(other._orderPosition);
            // UI names are only compared when both are set, so an area without a UI name never
            // sorts ahead by an empty string. Of two areas with UI names "B" and (none), the one
            // with "B" sorts first.
            if (retVal == 0)
                retVal = String.IsNullOrEmpty(_uiName).CompareTo(String.IsNullOrEmpty(other._uiName));
            if (retVal == 0 && (!String.IsNullOrEmpty(_uiName) && !String.IsNullOrEmpty(other._uiName)))
                retVal = String.CompareOrdinal(_uiName, other._uiName);
            if (retVal == 0)
                retVal = String.CompareOrdinal(_name, other._name);
            if (retVal == 0)
                retVal = String.CompareOrdinal(_rootFileName, other._rootFileName);

            return retVal;
        }

        /// <summary>
        /// Prefers the UI name and falls back to the beautified area name, the same value as
        /// NameIntelligent.
        /// </summary>
        public string UserReadableName
        {
            get
            {
                // ok
                if (!String.IsNullOrEmpty(_uiName))
                    return _uiName;

                // hm, fallback
                return WebPageItem.BeautifyAreaName(_name);
            }
        }

        private readonly List<string> _validArticleStyles = new List<string>();
        private readonly List<string> _validDatabaseStyles = new List<string>();
        private string _name;
        private int _orderPosition;
        private string _rootFileName;
        private string _uiName;
        /// <summary>
        /// Feeds are on unless a caller turns them off.
        /// </summary>
        private bool _allowRssFeedFromPageItems = true;
    }
}
