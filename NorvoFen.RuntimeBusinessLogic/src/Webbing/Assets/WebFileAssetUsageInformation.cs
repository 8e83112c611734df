/*
 * Holds two collections of the page items and attributes that refer to a web file asset. Both are
 * created once and never replaced, and the getters return the same instances, so callers change
 * them in place.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
  public sealed class WebFileAssetUsageInformation
  {
    private readonly WebPageItemCollection _referencingPageItems =
      new WebPageItemCollection();

    private readonly WebAttributeCollection _referencingAttributes =
      new WebAttributeCollection();

    public WebPageItemCollection ReferencingPageItems
    {
      get { return this._referencingPageItems; }
    }

    public WebAttributeCollection ReferencingAttributes
    {
      get { return this._referencingAttributes; }
    }
  }
}
