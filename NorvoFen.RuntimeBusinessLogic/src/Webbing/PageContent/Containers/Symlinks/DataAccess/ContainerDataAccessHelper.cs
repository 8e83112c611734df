/*
 * Runs SQL queries against the Container table of one project to find symlinked containers and the
 * containers they point to on a given page. Matching rows are turned into WebContainer objects
 * through WebContainerManager.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.DataAccess
{
    internal sealed class ContainerDataAccessHelper
    {
        #region === Construction ===

        public ContainerDataAccessHelper(WebProject project)
        {
            this.project = project;
        }

        #endregion // === Construction ===
        #region === Data ===

        private WebProject project;

        #endregion // === Data ===
        #region === Interface ===

        /// <summary>
        /// Matches either the target container itself or any container on the page whose
        /// TargetContainerID is that target. Returns null when there is no matching row or no
        /// DataQuerier.
        /// </summary>
        public WebContainer GetContainerByTargetContainerIDOnPage(int targetContainerID, int pageID)
        {
            System.Data.DataRow dataRow =
                project.DataQuerier?.ExecuteRow(
                $@"SELECT * FROM [Container]
                WHERE [PageID]={pageID}
                AND ([ID]={targetContainerID} OR [TargetContainerID]={targetContainerID})", new DataCacheInformation(new[] { "Container" }));
            return
                dataRow != null
                    ? WebContainerManager.CreateAndLoad(project, dataRow)
                    : null;
        }

        /// <summary>
        /// A null page returns false without querying. Otherwise the result is true when at least
        /// one container on the page has this TargetContainerID.
        /// </summary>
        public bool HasSymlinkContainersOnPage(WebPage page, int targetContainerID)
        {
            return (page != null) && (ConvertHelper.ToInt32(project.DataQuerier?.ExecuteValue(
                $@"SELECT COUNT(*) FROM [Container]
                        WHERE [PageID]={page.ID}
                        AND [TargetContainerID]={targetContainerID}", new DataCacheInformation(new[] { "Container" }))) > 0);
        }

        /// <summary>
        /// Returns the symlinks on the page (TargetContainerID above zero) together with the page's
        /// containers that any container in the table targets. The subquery is not limited to the
        /// page, so a target on this page linked from elsewhere is included.
        /// </summary>
        public List<WebContainer> GetSymlinkRelatedContainersOnPage(int pageID)
        {
            System.Data.DataTable dataTable = project.DataQuerier?.ExecuteTable(
                $@"SELECT *
                    FROM [Container] 
                    WHERE [PageID]={pageID}
                    AND 
                    (
                        [TargetContainerID] > 0 OR
                        [ID] IN 
                        (
                            SELECT [TargetContainerID] 
                            FROM [Container]
                        )
                    )", new DataCacheInformation(new[] { "Container" }));
            var containers = new List<WebContainer>();
            // Without a DataQuerier or a table, the method returns an empty list rather than null.
            if (dataTable != null)
                containers.AddRange(dataTable.Rows.Cast<System.Data.DataRow>().Select(row => WebContainerManager.CreateAndLoad(project, row)));
            return containers;
        }

        #endregion // === Interface ===
    }
}
