/*
 * Copies a paragraph column onto many pages as symlink columns and deletes such copies again.
 * MassCopyToPages skips pages that already hold a column pointing to the target. It passes every
 * other page to addParagraphColumnSymlinkToPage. That method checks the page template, clones the
 * column, picks or creates a container, creates a new paragraph for the clone and renumbers the
 * column order. MassRemoveFromPages finds the pointing columns page by page through
 * ParagraphColumnSymlinkHelper and deletes them after notifying the recycler. Every write uses the
 * StoreInformation the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Serializing;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks
{
    sealed class SymlinkParagraphColumnCopyController
    {
        private readonly WebProject webProject;

        public SymlinkParagraphColumnCopyController(WebProject project)
        {
            webProject=project;
        }

        public EntitySymlinkMassCopyToPagesResult MassCopyToPages(
            WebParagraphColumn ParagraphColumnAsSymlinkTarget,
            int[] pageIDsToCopyTo,
            StoreInformation storeInformation,
            bool atTop)
        {
            // NotCopiedInfos starts as an empty array so the result carries a non-null array even
            // on the early return for an empty ID list, where AddedCount is never assigned.
            var oResult = new EntitySymlinkMassCopyToPagesResult()
            {
                NotCopiedInfos=Array.Empty<EntitySymlinkMassCopyToPagesNotCopiedResultItem>(),
            };
            var oNotCopiedInfos = new List<EntitySymlinkMassCopyToPagesNotCopiedResultItem>();

            if(pageIDsToCopyTo.None())
            {
                return oResult;
            }
            var nAddedCount = 0;
            foreach(var id in pageIDsToCopyTo)
            {
                // Pages that already hold a column pointing to the target are skipped silently:
                // they are neither counted as added nor listed in NotCopiedInfos.
                if(!ParagraphColumnSymlinkHelper.HasAnyParagraphColumnIDsThatPointToParagraphColumnOnPage(webProject, ParagraphColumnAsSymlinkTarget.ID, id))
                {
                    // An unknown page ID aborts the whole run with an exception; copies already
                    // made for earlier pages stay stored and no result is returned.
                    var pageByID = webProject.PageManager.GetPageByID(id) ?? throw new Exception($"Seite {id} wurde nicht gefunden.");
                    var added = addParagraphColumnSymlinkToPage(ParagraphColumnAsSymlinkTarget, pageByID, storeInformation, atTop);
                    nAddedCount+=added;

                    // A return of 0 means the page template has no area matching the column's
                    // AreaName; such pages are reported by ID and TitleOrName.
                    if(added<=0)
                    {
                        var item = new EntitySymlinkMassCopyToPagesNotCopiedResultItem()
                        {
                            PageID=pageByID.ID,
                            PageName=pageByID.TitleOrName
                        };
                        oNotCopiedInfos.Add(item);
                    }
                }
            }
            oResult.AddedCount=nAddedCount;
            oResult.NotCopiedInfos=oNotCopiedInfos.ToArray();
            return oResult;
        }

        /// <summary>
        /// True only when both arguments are non-null and the page's template info lists an area
        /// whose Name matches the column's AreaName via EqualsNoCase.
        /// </summary>
        public static bool CanAddParagraphColumnToPage(WebParagraphColumn column, WebPage page)
        {
            if(column==null||page==null) return false;
            if(!PageTemplateFileManager.GetPageTemplateInfo(page).AreaInfos.Any(i => i.Name.EqualsNoCase(column.AreaName)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns 1 after a copy and 0 when the template check fails, so the caller can sum the
        /// results into AddedCount.
        /// </summary>
        private int addParagraphColumnSymlinkToPage(WebParagraphColumn paragraphColumnAsSymlinkTarget, WebPage pageToCopyTo, StoreInformation storeInformation, bool atTop)
        {
            if(!CanAddParagraphColumnToPage(paragraphColumnAsSymlinkTarget, pageToCopyTo))
            {
                return 0;
            }

            var proj = paragraphColumnAsSymlinkTarget.WebProject;
            //Klonen (auch den Content, das ist IMG, ART, etc)
            var paragraphColumn = paragraphColumnAsSymlinkTarget.Clone(storeInformation, proj);

            //CONTAINER
            WebContainer container;
            // Containers that report IsSymlinkIntelligent or IsTargetIntelligent are excluded, so
            // the new paragraph lands only in an ordinary container of that page and area.
            var containers = proj.ContainerManager.GetContainersForPageAndArea(pageToCopyTo.ID, paragraphColumn.AreaName).Where(c => !c.IsSymlinkIntelligent() && !c.IsTargetIntelligent()).ToList();



            if(containers.None())
            {
                container = new WebContainer(proj)
                {
                    AreaName=paragraphColumn.AreaName,
                    OrderPosition=0,
                    Page=pageToCopyTo,
                    EditingMode=paragraphColumn.EditingMode,
                    //ACHTUNG: NICHT DIE GROUP NEHMEN!
                };
                container.Store(storeInformation);
            }
            else
            {
                // With atTop the first matching container is used, otherwise the last; the new
                // paragraph gets OrderPosition 0 in either case.
                container=atTop ? containers.First() : containers.Last();
            }

            //PARAGRAPH
            WebParagraph paragraph = new WebParagraph(proj)
            {
                AreaName=paragraphColumn.AreaName,
                OrderPosition=0,
                Page=pageToCopyTo,
                Container=container,
                EditingMode=paragraphColumn.EditingMode
                //ACHTUNG: NICHT DIE GROUP NEHMEN!
            };
            paragraph.Store(storeInformation);

            //Wir muessen hier auf alle faelle die alte ID aendern Sonst liegt dieser absatz im nichts...
            paragraphColumn.ContainerID=container.ID;
            paragraphColumn.ParagraphID=paragraph.ID;

            ParagraphColumnCloneController.CopyAndStoreDeepIncludingAssets(paragraphColumn, paragraphColumnAsSymlinkTarget, pageToCopyTo, paragraph, storeInformation, true);
            //Merken...
            var otherColumns = paragraph.Columns.Where(p => p.ID!=paragraphColumn.ID).ToList();


            //ORDERPOSITION
            if(atTop)
            {
                otherColumns.Insert(0, paragraphColumn);
            }
            else
            {
                otherColumns.Add(paragraphColumn);
            }
            // Positions are renumbered 0, 1, 2 in list order and only changed ones are written.
            // Example: with A at 0 and B at 1, atTop gives clone 0, A 1, B 2; without atTop, A and
            // B keep theirs and the clone gets 2.
            var cnt = 0;
            foreach(var column in otherColumns)
            {
                if(column.OrderPosition!=cnt)
                {
                    column.OrderPosition=cnt;
                    column.StoreOrderPosition(new ZetaAsync.OrderPositionStoreInformation() { StoreInformation=storeInformation });
                }
                cnt++;
            }

            paragraphColumn.Store(storeInformation);

            return 1;
        }

        /// <summary>
        /// Returns the total number of deleted symlink columns over all pages, or 0 for an empty ID
        /// list.
        /// </summary>
        public int MassRemoveFromPages(int ParagraphColumnIDAsSymlinkTarget, int[] pageIDsToRemoveFrom, StoreInformation storeInformation)
        {
            if(pageIDsToRemoveFrom.None()) return 0;
            var removedCount = 0;
            pageIDsToRemoveFrom
                .ForEach(pageID =>
                {
                    var res = ParagraphColumnSymlinkHelper.GetParagraphColumnsThatPointToParagraphColumnOnPage(webProject, ParagraphColumnIDAsSymlinkTarget, pageID);
                    res.ForEach(symlinkParagraphColumn =>
                    {
                        var notifier = new RecyclerItemDeletionNotifier(webProject);
                        // The recycler is told before Delete runs, while the column still exists;
                        // a new notifier is built for each column.
                        notifier.NotifyAboutToDelete(symlinkParagraphColumn, false);

                        symlinkParagraphColumn.Delete(storeInformation);
                        removedCount++;
                    });
                });
            return removedCount;
        }
    }
}
