/*
 * Refreshes the project's database cache at most once every 60 seconds per store, or on every call
 * when no store information is passed.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
	internal static class WebDatabaseCacheRefresher
	{
		public static void CheckRefresh(StoreInformation storeInformation, WebProject project)
		{
			// Example: if the last refresh was at 10:00:00, calls up to and including 10:01:00
			// skip the refresh, and later calls run it.
			if (storeInformation == null || storeInformation.LastDatabaseCacheRefresh.AddSeconds(60) < DateTime.Now)
			{
				var dbip = project.DatabaseInformation;
				if (dbip != null)
				{
					dbip.RefreshDatabaseCache(true);
				}

				if (storeInformation != null)
				{
					storeInformation.LastDatabaseCacheRefresh = DateTime.Now;
				}
			}
		}
	}
}
