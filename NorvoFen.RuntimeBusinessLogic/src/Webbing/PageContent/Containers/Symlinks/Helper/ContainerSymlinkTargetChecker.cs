/*
 * Checks whether a page, or a given set of containers, includes any container that some symlink
 * targets. It does this by counting Container rows whose ID appears among the TargetContainerID
 * values of the whole table, and reports true for a count above zero.
 */
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper
{
	public sealed class ContainerSymlinkTargetChecker
	{
		public bool DoesContainSymlinkTargetContainers(WebPage page)
		{
			// A null page gives false without running a query.
			if (page == null) { return false; }
			return ConvertHelper.ToInt32(page.WebProject.DataQuerier?.ExecuteValue($@"SELECT COUNT(*) 
                        FROM [Container]
                        WHERE [PageID]={page.ID}
                        AND [ID] IN 
                        (
                            SELECT [TargetContainerID] 
                            FROM [Container]
                        )", new DataCacheInformation(new[] { "Container" }))) > 0;
		}

		public bool DoesContainSymlinkTargetContainers(WebContainer[] containers)
		{
			// Null or empty input returns false before the query is built, which also avoids an
			// empty IN list.
			if (containers == null || containers.None())
			{
				return false;
			}
			var containerIDs = containers.Select(c => c.ID);
			// The first container's project runs the query for all of them. IDs are joined into a
			// list such as IN (4,9,17).
			return ConvertHelper.ToInt32(containers.First().WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT(*) 
                        FROM [Container]
                        WHERE [ID] IN (" + string.Join(",", containerIDs) + @")
                        AND [ID] IN 
                        (
                            SELECT [TargetContainerID] 
                            FROM [Container]
                        )", new DataCacheInformation(new[] { "Container" }))) > 0;
		}
	}
}
