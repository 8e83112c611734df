/*
 * Deletes paragraphs and the parents they leave empty, and predicts what deleting a paragraph
 * would take with it. Deleting a single paragraph cascades upward: a paragraph with no columns is
 * deleted, and its container is then checked for emptiness. The bulk methods run three SQL deletes
 * in a fixed bottom-up order: columns without page items, then paragraphs without columns, then
 * containers without paragraphs. Because of that order, rows emptied by one step are caught by the
 * next. The bulk delete can run for one page or for the whole project.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    public static class ParagraphDeletionController
    {
        /// <summary>
        /// Returns true only when the paragraph was deleted. A null paragraph, or one that still
        /// has columns, is left alone and yields false.
        /// </summary>
        public static bool CheckDeleteEmptyParagraph(WebParagraph paragraph)
        {
            bool deleted = false;

            if (paragraph != null)
            {
                if (paragraph.Columns.Count <= 0)
                {
                    // The container is read before Delete so that it can still be passed to the
                    // container check once the paragraph is gone.
                    var container = paragraph.Container;
                    paragraph.Delete();
                    deleted = true;
                    ContainerDeletionController.CheckDeleteEmptyContainer(container);
                }
            }

            return deleted;
        }

        public static void DeleteEmptyContainersAndParagraphsAndColumns(WebPage page)
        {
            if (page == null) { return; }
            var webProject = page.WebProject;
            // Each call passes cache information naming the table deleted from and the table its
            // subquery reads, here ParagraphColumn and PageItem.
            webProject.DataQuerier.ExecuteNonQuery(String.Format(@"DELETE FROM [ParagraphColumn]
                WHERE NOT ([ID] IN 
                (
                    SELECT [PageItem].[ParagraphColumnID] 
                    FROM [PageItem]
                    WHERE [PageItem].[ParagraphColumnID]=[ParagraphColumn].[ID]
                ))
                AND [ParagraphColumn].[PageID] = {0}
                ", page.ID),
                 new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("ParagraphColumn", "PageItem"));

            // Runs after the column delete, so a paragraph whose columns were all just removed now
            // has no ParagraphColumn rows and is deleted here as well. Example: a paragraph with
            // one column that holds no page items loses that column in the step above, then loses
            // itself here.
            webProject.DataQuerier.ExecuteNonQuery(String.Format(@"DELETE FROM [Paragraph]
                WHERE NOT ([ID] IN 
                (
                    SELECT [ParagraphColumn].[ParagraphID] 
                    FROM [ParagraphColumn]
                    WHERE [ParagraphColumn].[ParagraphID]=[Paragraph].[ID]
                ))
                AND [Paragraph].[PageID] = {0}
                ", page.ID), new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Paragraph", "ParagraphColumn"));

            // Runs last, so containers emptied by the paragraph delete are removed too.
            webProject.DataQuerier.ExecuteNonQuery(String.Format(@"DELETE FROM [Container]
                WHERE NOT ([ID] IN 
                (
                    SELECT [Paragraph].[ContainerID] 
                    FROM [Paragraph]
                    WHERE [Paragraph].[ContainerID]=[Container].[ID]
                ))
                AND [Container].[PageID] = {0}
                ", page.ID), new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Container", "Paragraph"));
        }

        /// <summary>
        /// Runs the same three deletes in the same order as the page version, but without the page
        /// filter. Every empty column, paragraph and container in the project's tables is removed.
        /// </summary>
        public static void DeleteAllEmptyContainersAndParagraphsAndColumns(NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject webProject)
        {
            {
                var sql = @"DELETE FROM [ParagraphColumn]
                WHERE NOT ([ID] IN 
                (
                    SELECT [PageItem].[ParagraphColumnID] 
                    FROM [PageItem]
                    WHERE [PageItem].[ParagraphColumnID]=[ParagraphColumn].[ID]
                ))";
                var cache = new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("ParagraphColumn", "PageItem");
                webProject.DataQuerier.ExecuteNonQuery(sql, cache);
            }
            {
                var sql = @"DELETE FROM [Paragraph]
                WHERE NOT ([ID] IN 
                (
                    SELECT [ParagraphColumn].[ParagraphID] 
                    FROM [ParagraphColumn]
                    WHERE [ParagraphColumn].[ParagraphID]=[Paragraph].[ID]
                ))";
                var cache = new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Paragraph", "ParagraphColumn");
                webProject.DataQuerier.ExecuteNonQuery(sql, cache);
            }
            {
                var sql = @"DELETE FROM [Container]
                WHERE NOT ([ID] IN 
                (
                    SELECT [Paragraph].[ContainerID] 
                    FROM [Paragraph]
                    WHERE [Paragraph].[ContainerID]=[Container].[ID]
                ))";
                var cache = new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("Container", "Paragraph");
                webProject.DataQuerier.ExecuteNonQuery(sql, cache);
            }
        }


        /// <summary>
        /// Counts the paragraphs in the item's container, which must not be null. More than one
        /// means only the paragraph goes; otherwise the container would be left empty and goes too.
        /// Example: a container with 1 paragraph yields AlsoContainer, and one with 3 yields
        /// OnlyParagraph.
        /// </summary>
        public static FutureParagraphDeletionResult CalcResultOnFutureDeletion(WebParagraph itemToDelete)
        {
            var result = new FutureParagraphDeletionResult();
            if (itemToDelete.Container.Paragraphs.Count > 1)
            {
                result.What = ParagraphDeletionEffect.OnlyParagraph;
            }
            else
            {
                result.What = ParagraphDeletionEffect.AlsoContainer;
            }

            return result;
        }


    }
}
