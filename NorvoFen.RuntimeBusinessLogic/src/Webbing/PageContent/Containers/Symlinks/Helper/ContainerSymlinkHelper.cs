/*
 * Finds symlinks to a container, meaning Container rows whose TargetContainerID equals its ID.
 * Results come back as a yes/no count, as IDs or as loaded WebContainer objects, optionally
 * limited to one page. It also works out which container supplies a given container's content.
 * Every query runs through the project's DataQuerier with cache information keyed on the Container
 * table. When DataQuerier is null, the table-returning methods give an empty array, or just the
 * given ID when includeMyself is set in the ID variant.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper
{
	public static class ContainerSymlinkHelper
	{
		public static bool AreContainersPointingToContainer(WebProject project, int ContainerID)
		{
			return ConvertHelper.ToInt32(project.DataQuerier?.ExecuteValue($@"SELECT COUNT(*)
                           FROM [Container]
                           WHERE [TargetContainerID]={ContainerID}", new DataCacheInformation(new[] { "Container" }))) > 0;
		}

		public static int[] GetContainerIDsThatPointToContainer(WebProject project, int ContainerID, bool includeMyself)
		{
			var table = project.DataQuerier?.ExecuteTable($@"SELECT [ID]
                    FROM [Container]
                    WHERE [TargetContainerID]={ContainerID}", new DataCacheInformation(new[] { "Container" }));
			// With includeMyself, the given ID is added first, ahead of the linking IDs, whether
			// or not a row exists for it.
			var toReturn = includeMyself ? new List<int>
							{
								ContainerID,
							} : new List<int>();
			if (table != null)
			{
				// Each row contributes only its ID column, read through DBHelper.ReadFieldInteger.
				toReturn.AddRange(table.Rows.Cast<System.Data.DataRow>().Select(row => DBHelper.ReadFieldInteger(row["ID"])));
			}
			return toReturn.ToArray();
		}

		public static bool HasAnyContainerIDsThatPointToContainerOnPage(WebProject project, int ContainerID, int pageID)
		{
			// This counts symlinks to the container that sit on the given page. A container linked
			// only from other pages gives false.
			return ConvertHelper.ToInt32(project.DataQuerier?.ExecuteValue($@"SELECT COUNT(*)
                    FROM [Container]
                    WHERE [TargetContainerID]={ContainerID}
                    AND [PageID]={pageID}", new DataCacheInformation(new[] { "Container" }))) > 0;
		}

		public static WebContainer[] GetContainersThatPointToContainerOnPage(WebProject project, int ContainerID, int pageID)
		{
			var table = project.DataQuerier?.ExecuteTable($@"SELECT *
                    FROM [Container]
                    WHERE [TargetContainerID]={ContainerID}
                    AND [PageID]={pageID}", new DataCacheInformation(new[] { "Container" }));
			var toReturn = new List<WebContainer>();
			if (table != null)
			{
				var manager = project.ContainerManager;
				// Each full row from SELECT * is handed to the manager's CreateAndLoad to build a
				// WebContainer.
				toReturn.AddRange(table.Rows.Cast<System.Data.DataRow>().Select(row => manager.CreateAndLoad(row)));
			}
			return toReturn.ToArray();
		}

		public static WebContainer[] GetContainersThatPointToContainer(WebContainer Container, bool includeMyself)
		{
			return GetContainersThatPointToContainer(Container.WebProject, Container.ID, includeMyself);
		}
		public static WebContainer[] GetContainersThatPointToContainer(WebProject project, int ContainerID, bool includeMyself)
		{
			// With includeMyself, an OR clause also selects the container's own row. That row then
			// appears wherever the database returns it, since there is no ORDER BY, unlike the ID
			// variant that puts it first.
			var table = project.DataQuerier?.ExecuteTable($@"SELECT *
                    FROM [Container]
                    WHERE [TargetContainerID]={ContainerID} {(includeMyself ? $" OR [ID]={ContainerID}" : string.Empty)}", new DataCacheInformation(new[] { "Container" }));
			var toReturn = new List<WebContainer>();
			if (table != null)
			{
				var manager = project.ContainerManager;
				toReturn.AddRange(table.Rows.Cast<System.Data.DataRow>().Select(row => manager.CreateAndLoad(row)));
			}
			return toReturn.ToArray();
		}

		/// <summary>
		/// Returns null when the effective ID is not positive, which is an unsaved container with
		/// no target. It returns the container itself when it has no target, and otherwise loads
		/// the target by ID. For example, container 5 with TargetContainerID 12 loads 12, while
		/// container 5 with TargetContainerID 0 returns itself.
		/// </summary>
		public static WebContainer GetEffectiveTargetContainer(WebContainer Container)
		{
			var effectiveTargetContainerID = GetEffectiveTargetContainerID(Container);
			if (effectiveTargetContainerID <= 0)
			{
				return null;
			}
			if (effectiveTargetContainerID == Container.ID)
			{
				return Container;
			}
			return Container.WebProject.ContainerManager.GetContainerByID(effectiveTargetContainerID);
		}
		internal static int GetEffectiveTargetContainerID(WebContainer Container)
		{
			// A positive TargetContainerID marks a symlink, so the target's ID is used. Any other
			// container supplies its own content.
			return Container.TargetContainerID > 0 ? Container.TargetContainerID : Container.ID;
		}
	}
}
