using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	/// <summary>
	/// Summary description for WebPageCollection.
	/// </summary>
	public class WebPageCollection : List<WebPage>
    {
	    /// <summary>
	    /// ctor
	    /// </summary>
	    public WebPageCollection() { }
	    /// <summary>
	    /// ctor
	    /// </summary>
	    /// <param name="collection"></param>
        public WebPageCollection(IEnumerable<WebPage> collection)
        {
            // A null source yields an empty collection instead of throwing.
            if (collection != null)
                AddRange(collection);
        }

	    /// <summary>
        /// ctor
        /// </summary>
        /// <param name="list"></param>
        public WebPageCollection(IEnumerable<IWebPage> list)
	    {
            // A null list yields an empty collection instead of throwing.
            if (list == null)
                return;

	        // ReSharper disable once LoopCanBePartlyConvertedToQuery
	        foreach (var pg in list)
	        {
                // safety check
                var page = pg as WebPage;
                // Only WebPage instances fit the list type. Other IWebPage implementations and
                // null entries are silently dropped, so the count can be smaller than the input.
                if (page == null)
	                continue;

                // add element
                this.Add(page);
	        }
	    }
    }
}
