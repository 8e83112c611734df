/*
 * Pairs one WebFileAsset with the page items and the attributes that refer to it. The asset is
 * fixed at construction. Both collections are created empty with the object and have getters only,
 * so callers fill them in place rather than replacing them.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    public sealed class WebFileAssetUsageInformation
    {
        readonly WebFileAsset _fileAsset;
        readonly WebPageItemCollection _referencingPageItems = new WebPageItemCollection();
        readonly WebAttributeCollection _referencingAttributes = new WebAttributeCollection();

        /// <summary>
        /// Stores the given asset as is, with no null check; it cannot be changed afterwards.
        /// </summary>
        public WebFileAssetUsageInformation(WebFileAsset fileAsset)
        {
            _fileAsset = fileAsset;
        }

        #region public WebPageItemCollection ReferencingPageItems
        public WebPageItemCollection ReferencingPageItems
        {
            get
            {
                return _referencingPageItems;
            }
        }
        #endregion

        #region public WebAttributeCollection ReferencingAttributes
        public WebAttributeCollection ReferencingAttributes
        {
            get
            {
                return _referencingAttributes;
            }
        }
        #endregion

        #region public WebFileAsset FileAsset
        public WebFileAsset FileAsset
        {
            get
            {
                return _fileAsset;
            }
        }
        #endregion
    }
}
