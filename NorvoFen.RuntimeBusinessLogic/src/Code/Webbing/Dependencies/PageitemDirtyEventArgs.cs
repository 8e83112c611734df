using System;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies
{
  /// <summary>
  /// Arguments for page item dirty event, which takes place when something has changed about the pageitem.
  /// </summary>
  public class PageItemDirtyEventArgs : EventArgs
  {
    private readonly WebPageItem _pageItem;

    /// <summary>
    /// Constructor.
    /// </summary>
    public PageItemDirtyEventArgs(WebPageItem pageItem)
    {
      // The item is kept as given; a null item is stored and handed back unchanged.
      _pageItem = pageItem;
    }

    /// <summary>
    /// Returns the changed page item.
    /// </summary>
    public WebPageItem PageItem
    {
      get { return _pageItem; }
    }
  }
}
