/*
 * Copies selected fields from a symlink target article onto one symlink article and persists them.
 * The flags in the copy mode decide which field groups are copied and whether a full store or only
 * an order-position store follows.
 */
using System;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper
{
    /// <summary>
    /// Kopiert Inhalt bzw. Werte von Symlink-Ziel-Artikel auf Symlink-Artikel.
    /// </summary>
    public static class ArticleSymlinkContentCopier
    {
        /// <summary>
        /// Example: Content | OrderPositionAndCo copies every field and ends with one full Store.
        /// Content alone leaves order position and active state untouched. OrderPositionAndCo alone
        /// copies those two and stores only the order position. No flag copies and stores nothing.
        /// </summary>
        public static void CopyContent(
            StoreInformation storeInformation,
            WebArticle destinationArticle,
            WebArticle copyFromArticle,
            SymlinkCopyMode copyMode)
        {
            // Both articles are required, while storeInformation is passed on unchecked.
            if (destinationArticle == null)
            {
                throw new ArgumentNullException("destinationArticle");
            }
            if (copyFromArticle == null)
            {
                throw new ArgumentNullException("copyFromArticle");
            }
            if (copyMode.HasFlag(SymlinkCopyMode.Content))
            {
                destinationArticle.Name = copyFromArticle.Name;
                destinationArticle.ActiveBegin = copyFromArticle.ActiveBegin;
                destinationArticle.ActiveEnd = copyFromArticle.ActiveEnd;
                destinationArticle.AlwaysBuild = copyFromArticle.AlwaysBuild;
                destinationArticle.AssignDynamicSettings(copyFromArticle.DynamicSettings);
                destinationArticle.StyleName = copyFromArticle.StyleName;
            }
            // Sits between the two content blocks, so with both flags all fields are set before
            // the single full store.
            if (copyMode.HasFlag(SymlinkCopyMode.OrderPositionAndCo))
            {
                destinationArticle.OrderPosition = copyFromArticle.OrderPosition;
                destinationArticle.IsActive = copyFromArticle.IsActive;
            }
            if (copyMode.HasFlag(SymlinkCopyMode.Content))
            {
                destinationArticle.ArticleStyle = copyFromArticle.ArticleStyle;
                destinationArticle.AssignValues(copyFromArticle.Values);
                destinationArticle.Excerpt = copyFromArticle.Excerpt;
                destinationArticle.ItemTemplateName = copyFromArticle.ItemTemplateName;
                destinationArticle.InlineCss = copyFromArticle.InlineCss;
                destinationArticle.CssClass = copyFromArticle.CssClass;
                destinationArticle.Store(storeInformation);
            }
            else if (copyMode.HasFlag(SymlinkCopyMode.OrderPositionAndCo))
            {
                // Reached only without the Content flag; the order position is stored
                // synchronously under the given store context instead of a full article store.
                destinationArticle.StoreOrderPosition(
                    new OrderPositionStoreInformation
                    {
                        AsynchronousMode = AsynchronousMode.SynchronousNotImportant,
                        StoreInformation = storeInformation
                    });
            }
        }
    }
}
