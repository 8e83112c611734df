using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper
{
    /// <summary>
    /// Static lookups over the ParagraphColumn table; a column is a symlink when its
    /// TargetParagraphColumnID is greater than 0, and the target is the column with that ID.
    /// </summary>
    public static class ParagraphColumnSymlinkHelper
    {
        /// <summary>
        /// Returns true, if any paragraph columns are found, which are symlinks referencing the specified paragraph column as their target.
        /// Returns false otherwise.
        /// </summary>
        /// <param name="project">
        /// Project from where the query was run.
        /// </param>
        /// <param name="ParagraphColumnID">
        /// ID of paragraph column, which is referenced by any other paragraph column
        /// </param>
        public static bool AreParagraphColumnsPointingToParagraphColumn(WebProject project, int ParagraphColumnID)
        {
            // If DataQuerier is null the count converts from null, so the result is false rather
            // than an exception.
            return ConvertHelper.ToInt32(project.DataQuerier?.ExecuteValue(
                $@"SELECT COUNT(*)
                           FROM [ParagraphColumn]
                           WHERE [TargetParagraphColumnID]={ParagraphColumnID}",
                new DataCacheInformation(new[] { "ParagraphColumn" }))) > 0;
        }

        /// <summary>
        /// Returns an integer array containing the ID of the paragraph column, 
        /// as well as the IDs of all other paragraph columns that are symlinks referencing the it.
        /// </summary>
        /// <param name="project">
        /// Project from where the query was run.
        /// </param>
        /// <param name="ParagraphColumnID">
        /// ID of column on page, which is referenced by other paragraph columns
        /// </param>
        /// <param name="includeMyself"></param>
        public static int[] GetParagraphColumnIDsThatPointToParagraphColumn(WebProject project, int ParagraphColumnID, bool includeMyself)
        {
            // Every query here passes the ParagraphColumn table as its cache information, so
            // cached results are tied to that table only.
            var dt = project.DataQuerier?.ExecuteTable(
                $@"SELECT [ID]
                    FROM [ParagraphColumn]
                    WHERE [TargetParagraphColumnID]={ParagraphColumnID}",
                new DataCacheInformation(new[] { "ParagraphColumn" }));

            // With includeMyself the column's own ID comes first, followed by its symlinks; e.g.
            // ID 7 with symlinks 12 and 15 gives [7, 12, 15].
            var IDs = includeMyself ? [ParagraphColumnID] : new List<int>();

            // A null table, as when DataQuerier is null, yields only the optional own ID, or an
            // empty array.
            if (dt != null)
            {
                IDs.AddRange(dt.Rows.Cast<DataRow>().Select(row => DBHelper.ReadFieldInteger(row["ID"])));
            }

            return IDs.ToArray();
        }

        /// <summary>
        /// Returns true, if any paragraph columns are found that
        /// *part of the specified page* 
        /// and are symlinks referencing the paragraph column with the specified ParagraphColumnID
        /// as their target.
        /// Returns false otherwise.
        /// </summary>
        /// <param name="project">
        /// Project from where the query was run.
        /// </param>
        /// <param name="ParagraphColumnID">
        /// ID of paragraph column, which is referenced by any other paragraph column
        /// </param>
        /// <param name="pageID">
        /// ID of page we want to check for referencing paragraph columns.
        /// </param>
        public static bool HasAnyParagraphColumnIDsThatPointToParagraphColumnOnPage(WebProject project, int ParagraphColumnID, int pageID)
        {
            // Same count as above, narrowed to one page; false when nothing matches or DataQuerier
            // is null.
            return ConvertHelper.ToInt32(project.DataQuerier?.ExecuteValue(
                $@"SELECT COUNT(*)
                    FROM [ParagraphColumn]
                    WHERE [TargetParagraphColumnID]={ParagraphColumnID}
                    AND [PageID]={pageID}",
                new DataCacheInformation(new[] { "ParagraphColumn" }))) > 0;
        }

        /// <summary>
        /// Returns the paragraph columns that 
        /// *part of the specified page* 
        /// and are symlinks referencing the paragraph column with the specified ParagraphColumnID
        /// as their target.
        /// Returns an empty array otherwise
        /// </summary>
        /// <param name="project">
        /// Project from where the query was run.
        /// </param>
        /// <param name="ParagraphColumnID">
        /// ID of paragraph column, which is referenced by any other paragraph column
        /// </param>
        /// <param name="pageID">
        /// ID of page we want to check for referencing paragraph columns.
        /// </param>
        public static WebParagraphColumn[] GetParagraphColumnsThatPointToParagraphColumnOnPage(WebProject project, int ParagraphColumnID, int pageID)
        {
            // Full rows are selected because CreateAndLoad builds each column from the whole row.
            var dt = project.DataQuerier?.ExecuteTable(
                $@"SELECT *
                    FROM [ParagraphColumn]
                    WHERE [TargetParagraphColumnID]={ParagraphColumnID}
                    AND [PageID]={pageID}",
                new DataCacheInformation(new[] { "ParagraphColumn" }));

            var columns = new List<WebParagraphColumn>();

            if (dt != null)
            {
                // The manager is read once and reused for every row.
                var manager = project.ParagraphColumnManager;
                columns.AddRange(dt.Rows.Cast<DataRow>().Select(row => manager.CreateAndLoad(row)));
            }

            return columns.ToArray();
        }

        /// <summary>
        /// Returns the paragraph columns that are symlinks referencing the specified paragraph column as their target.
        /// Optionally, it also includes the specified paragraph column in the returned results.
        /// Returns an empty array if no paragraph columns are found.
        /// </summary>
        /// <param name="ParagraphColumn">
        /// Paragraph column, which is referenced by other paragraph columns
        /// </param>
        /// <param name="includeMyself"></param>
        public static WebParagraphColumn[] GetParagraphColumnsThatPointToParagraphColumn(WebParagraphColumn ParagraphColumn, bool includeMyself)
        {
            // Convenience overload; the project and ID are taken from the column itself.
            return GetParagraphColumnsThatPointToParagraphColumn(ParagraphColumn.WebProject, ParagraphColumn.ID, includeMyself);
        }

        /// <summary>
        /// Returns the paragraph columns that are symlinks referencing the paragraph column with the specified ParagraphColumnID as their target.
        /// Optionally, it also includes the paragraph column with the specified ParagraphColumnID in the returned results.
        /// Returns an empty array if no paragraph columns are found.
        /// </summary>
        /// <param name="project">
        /// Project from where the query was run.
        /// </param>
        /// <param name="ParagraphColumnID">
        /// ID of paragraph column, which is referenced by other paragraph columns
        /// </param>
        /// <param name="includeMyself"></param>
        public static WebParagraphColumn[] GetParagraphColumnsThatPointToParagraphColumn(WebProject project, int ParagraphColumnID, bool includeMyself)
        {
            // With includeMyself the OR clause adds the column's own row; row order then follows
            // the database, so the own column is not guaranteed to come first.
            var dt = project.DataQuerier?.ExecuteTable(
                $@"SELECT *
                    FROM [ParagraphColumn]
                    WHERE [TargetParagraphColumnID]={ParagraphColumnID} " + (includeMyself ? $" OR [ID]={ParagraphColumnID}" : string.Empty),
                new DataCacheInformation(new[] { "ParagraphColumn" }));

            var columns = new List<WebParagraphColumn>();

            if (dt != null)
            {
                var manager = project.ParagraphColumnManager;
                columns.AddRange(dt.Rows.Cast<DataRow>().Select(row => manager.CreateAndLoad(row)));
            }

            return columns.ToArray();
        }

        /// <summary>
        /// Returns the specified paragraph column, if <see cref="WebParagraphColumn.TargetParagraphColumnID"/> equals 0 - otherwise, i.e. if we are a symlink,
        /// returns the assigned target paragraph column.
        /// Returns null, if we have no own ID - which never should happen, since target paragraph column IDs of 0 are not allowed.
        /// </summary>
        /// <param name="ParagraphColumn">The paragraph column for which to resolve the effective target paragraph column ID.</param>
        public static WebParagraphColumn GetEffectiveTargetParagraphColumn(WebParagraphColumn ParagraphColumn)
        {
            var id = GetEffectiveTargetParagraphColumnID(ParagraphColumn);
            // A positive effective ID equal to the column's own ID returns the instance itself
            // without a lookup; any other positive ID is loaded through the manager; 0 or less
            // gives null.
            return id > 0 ? id == ParagraphColumn.ID ? ParagraphColumn : ParagraphColumn.WebProject.ParagraphColumnManager.GetParagraphColumnByID(id) : null;
        }

        /// <summary>
        /// Returns the specified paragraph column's own ID, if <see cref="WebParagraphColumn.TargetParagraphColumnID"/> equals 0 - otherwise, i.e. if we are a symlink,
        /// returns the assigned target paragraph column's ID.
        /// </summary>
        /// <param name="ParagraphColumn">The paragraph column for which to resolve the effective target paragraph column ID.</param>
        internal static int GetEffectiveTargetParagraphColumnID(WebParagraphColumn ParagraphColumn)
        {
            // Any TargetParagraphColumnID of 0 or below counts as "not a symlink", so the column
            // resolves to itself.
            return ParagraphColumn.TargetParagraphColumnID > 0 ? ParagraphColumn.TargetParagraphColumnID : ParagraphColumn.ID;
        }
    }
}
