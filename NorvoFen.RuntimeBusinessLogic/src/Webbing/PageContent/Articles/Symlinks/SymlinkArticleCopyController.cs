/*
 * Copies an article onto a set of pages and removes those copies again. For each page, the
 * mass-copy path first skips pages that already hold an article pointing at the target. It then
 * checks that the page template has the article's area and that the area's style quantity still
 * allows it. Next it clones the article with its assets, places the clone in a new paragraph and
 * column inside an existing or new container of that area, and renumbers that container's
 * paragraphs. The removal path finds the pointing articles per page through the same helper,
 * notifies the recycler and deletes them.
 */
using MoreLinq;
using ZetaAsync;
using ZetaShortPaths;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks;

internal sealed class SymlinkArticleCopyController {

    /// <summary>
    /// Project used for page lookups and symlink searches in the instance methods; the static copy
    /// step works from the article's own project instead.
    /// </summary>
    private WebProject Project;

    public SymlinkArticleCopyController (WebProject project) {
        Project = project;
    }

    /// <summary>
    /// Returns how many pages received a copy and which pages were refused. Pages that already
    /// contain an article pointing at the target are skipped without being listed, so they appear
    /// in neither result. A page ID that cannot be resolved throws and stops the remaining pages,
    /// while copies already made stay in place. Example: for pages 4, 5 and 6, where 4 already
    /// links and 6's template lacks the area, the result is AddedCount 1 and one not-copied entry
    /// for 6.
    /// </summary>
    public EntitySymlinkMassCopyToPagesResult MassCopyToPages (WebArticle articleAsSymlinkTarget, int[] pageIDsToCopyTo, StoreInformation storeInformation, bool atTop) {
        var ret = new EntitySymlinkMassCopyToPagesResult {
            NotCopiedInfos = [],
        };

        var notCopiedInfos = new List<EntitySymlinkMassCopyToPagesNotCopiedResultItem>();
        // An empty ID array returns before any lookup, with an empty not-copied array.
        if (pageIDsToCopyTo.None()) {
            return ret;
        }

        int addedCount = 0;
        foreach (int pageID in pageIDsToCopyTo) {
            if (ArticleSymlinkHelper.HasAnyArticleIDsThatPointToArticleOnPage(Project, articleAsSymlinkTarget.ID, pageID)) {
                continue;
            }

            var pageToCopyTo = Project.PageManager.GetPageByID(pageID) ?? throw new Exception($"Seite „{pageID}“ wurde nicht gefunden.");
            int added = addArticleSymlinkToPage(articleAsSymlinkTarget, pageToCopyTo, storeInformation, atTop);
            addedCount += added;
            // A zero from the copy step means the template or style check refused the page; its ID
            // and display name are recorded for the caller.
            if (added <= 0) {
                var notCopiedInfo = new EntitySymlinkMassCopyToPagesNotCopiedResultItem {
                    PageID = pageToCopyTo.ID,
                    PageName = pageToCopyTo.TitleOrName
                };

                notCopiedInfos.Add(notCopiedInfo);
            }
        }

        ret.AddedCount = addedCount;
        ret.NotCopiedInfos = notCopiedInfos.ToArray();
        return ret;
    }

    /// <summary>
    /// Both checks read the target page's template. The article's area name must match one of the
    /// template's areas, compared case-insensitively, and the article's style must still be allowed
    /// in that area on that page. Null input yields false instead of throwing.
    /// </summary>
    public static bool CanAddArticleToPage (WebArticle article, WebPage page) {
        if (article == null || page == null) {
            return false;
        }

        var info = PageTemplateFileManager.GetPageTemplateInfo(page);
        if (!info.AreaInfos.Any(delegate (PageTemplateAreaInfo i) {
            return i.Name.EqualsNoCase(article.AreaName);
        })) {
            return false;
        }

        if (!ArticleStyleInsertHelper.IsStyleQuantityAllowedForArea(article.GetStyle(), article.AreaName, page)) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns 1 when a copy was placed and 0 when the checks refuse it, so the caller can sum the
    /// results. Order matters here: the container, paragraph and column are stored before their IDs
    /// are copied onto the clone. The clone itself is stored only after its links and the paragraph
    /// order are set.
    /// </summary>
    private static int addArticleSymlinkToPage (WebArticle articleAsSymlinkTarget, WebPage pageToCopyTo, StoreInformation storeInformation, bool atTop) {
        if (!CanAddArticleToPage(articleAsSymlinkTarget, pageToCopyTo)) {
            return 0;
        }

        var articleManager = articleAsSymlinkTarget.WebProject;
        var clonedArticle = articleAsSymlinkTarget.Clone(storeInformation, articleManager);
        ArticleCloneController.CopyAndStoreDeepIncludingAssets(clonedArticle, articleAsSymlinkTarget, pageToCopyTo, null, storeInformation, true);

        // Only plain containers of the area qualify; containers for which the symlink or target
        // checks return true are left out, so the copy is never placed into them.
        var containerBestant = articleManager.ContainerManager.GetContainersForPageAndArea(pageToCopyTo.ID, clonedArticle.AreaName)
            .Where(delegate (WebContainer c) {
                return !c.IsSymlinkIntelligent() && !c.IsTargetIntelligent();
            })
            .ToList();
        WebContainer container;
        // With no usable container, a new one at position 0 is created and stored so it has an ID;
        // otherwise atTop picks the first container by order and false picks the last.
        if (containerBestant.None()) {
            container = new WebContainer(articleManager) {
                AreaName = clonedArticle.AreaName,
                OrderPosition = 0,
                Page = pageToCopyTo,
                EditingMode = clonedArticle.EditingMode
            };
            container.Store(storeInformation);
        } else {
            container = atTop ? containerBestant.First() : containerBestant.Last();
        }

        var paragraph = new WebParagraph(articleManager) {
            AreaName = clonedArticle.AreaName,
            OrderPosition = 0,
            Page = pageToCopyTo,
            Container = container,
            EditingMode = clonedArticle.EditingMode
        };
        paragraph.Store(storeInformation);

        var paragraphColumn = new WebParagraphColumn(articleManager) {
            AreaName = clonedArticle.AreaName,
            OrderPosition = 0,
            Page = pageToCopyTo,
            Container = container,
            Paragraph = paragraph,
            EditingMode = clonedArticle.EditingMode
        };
        paragraphColumn.Store(storeInformation);

        clonedArticle.ContainerID = container.ID;
        clonedArticle.ParagraphID = paragraph.ID;
        clonedArticle.ParagraphColumnID = paragraphColumn.ID;

        // The new paragraph is dropped from the container's list if it is already there, then
        // placed once at the front or the end. Renumbering from 0 writes only the positions that
        // changed: existing paragraphs at 0, 1, 2 with atTop become 1, 2, 3, and the new one gets
        // 0.
        var allParagraphs = container.Paragraphs.Where(delegate (WebParagraph p) {
            return p.ID != paragraph.ID;
        }).ToList();

        if (atTop) {
            allParagraphs.Insert(0, paragraph);
        } else {
            allParagraphs.Add(paragraph);
        }

        var pos = 0;
        foreach (var p in allParagraphs) {
            if (p.OrderPosition != pos) {
                p.OrderPosition = pos;
                p.StoreOrderPosition(new OrderPositionStoreInformation {
                    StoreInformation = storeInformation
                });
            }

            pos++;
        }

        clonedArticle.Store(storeInformation);
        WebArticleManager.CheckChangePageExtensionToMatchItemTemplate(clonedArticle);

        return 1;
    }

    /// <summary>
    /// Deletes every article on each listed page that points at the given target and returns how
    /// many were deleted, which can exceed the number of pages. Each article is passed to the
    /// recycler's deletion notifier before it is deleted. An empty page array returns 0 without any
    /// queries.
    /// </summary>
    public int MassRemoveFromPages (int articleIDAsSymlinkTarget, int[] pageIDsToRemoveFrom, StoreInformation storeInformation) {
        if (pageIDsToRemoveFrom.None()) {
            return 0;
        }

        var removedCount = 0;

        pageIDsToRemoveFrom.ForEach(delegate (int pageID) {
            ArticleSymlinkHelper.GetArticlesThatPointToArticleOnPage(Project, articleIDAsSymlinkTarget, pageID).ForEach(delegate (WebArticle symlinkArticle) {
                new NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Serializing.RecyclerItemDeletionNotifier(Project).NotifyAboutToDelete(symlinkArticle, false);
                symlinkArticle.Delete(storeInformation);
                removedCount++;
            });
        });

        return removedCount;
    }

}
