/*
 * Removes paragraphs, containers and paragraph columns that no longer hold any page items.
 * CheckDeleteEmptyParagraph handles a single paragraph and then asks ContainerDeletionController
 * to check that paragraph's container as well. The two bulk methods run three SQL deletes in a
 * fixed order: columns, then paragraphs, then containers. Each step can empty rows that the next
 * step looks for. CalcResultOnFutureDeletion predicts, without deleting, whether removing a
 * paragraph would also take its container.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Deletion;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Deletion;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Deletion;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Deletion
{
    public static class ParagraphDeletionController
    {
        /// <summary>
        /// Returns true only when the paragraph was deleted. A null paragraph, null Columns, or at
        /// least one column all return false and touch nothing.
        /// </summary>
        public static bool CheckDeleteEmptyParagraph(WebParagraph paragraph, StoreInformation storeInformation = null)
        {
            bool result = false;
            if (paragraph != null)
            {
                var cols = paragraph.Columns;
                if (cols != null)
                {
                    if (cols.Count <= 0)
                    {
                        var webProject = paragraph.WebProject;
                        // If DataQuerier is null, ExecuteValue is skipped and
                        // Convert.ToInt32(null) yields 0. In that case the paragraph counts as
                        // having no page items.
                        int cntPageItems =
                            Convert.ToInt32(
                                webProject.DataQuerier?.ExecuteValue(
                                    @$"SELECT COUNT(*) FROM [PageItem] WHERE [ParagraphID]={paragraph.ID}",
                                    new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("PageItem")
                                )
                            );

                        if (cntPageItems == 0)
                        {
                            // The container is read before Delete, so the follow-up check still
                            // has it once the paragraph is gone.
                            var container = paragraph.Container;
                            paragraph.Delete(storeInformation);
                            result = true;
                            // The container check does not change the result, which reports only
                            // the paragraph's deletion.
                            ContainerDeletionController.CheckDeleteEmptyContainer(container, storeInformation);
                        }
                    }
                }
            }
            return result;
        }

        public static void DeleteEmptyContainersAndParagraphsAndColumns(WebPage page)
        {
            // A null page means there is nothing to clean up.
            if (page == null)
                return;

            WebProject webProject = page.WebProject;

            // Step one removes this page's columns that no PageItem references. The correlated IN
            // subquery works as a NOT EXISTS on PageItem.ParagraphColumnID. The cache information
            // names every table the statement reads or changes.
            webProject?.DataQuerier?.ExecuteNonQuery(
                                    @$"DELETE FROM [ParagraphColumn]
                WHERE NOT ([ID] IN 
                (
                    SELECT [PageItem].[ParagraphColumnID] 
                    FROM [PageItem]
                    WHERE [PageItem].[ParagraphColumnID]=[ParagraphColumn].[ID]
                ))
                AND [ParagraphColumn].[PageID] = {page.ID}
                ",
                new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("ParagraphColumn", "PageItem")
            );

            // This runs after the column delete, so paragraphs emptied by step one are also
            // removed. A paragraph must have neither a column nor a PageItem of its own.
            webProject?.DataQuerier?.ExecuteNonQuery(
                                    @$"DELETE FROM [Paragraph]
                WHERE NOT ([ID] IN 
                (
                    SELECT [ParagraphColumn].[ParagraphID] 
                    FROM [ParagraphColumn]
                    WHERE [ParagraphColumn].[ParagraphID]=[Paragraph].[ID]
                ))
                AND NOT EXISTS
                (
                    SELECT [PageItem].[ID] FROM [PageItem]
                    WHERE [PageItem].[ParagraphID]=[Paragraph].[ID]
                )
                AND [Paragraph].[PageID] = {page.ID}
                ",
                new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Paragraph", "ParagraphColumn", "PageItem")
            );

            // This runs last, so containers left empty by the two earlier steps are included. A
            // container goes only if no paragraph, column or PageItem still points at it.
            webProject?.DataQuerier?.ExecuteNonQuery(
                                    @$"DELETE FROM [Container]
                WHERE NOT ([ID] IN 
                (
                    SELECT [Paragraph].[ContainerID] 
                    FROM [Paragraph]
                    WHERE [Paragraph].[ContainerID]=[Container].[ID]
                ))
                AND NOT EXISTS
                (
                    SELECT [ParagraphColumn].[ID] FROM [ParagraphColumn]
                    WHERE [ParagraphColumn].[ContainerID]=[Container].[ID]
                )
                AND NOT EXISTS
                (
                    SELECT [PageItem].[ID] FROM [PageItem]
                    WHERE [PageItem].[ContainerID]=[Container].[ID]
                )
                AND [Container].[PageID] = {page.ID}
                ",
                new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Container", "Paragraph", "ParagraphColumn", "PageItem")
            );
        }

        /// <summary>
        /// This is the same three-step cleanup as for a single page, but across every page of the
        /// project, since there is no PageID filter.
        /// </summary>
        public static void DeleteAllEmptyContainersAndParagraphsAndColumns(WebProject webProject)
        {
            webProject.DataQuerier?.ExecuteNonQuery(
                                    @"DELETE FROM [ParagraphColumn]
                WHERE NOT ([ID] IN 
                (
                    SELECT [PageItem].[ParagraphColumnID] 
                    FROM [PageItem]
                    WHERE [PageItem].[ParagraphColumnID]=[ParagraphColumn].[ID]
                ))",
                new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("ParagraphColumn", "PageItem")
            );

            webProject.DataQuerier?.ExecuteNonQuery(
                                    @"DELETE FROM [Paragraph]
                WHERE NOT ([ID] IN 
                (
                    SELECT [ParagraphColumn].[ParagraphID] 
                    FROM [ParagraphColumn]
                    WHERE [ParagraphColumn].[ParagraphID]=[Paragraph].[ID]
                ))
                AND NOT EXISTS
                (
                    SELECT [PageItem].[ID] FROM [PageItem]
                    WHERE [PageItem].[ParagraphID]=[Paragraph].[ID]
                )",
                new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Paragraph", "ParagraphColumn", "PageItem")
            );

            webProject.DataQuerier?.ExecuteNonQuery(
                                    @"DELETE FROM [Container]
                WHERE NOT ([ID] IN 
                (
                    SELECT [Paragraph].[ContainerID] 
                    FROM [Paragraph]
                    WHERE [Paragraph].[ContainerID]=[Container].[ID]
                ))
                AND NOT EXISTS
                (
                    SELECT [ParagraphColumn].[ID] FROM [ParagraphColumn]
                    WHERE [ParagraphColumn].[ContainerID]=[Container].[ID]
                )
                AND NOT EXISTS
                (
                    SELECT [PageItem].[ID] FROM [PageItem]
                    WHERE [PageItem].[ContainerID]=[Container].[ID]
                )",
                new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Container", "Paragraph", "ParagraphColumn", "PageItem")
            );
        }

        /// <summary>
        /// More than one paragraph in the container means siblings remain, giving OnlyParagraph. A
        /// container with 2 paragraphs gives OnlyParagraph, and one with 1 gives AlsoContainer. A
        /// null paragraph, container or list also yields AlsoContainer.
        /// </summary>
        public static FutureParagraphDeletionResult CalcResultOnFutureDeletion(WebParagraph itemToDelete)
        {
            var cPars = itemToDelete?.Container?.Paragraphs;

            if (cPars != null && cPars.Count > 1)
            {
                return new FutureParagraphDeletionResult() { What = ParagraphDeletionEffect.OnlyParagraph };
            }
            else
            {
                return new FutureParagraphDeletionResult() { What = ParagraphDeletionEffect.AlsoContainer };
            }
        }
    }
}
