/*
 * Marks every page that uses a shop style as changed in both the output and preview build states.
 * It does this with one SQL update and then flags the web project as modified so its build states
 * are saved again.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;

using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Dependencies
{
    public static class DependencyManagerShopExtensions
    {
        public static void SetAllPagesWithShopContentDirty(this WebDependencyManager dm, string reason)
        {
            // Style names are SQL-escaped because they are spliced as literals into the IN list
            // below.
            var allShopStyleNames = from name in dm.WebProject.GetShopStyleNames()
                                    select DBHelper.EscapeSql(name);

            // A page qualifies when any of its PageItem rows has a shop style. The update is
            // skipped when DataQuerier is null, but the project flags below are still set.
            dm.WebProject.DataQuerier?.ExecuteNonQuery($@"UPDATE [Page] 
                    SET [BuildState]={(int)PageBuildState.Changed}, [PreviewBuildState]={(int)PageBuildState.Changed}
                    WHERE [Page].[ID] IN
                    (
                        SELECT [PageItem].[PageID] 
                        FROM [PageItem]
                        WHERE [PageItem].[Style] IN ('" + string.Join("','", allShopStyleNames) + @"')
                    )", new DataCacheInformation(new[] { "Page" }));
            
            // The project is flagged as modified at project and folder level, so the changed build
            // states are treated as needing to be saved.
            dm.WebProject.ModifyDate = DateTime.Now;
            dm.WebProject.BuildStateModified = true;
            dm.WebProject.AllProjectFolderBuildStatesModified = true;
            LogCentral.Current["WebDep"].Info("[WebDep] Setze und speichere bei alle Shop-relevanten Seiten in allen Projektordnern den PREVIEW- und OUTPUT-Build-Status auf „{0}“ wegen „{1}“.", PageBuildState.Changed, reason);
        }
    }
}
