using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper
{
    /// <summary>
    /// Each overload answers whether any column in the given scope is the target of at least one
    /// symlink, via an IN subquery over all TargetParagraphColumnID values.
    /// </summary>
    public sealed class ParagraphColumnSymlinkTargetChecker
    {
        /// <summary>
        /// Checks for the specified page, if it contains any paragraph columns that are target of any symlink.
        /// </summary>
        /// <param name="page"></param>
        public bool DoesContainSymlinkTargetParagraphColumns(WebPage page)
        {
            // A null page is treated as holding no targets.
            if (page == null)
            {
                return false;
            }

            return ConvertHelper.ToInt32(page.WebProject.DataQuerier?.ExecuteValue(
                $@"SELECT COUNT(*) 
                        FROM [ParagraphColumn]
                        WHERE [PageID]={page.ID}
                        AND [ID] IN 
                        (
                            SELECT [TargetParagraphColumnID] 
                            FROM [ParagraphColumn]
                        )",
                new DataCacheInformation(new[] { "ParagraphColumn" }))) > 0;
        }

        /// <summary>
        /// Checks for the specified set of containers, if any of their paragraph columns are target of any symlink.
        /// </summary>
        /// <param name="containers"></param>
        public bool DoesContainSymlinkTargetParagraphColumns(WebContainer[] containers)
        {
            // Empty or null input returns false before any query, which also keeps the IN list
            // from being empty.
            if (containers == null || containers.None())
            {
                return false;
            }

            // The project of the first container is used for the query, so all containers are
            // expected to share one project.
            var IDs = containers.Select(c => c.ID);

            return ConvertHelper.ToInt32(containers.First().WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT(*) 
                        FROM [ParagraphColumn]
                        WHERE [ContainerID] IN (" + string.Join(",", IDs) +
                        @")
                        AND [ID] IN 
                        (
                            SELECT [TargetParagraphColumnID] 
                            FROM [ParagraphColumn]
                        )",
                new DataCacheInformation(new[] { "ParagraphColumn" }))) > 0;
        }

        /// <summary>
        /// Checks for the specified set of paragraphs, if any of their paragraph columns are target of any symlink.
        /// </summary>
        /// <param name="paragraphs"></param>
        public bool DoesContainSymlinkTargetParagraphColumns(WebParagraph[] paragraphs)
        {
            if (paragraphs == null || paragraphs.None())
            {
                return false;
            }

            // The lambda parameter is named c but holds paragraphs; only their IDs go into the IN
            // list.
            var IDs = paragraphs.Select(c => c.ID);

            return ConvertHelper.ToInt32(paragraphs.First().WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT(*) 
                        FROM [ParagraphColumn]
                        WHERE [ParagraphID] IN (" + string.Join(",", IDs) +
                        @")
                        AND [ID] IN 
                        (
                            SELECT [TargetParagraphColumnID] 
                            FROM [ParagraphColumn]
                        )",
                new DataCacheInformation(new[] { "ParagraphColumn" }))) > 0;
        }

        /// <summary>
        /// Checks for the specified set of paragraph columns, if any are target of any symlink.
        /// </summary>
        /// <param name="columns"></param>
        public bool DoesContainSymlinkTargetParagraphColumns(WebParagraphColumn[] columns)
        {
            if (columns == null || columns.None())
            {
                return false;
            }

            // These are column IDs, compared against the ID field.
            var IDs = columns.Select(c => c.ID);

            return ConvertHelper.ToInt32(columns.First().WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT(*) 
                        FROM [ParagraphColumn]
                        WHERE [ID] IN (" + string.Join(",", IDs) +
                        @")
                        AND [ID] IN 
                        (
                            SELECT [TargetParagraphColumnID] 
                            FROM [ParagraphColumn]
                        )",
                new DataCacheInformation(new[] { "ParagraphColumn" }))) > 0;
        }
    }
}
