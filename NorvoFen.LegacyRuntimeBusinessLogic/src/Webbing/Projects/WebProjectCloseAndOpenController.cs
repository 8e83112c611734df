/*
 * Tears down an open web project and its database, and reloads a project from a folder.
 * FullyCloseWebProject stops the data cache's scavenging and closes the project. It then clears
 * the host's caches and project reference, closes the project again and forces a collection. Last,
 * it hands the database information to FullyCloseDatabase, which releases connections by database
 * type.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Data.VistaDB;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects
{
    public static class WebProjectCloseAndOpenController
    {
        public static void ReopenWebproject(WebProject webProject, string realWebProjectBaseFolder)
        {
            // Does nothing when either argument is null.
            if (webProject != null && realWebProjectBaseFolder != null)
            {
                webProject.Load(new ZlpFileOrDirectoryInfo(realWebProjectBaseFolder));
            }
        }

        internal static void FullyCloseWebProject(IRuntimeBusinessLogicHost host, WebProject webProject)
        {
            if (webProject != null)
            {
                // Captured before closing, so the database can still be closed if this property is
                // null once the project has been closed.
                ProjectDatabaseInformationBase dbi1 = webProject.DatabaseInformation;

                if (webProject.HasDataQuerier)
                {
                    Ralvenor.VoyagerLibrary.Data.Caching.DataCacheManager cm
                        = webProject.DataQuerier.CacheManager;
                    if (cm != null)
                    {
                        cm.StopScavenge();
                    }
                }

                webProject.Close(false, true);
                host.ClearAppCacheManager();
                host.ClearSqlCacheManager();
                host.ClearWebProject();
                host.ClearSqlCacheManager();
                host.ClearWebProject();
                host.ClearAppCacheManager();

                webProject.Close(false, true);
                GC.Collect();

                // Prefers the information read after closing and falls back to the copy taken at
                // the start.
                ProjectDatabaseInformationBase dbi2
                    = webProject.DatabaseInformation ?? dbi1;

                FullyCloseDatabase(host, dbi2);
            }
        }

        public static void FullyCloseDatabase(IRuntimeBusinessLogicHost host, ProjectDatabaseInformationBase dbi)
        {
            if (dbi != null)
            {
                // Every database type gets its guard released and a compaction; only Access MDB
                // and VistaDB get the extra connection closing below, and any other type gets
                // nothing more.
                dbi.SafeCloseConnectionStringGuard(true);
                dbi.CompactDatabase(true);
                if (dbi.DatabaseType == WebDatabaseType.AccessMdb)
                {
                    Ralvenor.VoyagerLibrary.Data.SmartConnectionString accessMdbConnectionString
                        = dbi.ConnectionString;
                    // Closes the pooled connections that match this connection string first, then
                    // every remaining pooled Access MDB connection.
                    ConnectionPoolGuardingAccessMdbConnection.CloseAllSimilar(accessMdbConnectionString);
                    ConnectionPoolGuardingAccessMdbConnection.CloseAll();
                }
                else if (dbi.DatabaseType == WebDatabaseType.VistaDB)
                {
                    VistaDBHelper.CloseVistaDB(dbi.DatabaseFilePath.FullName);
                }
            }
        }
    }
}
