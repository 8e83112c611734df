/*
 * A list of web page items that passes through the three List<T> constructors: empty, filled from
 * a sequence, or given an initial capacity.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common
{
    public class WebPageItemCollection : List<WebPageItem>
    {
        public WebPageItemCollection()
        {
        }

        public WebPageItemCollection(IEnumerable<WebPageItem> collection)
            : base(collection)
        {
        }

        public WebPageItemCollection(int capacity)
            : base(capacity)
        {
        }
    }
}
