#region Using

using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    /// <summary>
    /// Represents a project folder as scripting object.
    /// </summary>
    public sealed class WebProjectFolderScriptObject : WebPageScriptObject
    {
        #region Fields

        private readonly WebProjectFolder _associatedObject;

        #endregion

        #region Private & Internal methods

        /// <summary>
        /// The folder is passed to the page base too, so all page members also work on a folder.
        /// </summary>
        internal WebProjectFolderScriptObject(RenderingContext renderingContext, WebProjectFolder associatedObject)
            : base(renderingContext, associatedObject)
        {
            _associatedObject = associatedObject;
        }
        #endregion

        #region Methods & Properties

        /// <summary>
        /// Gets all pages of this project folder for a specific hierarchy level.
        /// </summary>
        /// <param name="hierarchyLevel">The hierarchy level to look for.</param>
        /// <param name="currentPageID">Specify your (current) page to build the tree, or use <c>0</c> to use the project folder's own ID.</param>
        /// <returns>
        /// Returns a collection of the pages for the given hierarchy level. 
        /// </returns>
        public WebPageCollectionScriptObject pagesForLevel(int hierarchyLevel, int currentPageID = 0)
        {
            // Any currentPageID of zero or less falls back to the folder's own ID. For example,
            // pagesForLevel(2, -5) builds the tree from the folder itself.
            var pages = _associatedObject?.PageManager.GetPagesForLevel(_associatedObject, currentPageID <= 0 ? _associatedObject.ID : currentPageID, hierarchyLevel);
            return new WebPageCollectionScriptObject(RenderingContext, pages);
        }


        /// <summary>
        /// Gets all rss feeds for this project folder.
        /// </summary>
        public RssFeedInformationCollectionScriptObject rssFeeds
        {
            get
            {
                // Any missing link in the chain gives a null result, which is then wrapped as an
                // empty collection.
                var results = _associatedObject?.WebProject?.RssManager.GetAllFeedInfosForProjectFolder(_associatedObject, RenderingContext?.Page, RenderingContext?.Shared?.RenderingCentral?.StoreInformation);
                return new RssFeedInformationCollectionScriptObject(RenderingContext, results);
            }
        }

        /// <summary>
        /// Gets the start page of this project folder.
        /// </summary>
        public WebPageScriptObject startPage
        {
            get
            {
                var page = _associatedObject?.WebProject?.PageManager.GetStartPage(_associatedObject);
                if (page != null)
                {
                    return new WebPageScriptObject(RenderingContext, page);
                }
                return null;
            }
        }

        public WebArticleCollectionScriptObject getArticlesWithStyle(string styleName)
        {
            // If WebProject is null the result is null and an empty collection is returned. The
            // styleName is passed on unchecked.
            var articles = _associatedObject?.WebProject?.ArticleManager.GetArticlesByArticleStyleName(_associatedObject.ID, styleName);
            return new WebArticleCollectionScriptObject(RenderingContext, articles);
        }

        #region Page related

        /// <summary>
        /// Gets a complete collection of all pages in this project folder.
        /// </summary>
        public WebPageCollectionScriptObject allPages => new WebPageCollectionScriptObject(RenderingContext, _associatedObject?.PageManager.GetAllProjectFolderPagesDeep(_associatedObject.ID, PageActiveMode.All, PageDirtyMode.All, RenderingContext?.Shared?.RenderingCentral?.StoreInformation));

        /// <summary>
        /// Gets the URL's address where the client gets redirected to, in the case that the expiry is met, or at any other time if appropriate.
        /// </summary>
        public string badUrl
        {
            get
            {
                // The layout is fetched with false and then handed to the bad-URL resolver. It is
                // null when the project is missing.
                Layout layout = _associatedObject?.WebProject?.GetLayout(false);
                return _associatedObject?.WebProject?.PageManager.GetBadUrlAddress(_associatedObject, layout);
            }
        }


        /// <summary>
        /// Gets the absolute URL address where the client gets redirected to, in the case that the expiry is met, or at any other time if appropriate.
        /// </summary>
        /// <remarks>
        /// Gets the bad URL in absolute format.
        /// </remarks>
        public string badAbsoluteUrl
        {
            get
            {
                // if the bad URL points to a page, resolve that page's absolute URL
                var type = WebHelper.DetectObjectType(_associatedObject?.BadUrlAddress, out var guidString);
                // Only a page reference is resolved here. Any other kind of reference falls
                // through to the plain badUrl.
                if (type == ObjectType.Page)
                {
                    var newBadPage = _associatedObject?.WebProject?.PageManager.GetPageByObjectIDLazy(guidString);
                    // If the page lookup fails or gives an empty page, the plain badUrl is
                    // returned instead of throwing.
                    if (!newBadPage.IsNullOrEmpty())
                    {
                        var newBadPageScriptObject = new WebPageScriptObject(RenderingContext, newBadPage);
                        return newBadPageScriptObject.absoluteUrl;
                    }
                }

                return badUrl;
            }
        }


        #endregion

        #endregion
    }
}
