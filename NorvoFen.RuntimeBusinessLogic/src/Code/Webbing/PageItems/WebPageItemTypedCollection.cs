using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
  /// <summary>
  /// Collection of <see cref="WebPageItem"/> typed objects.
  /// </summary>
  public class WebPageItemTypedCollection : DBObjectBaseCollection<WebPageItem>
  {
    /// <summary>
    /// Creates a new instance of the <see cref="WebPageItemTypedCollection"/> class.
    /// </summary>
    public WebPageItemTypedCollection()
    { }

    /// <summary>
    /// Fills the collection from any sequence of page items, with the copy done by the base
    /// collection.
    /// </summary>
    public WebPageItemTypedCollection(IEnumerable<WebPageItem> collection)
      : base(collection)
    { }

    /// <summary>
    /// Creates a new typed instance from a <see cref="WebPageItemCollection"/> untyped collection.
    /// </summary>
    public WebPageItemTypedCollection(WebPageItemCollection collection)
    {
      // A null or empty source leaves the collection empty instead of throwing.
      if (collection != null && collection.Count > 0)
      {
        // ToArray(Type) returns an untyped Array, so the cast to IEnumerable<WebPageItem> holds
        // only while every element is a WebPageItem; any other element throws here.
        AddRange((IEnumerable<WebPageItem>)collection.ToArray(typeof(WebPageItem)));
      }
    }
  }
}
