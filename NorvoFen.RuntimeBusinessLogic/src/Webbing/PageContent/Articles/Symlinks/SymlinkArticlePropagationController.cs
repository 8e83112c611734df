using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks
{
    /// <summary>
    ///   Controller, der den jeweiligen Artikel auf alle seine Sonderrollen prüft und
    ///   auf die anderen Artikel überträgt. Geprüft wird:
    ///    1) Ist der eigentlich syncronisierte Artikel selbst ein Symlink:
    ///        - In diesem Fall: Gibt es andere Artikel, die ebenfalls auf das Ziel zeigen
    ///          und aktualisiert diese passend.
    ///    2) Hat der eigentlich synchronisierte Artikel abhängige Symlink-Artikel:
    ///        - Falls ja: Aktualisiert sie. (Letztlicht das gleiche wie 1)
    ///    3) Ist der eigentlich synchronisierte Artikel ein ns:neuer Symlink:
    ///        - Entweder: Spalte x:Artikel → (alt) Spalte y:Artikel-Ziel
    ///                    Spalte y:Artikel-Ziel ist selbst ein Symlink (unbekannt zunächst)
    ///                    → Clone Artikel nach (neu) Spalte y:Artikel-Ziel
    ///        - oder: Spalte x:Artikel → Spalte y:Artikel-(Ziel) (nicht selbst ein Symlink)
    ///                    → Clone Artikel nach (neu) Spalte y:Artikel
    ///                    → Clone neuer Artikel y:Artikel nach (alt) Spalte y:Artikel-Ziel
    ///                    → Lösche (alt) Spalte x:Artikel
    ///   (Symlinks für Paragraph-Columns sind ebenfalls berücksichtigt)
    /// </summary>
    internal sealed class SymlinkArticlePropagationController
    {
        #region fields

        /// <summary>
        ///   Das aktuelle Projekt.
        /// </summary>
        private readonly Projects.WebProject _project;

        #endregion

        #region constructor(project)

        public SymlinkArticlePropagationController(Projects.WebProject project)
        {
            _project = project;
        }

        #endregion

        #region methods

        /// <summary>
        /// Runs only when the deleted article was a symlink target; every article that points to it
        /// is deleted too, so no copy is left pointing at a missing target.
        /// </summary>
        public void PropagateDeletion(
            StoreInformation storeInformation, BeforeArticleInfo beforeArticleInfo)
        {
            if (beforeArticleInfo.IsTarget)
            {
                int articleID = beforeArticleInfo.ArticleID;
                // The false argument is passed as it stands; the returned IDs are looked up again,
                // so an ID whose article no longer exists is skipped.
                foreach (int symlinkArticleID
                    in ArticleSymlinkHelper.GetArticleIDsThatPointToArticle(_project, articleID, false))
                {
                    WebArticle article = _project.ArticleManager.GetArticleByID(symlinkArticleID);
                    if (article != null)
                    {
                        // The recycler is notified before each delete, one symlink at a time,
                        // matching the order of the store pipeline.
                        new Webbing.Recycler.Controllers.Serializing.RecyclerItemDeletionNotifier(_project)
                            .NotifyAboutToDelete(article, false);
                        // Each deletion gets its own entry-point clone with false, so the symlink
                        // delete is a separate store operation rather than part of the caller's.
                        article.Delete(storeInformation.CloneAsEntryPoint(false));
                    }
                }
            }
        }

        /// <summary>
        ///   Falls &lt;paramref name="beforeArticleInfo"/>.IsSymlink
        ///   gehen wir unbekümmert davon aus, dass hier kein ns:neuer Symlink ist.
        /// </summary>
        public void PropagateStoreExisting(
            StoreInformation storeInformation, BeforeArticleInfo beforeArticleInfo)
        {
            // For a symlink, the group is every article pointing at its target; for a target,
            // every article pointing at it. In both cases the current article may be in the list
            // and is filtered out below.
            var beforeTargetArticles = new List<WebArticle>();
            if (beforeArticleInfo.IsSymlink)
            {
                int articleID = beforeArticleInfo.TargetArticleID;
                beforeTargetArticles.AddRange(ArticleSymlinkHelper.GetArticlesThatPointToArticle(
                    _project, articleID, true));
            }
            else if (beforeArticleInfo.IsTarget)
            {
                int articleID = beforeArticleInfo.ArticleID;
                beforeTargetArticles.AddRange(ArticleSymlinkHelper
                    .GetArticlesThatPointToArticle(_project, articleID, true));
            }
            // With no linked articles there is nothing to copy, and the current article is not
            // even loaded.
            if (beforeTargetArticles.Any())
            {
                // Wir müssen den aktuellen Artikel laden.
                var currentArticle = _project.ArticleManager.GetArticleByID(beforeArticleInfo.ArticleID);
                var storeInformationEntryPoint = storeInformation.CloneAsEntryPoint(false);
                // A standalone target passes on only its content; otherwise order position and
                // active state are copied too, so the copies keep the same place and visibility.
                bool standaloneMode = currentArticle.IsStandaloneTarget();
                SymlinkCopyMode copyMode = standaloneMode
                                               ? SymlinkCopyMode.Content
                                               : SymlinkCopyMode.Content
                                               | SymlinkCopyMode.OrderPositionAndCo;
                // The article that was just stored is the copy source and must not be overwritten
                // with itself.
                beforeTargetArticles
                    .Where(a => a.ID != currentArticle.ID /* nicht unser aktueller Artikel */)
                    .ForEach(a =>
                    {
                        ArticleSymlinkContentCopier.CopyContent(
                            storeInformationEntryPoint, a, currentArticle, copyMode);
                        // The article is stored again after the copier has already stored it in
                        // content mode, so with Content set each linked article is written twice.
                        a.Store(storeInformationEntryPoint);
                    });
            }
        }

        /// <summary>
        ///   Wird aufgerufen, wenn Artikel neu gespeichert ist.
        /// </summary>
        /// <remarks>
        ///   Falls der Artikel auf eine Spalte zeigt, die ein Symlink ist,
        ///   wird der Artikel in diese Spalte hineinkopiert.
        ///   Falls die Spalte auf eine Spalte zeigt, die ein Symlink ist,
        ///   wird die Spalte als Kopie in die Ziel-Spalte hineinkopiert.
        /// </remarks>
        public void PropagateStoreNew(StoreInformation storeInformation, WebArticle article)
        {
            // A new article must not itself be a symlink; a new symlink cannot arise this way, and
            // anything else is treated as an error.
            if (article.IsSymlink)
            {
                throw new ArgumentException(String.Format(
                    "Artikel {0} ist unerwartet ein Symlink.", article.ID));
            }
            var parentColumn = article.ParagraphColumn;
            if (parentColumn == null)
            {
                throw new Exception(String.Format(
                    "Spalte für Artikel „{0}“ ist NULL.", article.ID));
            }
            // The checks run from the innermost holder outward: column, then row, then container.
            // The first one that is a symlink target decides what gets cloned, and the method
            // returns.
            if (parentColumn.IsTarget)
            {
                new ArticleNewSymlinkInExistingColumnCloner(_project)
                    .CloneArticleToSymlinkColumns(storeInformation, article, parentColumn);
                return;
            }
            var parentParagraph = parentColumn.Paragraph;
            if (parentParagraph == null)
            {
                throw new Exception(String.Format(
                    "Reihe für Artikel „{0}“ ist NULL.", article.ID));
            }
            if (parentParagraph.IsTarget)
            {
                new PageContent.ParagraphColumns.Symlinks.Helper.ParagraphColumnNewSymlinkInExistingParagraphCloner(_project)
                    .CloneParagraphColumnToSymlinkParagraphs(storeInformation, parentColumn, parentParagraph);
                return;
            }
            var container = parentParagraph.Container;
            if (container == null)
            {
                throw new Exception(String.Format(
                    "Container für Artikel „{0}“ ist NULL.", article.ID));
            }
            // At least one holder must be a target when this is called; the manager only calls it
            // for implicit targets, so reaching here without one is an error.
            if (!container.IsTarget)
            {
                throw new Exception(String.Format(
                    "Container „{0}“ für Artikel „{1}“ ist unerwartet kein Symlink-Ziel.", container.ID, article.ID));
            }
            new PageContent.Paragraphs.Symlinks.Helper.ParagraphNewSymlinkInExistingContainerCloner(_project)
                .CloneParagraphToSymlinkContainers(storeInformation, parentParagraph, container);
        }

        #endregion
    }
}
