/*
 * Creates and removes symlink copies of one target paragraph across many pages. MassCopyToPages
 * skips pages that already hold a link to the target and hands every other page to
 * addParagraphSymlinkToPage. That method clones the target, finds or creates a fitting container,
 * deep-copies the clone with its assets and renumbers the container's order positions.
 * MassRemoveFromPages deletes every paragraph that points to the target on the given pages. All
 * stores and deletes use the caller's StoreInformation.
 */
using System;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Serializing;
using ZetaShortPaths;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks
{
    internal sealed class SymlinkParagraphCopyController
    {
        private readonly WebProject _project;

        public SymlinkParagraphCopyController(WebProject project)
        {
            this._project = project;
        }

        /// <summary>
        /// Returns how many pages received a copy and which pages were refused because their
        /// template lacks the paragraph's area; pages that already link to the target count in
        /// neither.
        /// </summary>
        public EntitySymlinkMassCopyToPagesResult MassCopyToPages(WebParagraph paragraphAsSymlinkTarget,
            int[] pageIDsToCopyTo, StoreInformation storeInformation, bool atTop)
        {
            EntitySymlinkMassCopyToPagesResult result = new EntitySymlinkMassCopyToPagesResult
            {
                NotCopiedInfos = System.Array.Empty<EntitySymlinkMassCopyToPagesNotCopiedResultItem>()
            };

            var notCopiedInfos = new List<EntitySymlinkMassCopyToPagesNotCopiedResultItem>();

            // With no page IDs the prefilled result is returned, with an empty NotCopiedInfos and
            // AddedCount left unset.
            if (pageIDsToCopyTo.None())
            {
                return result;
            }

            int addedCount = 0;
            foreach (int pageID in pageIDsToCopyTo)
            {
                if (ParagraphSymlinkHelper.HasAnyParagraphIDsThatPointToParagraphOnPage(this._project,
                        paragraphAsSymlinkTarget.ID, pageID))
                {
                    continue;
                }

                WebPage pageToCopyTo = this._project.PageManager.GetPageByID(pageID);
                // A missing page aborts the whole call, and copies already stored on earlier pages
                // stay in place.
                if (pageToCopyTo == null)
                {
                    throw new Exception($"Seite {pageID} wurde nicht gefunden.");
                }

                int addedCountForPage =
                    this.addParagraphSymlinkToPage(paragraphAsSymlinkTarget, pageToCopyTo, storeInformation, atTop);
                addedCount += addedCountForPage;

                // addParagraphSymlinkToPage returns 0 or 1, so AddedCount equals the number of
                // pages copied to; e.g. pages 5, 7 and 9, where 7 lacks the area, give AddedCount
                // 2 and one not-copied item for page 7.
                if (addedCountForPage <= 0)
                {
                    var notCopiedInfo = new EntitySymlinkMassCopyToPagesNotCopiedResultItem
                    {
                        PageID = pageToCopyTo.ID,
                        PageName = pageToCopyTo.TitleOrName
                    };
                    notCopiedInfos.Add(notCopiedInfo);
                }
            }

            result.AddedCount = addedCount;
            result.NotCopiedInfos = notCopiedInfos.ToArray();
            return result;
        }

        /// <summary>
        /// A page accepts the paragraph only when its page template declares an area with the
        /// paragraph's area name, compared case-insensitively; null inputs are refused.
        /// </summary>
        public static bool CanAddParagraphToPage(WebParagraph paragraph, WebPage page)
        {
            if (paragraph == null)
            {
                return false;
            }

            if (page == null)
            {
                return false;
            }

            PageTemplateInfo pageTemplateInfo = PageTemplateFileManager.GetPageTemplateInfo(page);
            bool canAddParagraphToPage =
                pageTemplateInfo.AreaInfos.Any(i => ZspExtensions.EqualsNoCase(i.Name, paragraph.AreaName));
            if (!canAddParagraphToPage)
            {
                return false;
            }

            return true;
        }


        private int addParagraphSymlinkToPage(WebParagraph paragraphAsSymlinkTarget, WebPage pageToCopyTo,
            StoreInformation storeInformation, bool atTop)
        {
            if (!CanAddParagraphToPage(paragraphAsSymlinkTarget, pageToCopyTo))
            {
                return 0;
            }

            WebProject project = paragraphAsSymlinkTarget.WebProject;

            WebParagraph paragraph = paragraphAsSymlinkTarget.Clone(storeInformation, project);
            // Containers that are themselves symlinks or targets are excluded, so the copy never
            // lands inside a linked container.
            List<WebContainer> containers = project.ContainerManager
                .GetContainersForPageAndArea(pageToCopyTo.ID, paragraph.AreaName)
                .Where(c => !c.IsSymlinkIntelligent() && !c.IsTargetIntelligent()).ToList();

            WebContainer container;
            // With no usable container, a fresh one at order position 0 is created and stored
            // before use, because the clone's ContainerID is taken from it below.
            if (containers.None())
            {
                container = new WebContainer(project)
                {
                    AreaName = paragraph.AreaName,
                    OrderPosition = 0,
                    Page = pageToCopyTo,
                    EditingMode = paragraph.EditingMode
                };
                container.Store(storeInformation);
            }
            else
            {
                container = atTop ? containers.First() : containers.Last();
            }

            paragraph.ContainerID = container.ID;

            ParagraphCloneController.CopyAndStoreDeepIncludingAssets(paragraph, paragraphAsSymlinkTarget, pageToCopyTo,
                container, storeInformation, true);

            // Filtering by ID keeps the clone from being listed twice if the container already
            // holds it after the deep copy.
            var paragraphs = container.Paragraphs.Where(p => p.ID != paragraph.ID).ToList();
            if (atTop)
            {
                paragraphs.Insert(0, paragraph);
            }
            else
            {
                paragraphs.Add(paragraph);
            }

            // Renumbers from 0 and stores only the positions that changed. For example, A at 0 and
            // B at 1 with atTop give clone 0, A 1 and B 2, so A and B are stored again; appending
            // gives A 0, B 1 and clone 2.
            int counter = 0;
            foreach (WebParagraph paragraphsItem in paragraphs)
            {
                if (paragraphsItem.OrderPosition != counter)
                {
                    paragraphsItem.OrderPosition = counter;
                    paragraphsItem.StoreOrderPosition(new() { StoreInformation = storeInformation });
                }

                counter++;
            }

            // The full store of the clone comes last, after the loop has set its order position.
            paragraph.Store(storeInformation);

            return 1;
        }

        /// <summary>
        /// Returns the number of deleted paragraphs, which can exceed the page count when a page
        /// holds several links to the target; an empty page list returns 0.
        /// </summary>
        public int MassRemoveFromPages(int ParagraphIDAsSymlinkTarget, int[] pageIDsToRemoveFrom,
            StoreInformation storeInformation)
        {
            if (pageIDsToRemoveFrom.None())
            {
                return 0;
            }

            int removedCount = 0;
            pageIDsToRemoveFrom.ForEach(pageID =>
            {
                ParagraphSymlinkHelper.GetParagraphsThatPointToParagraphOnPage(this._project,
                        ParagraphIDAsSymlinkTarget, pageID)
                    .ForEach(symlinkParagraph =>
                    {
                        new RecyclerItemDeletionNotifier(this._project).NotifyAboutToDelete(symlinkParagraph, false);
                        symlinkParagraph.Delete(storeInformation);
                        removedCount++;
                    });
            });
            return removedCount;
        }
    }
}
