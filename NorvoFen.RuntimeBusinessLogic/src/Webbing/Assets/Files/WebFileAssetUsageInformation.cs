/*
 * Holds two lists, one of articles and one of attributes that reference a file asset. Both lists
 * are created empty together with the object, and the getters return those same live lists, so
 * callers fill and read them directly.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files
{
    public sealed class WebFileAssetUsageInformation
    {
        // ======================================================================

        private readonly List<WebArticle> _referencingArticles = new List<WebArticle>();
        private readonly List<WebAttribute> _referencingAttributes = new List<WebAttribute>();



        // ======================================================================

        /// <summary>List of all WebArticle Items which reference the research WebFileAsset</summary>
        public List<WebArticle> ReferencingArticles
        {
            // Returns the stored list itself, not a copy, so adding to it changes this object.
            get { return _referencingArticles; }
        }

        /// <summary>List of all WebAttribute Items which reference the research WebFileAsset</summary>
        public List<WebAttribute> ReferencingAttributes
        {
            get { return _referencingAttributes; }
        }

        // ======================================================================
    }
}
