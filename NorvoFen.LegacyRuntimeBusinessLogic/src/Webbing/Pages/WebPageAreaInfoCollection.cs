using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
    /// <summary>
    /// Informationen über Haupt-Areas der Website.
    /// </summary>
    public class WebPageAreaInfoCollection
    {
        /// <summary>
        /// die sortierten (und indentierten) Objekte für den Zugriff aus VB-Sprachen!
        /// </summary>
        public WebPageAreaInfo[] SortedValues
        {
            get
            {
                // A copy is sorted, so the dictionary is left untouched and every call sorts
                // again.
                var tmp = new List<WebPageAreaInfo>(_areaInfos.Values);
                tmp.Sort();
                return tmp.ToArray();
            }
        }

        /// <summary>
        /// gets the area infos
        /// </summary>
        public Dictionary<string, WebPageAreaInfo> AreaInfos
        {
            get { return _areaInfos; }
        }

        /// <summary>
        /// the areas-String
        /// </summary>
        public string AreasString { get; set; }

        private readonly Dictionary<string, WebPageAreaInfo> _areaInfos = new Dictionary<string, WebPageAreaInfo>();

        public WebPageAreaInfo GetByNameIntelligent(string name)
        {
            // Matching ignores case in the invariant culture against the beautified name, not the
            // key. If several areas beautify to the same name, the one with the lowest sort order
            // wins; no match gives null.
            return SortedValues.FirstOrDefault(ai => String.Equals(ai.NameIntelligent, name, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
