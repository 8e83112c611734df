/*
 * A list of WebAttribute items that can also locate an item by name, compared ordinally without
 * regard to case.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes
{
    public class WebAttributeCollection : List<WebAttribute>
    {
        public WebAttributeCollection ()
        {
        }

        public WebAttributeCollection (IEnumerable<WebAttribute> collection) : base (collection)
        {
        }

        /// <summary>
        /// Gives the zero-based position of the first match, so later duplicates are never found,
        /// or -1 when nothing matches or the list is empty.
        /// </summary>
        public int IndexFromName (string name)
        {
            int index = 0;
            foreach (WebAttribute a in this) {
                if (string.Compare (name, a.Name, StringComparison.OrdinalIgnoreCase) == 0) {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
