using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
    /// <summary>
    /// Implements a typed collection of <see cref="WebPageItem"/> objects.
    /// </summary>
    public class WebPageItemCollection : List <WebPageItem>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public WebPageItemCollection()
        {}


        /// <summary>
        /// Constructor.
        /// </summary>
        public WebPageItemCollection(IEnumerable<WebPageItem> collection)
            :base(collection)
        {}


        /// <summary>
        /// Constructor.
        /// </summary>
        public WebPageItemCollection(int capacity)
            :base(capacity)
        {}
    }
}
