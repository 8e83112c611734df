/*
 * Builds a typed collection of WebPageItem objects, starting empty, from any enumerable, or from a
 * list.
 */
#region Using directives

using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common {

    public class WebPageItemTypedCollection : WebObjectBaseCollection<WebPageItem> {

        public WebPageItemTypedCollection() {
        }

        public WebPageItemTypedCollection(IEnumerable<WebPageItem> collection) : base(collection) {
        }

        /// <summary>
        /// A List argument binds here rather than to the IEnumerable overload; a null or empty list
        /// leaves the collection empty instead of failing.
        /// </summary>
        public WebPageItemTypedCollection(List<WebPageItem> collection) {
            if (collection != null && collection.Count > 0) {
                base.AddRange(collection.ToArray());
            }
        }

    }

}
