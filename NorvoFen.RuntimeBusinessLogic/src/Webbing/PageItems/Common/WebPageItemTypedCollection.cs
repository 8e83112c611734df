/*
 * Holds page items in a collection built on the shared web-object base, offering empty, enumerable
 * and list constructors.
 */
using System.Collections.Generic;
using System.Linq;


using NorvoFen.RuntimeBusinessLogic.Webbing.Base;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common
{
  /// <summary>
  /// Collection of PAGE ITEMS
  /// </summary>
  public class WebPageItemTypedCollection : WebObjectBaseCollection<WebPageItem>
  {
    public WebPageItemTypedCollection()
      : base()
    {
    }


    public WebPageItemTypedCollection(IEnumerable<WebPageItem> collection)
      : base(collection)
    {
    }


    public WebPageItemTypedCollection(List<WebPageItem> collection)
      : base()
    {
      // A null or empty list is skipped, so the collection starts empty and AddRange is never
      // called.
      if (collection != null && collection.Count > 0)
      {
        this.AddRange(collection.ToArray());
      }
    }


  }

}
