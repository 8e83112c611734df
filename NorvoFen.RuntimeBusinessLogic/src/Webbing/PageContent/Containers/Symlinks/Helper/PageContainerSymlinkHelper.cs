/*
 * Lists the pages that hold containers symlinked to a given container by reading PageID from every
 * Container row that has that TargetContainerID.
 */
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper
{
    public static class PageContainerSymlinkHelper
    {
        #region === Interface ===

        /// <summary>
        /// There is no DISTINCT, so a page holding two symlinks to the container appears twice.
        /// Without a DataQuerier or a table, the result is an empty array.
        /// </summary>
        public static int[] GetPageIDsWithContentThatPointToContainer(WebProject project, int ContainerID)
        {
            System.Data.DataTable dataTable = project.DataQuerier?.ExecuteTable(
                $@"SELECT [PageID]
                    FROM [Container]
                    WHERE [TargetContainerID]={ContainerID}", new DataCacheInformation(new[] { "Container" }));
            var ids = new List<int>();
            if (dataTable != null)
                ids.AddRange(dataTable.Rows.Cast<System.Data.DataRow>().Select(row => DBHelper.ReadFieldInteger(row["PageID"])));
            return ids.ToArray();
        }

        #endregion // === Interface ===
    }
}
