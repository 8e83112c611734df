/*
 * Copies a branch's data folder to a new location and reopens the host's web project from that
 * copy. A loaded project is closed, and pooled connections similar to its database connection are
 * closed, before the copy starts. After copying, the host's project is cleared and the same
 * WebProject instance is loaded from the destination. A layout is assigned if none is set, the
 * whole project is marked for rebuild, and the modify date is set.
 */
using System;
using System.IO;

using Ralvenor.EnterpriseLibrary.Common.IO;

using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.AppHost;

using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBase.Files;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Branches
{
    public class BranchController
    {
        readonly IRuntimeBusinessLogicHost _host;

        #region Constructor
        public BranchController(IRuntimeBusinessLogicHost host)
        {
            _host = host;
        }
        #endregion

        #region CopyBranchAsNewProject
        public void CopyBranchAsNewProject(BranchInformation branch, string destinationFolderPath)
        {
            // This records whether the call created the destination. Only then is it removed on
            // failure, so a folder that already existed keeps its contents.
            bool destinationCreated = !Directory.Exists(destinationFolderPath);
            if (destinationCreated)
            {
                Directory.CreateDirectory(destinationFolderPath);
            }

            // Copy folder
            string sourceFolderPath = branch.DataFolderPath;

            WebProject webProject = _host.WebProject;
            if (webProject.IsLoaded)
            {
                // The connection string is read before Close because it is still needed afterwards
                // to close similar pooled connections.
                var databaseConnectionString = webProject.DatabaseInformation.ConnectionString;
                webProject.Close(WaitFinishedInfo.MainGroup);
                ConnectionPoolGuardingConnection.CloseAllSimilar(databaseConnectionString);
            }

            // If the copy fails, the partially created destination is deleted when it was created
            // by this call.
            try
            {
                ProducerFileHelper.CopyFolderTree(new DirectoryInfo(sourceFolderPath), new DirectoryInfo(destinationFolderPath));
            }
            catch (Exception)
            {
                // Try to remove folder and rethrow exception
                if (destinationCreated)
                {
                    Directory.Delete(destinationFolderPath, true);
                }
                // The rethrow keeps the original exception and stack for the caller.
                throw;
            }

            // Load Web project
            _host.ClearWebProject();

            // The instance captured before closing is reloaded here, now pointing at the copied
            // folder.
            webProject.Load(new FileOrDirectoryInfo(destinationFolderPath));

            // A layout is assigned only when the copy has none and changing it is allowed.
            // Settings are stored only if a layout was actually picked.
            if (webProject.Settings.Layout == null && webProject.Settings.AllowChangingOfLayout)
            {
                Layout[] layouts = _host.LayoutManager.GetAllLayouts();
                // Use the first available layout.
                if (layouts.Length > 0)
                {
                    webProject.Settings.Layout = layouts[0];
                    webProject.SettingsGeneral.Store(new OutputInformation());
                }
            }

            // This marks the entire project for rebuild, tagged with the current versioning
            // version.
            webProject.DependencyManager.SetWebProjectRebuildAll(new OutputInformation(VersioningVersion.CurrentVersion));
            webProject.ModifyDate = DateTime.Now;
        }
        #endregion
    }
}
