/*
 * Builds the list of file operation jobs that copy the server backend files into a project's
 * output or preview folders, or delete them from there. Every file under the "content" subfolder
 * of the global server backend folder is mapped, by its relative path, into the configured server
 * code folder of each covered flavor. When copying, an optional .htaccess from the "data"
 * subfolder is also placed in each flavor's server data folder. Jobs whose destination is the
 * server configuration file get ServerBackendGeneratorBeforeAndAfterCopyProcessor attached, so the
 * API key is filled in after copying. ServerBackendGenerator adds the returned jobs to the render
 * copy queue.
 */
using System.Collections.Generic;
using System.IO;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Rendering
{
    public sealed class ServerBackendRenderJobCreationController
    {
        private WebProject _project;

        public ServerBackendRenderJobCreationController(WebProject project)
        {
            _project = project;
        }

        /// <summary>
        /// A null storeInformation means every flavor is covered; each job then carries the store
        /// information of its own flavor.
        /// </summary>
        public List<RenderFileOperationJobInfo> GenerateJobs(
            Cancelable cancelable,
            StoreInformation storeInformation,
            bool wantDelete = false)
        {
            // After this line storeInformation is never null, so the flavor loops below take its
            // flavor array.
            storeInformation ??= StoreInformation.All;
            var result = new List<RenderFileOperationJobInfo>();

            // Only copying is blocked by the kill switch, which returns an empty list. Deletion
            // always produces jobs.
            if (!wantDelete && !GlobalServerBackendKillSwitch.IsAllowedToUseServerBackend)
            {
                return result;
            }

            var context = _project.Context;
            var globalFolderEnvironment = context.GlobalFolderEnvironment;
            var folderStorageManager = globalFolderEnvironment.FolderStorageManager;
            DirectoryInfo baseServerBackendFolder = folderStorageManager.ServerBackendFilesFolder;
            // Source files are taken only from the "content" subfolder of the global server
            // backend folder.
            DirectoryInfo currentSourceFolder = baseServerBackendFolder.CombineDirectory("content");

            foreach (var flavor in storeInformation == null
                         ? StoreInformation.All.OutputFlavorArray
                         : storeInformation.OutputFlavorArray)
            {
                // Each flavor gets its own recursive pass. With two flavors and three source
                // files, six jobs result, each with store information cloned to its flavor.
                processFolderToGenerateJobs(currentSourceFolder, currentSourceFolder, cancelable,
                    storeInformation?.CloneAsOutputFlavor(flavor), result, wantDelete);
            }

            // Delete jobs cover only the content files, so an .htaccess that was placed earlier is
            // left in the data folder.
            if (!wantDelete)
            {
                addDataFolderProtectionJobs(baseServerBackendFolder, storeInformation, result);
            }

            if (!wantDelete)
            {
                var settingsController = new ServerBackendSettingsController(_project,
                    _project.Context.GlobalFolderEnvironment);
                var serverBackendSettings = settingsController.GetSettings();

                // The processor is attached by comparing file names without regard to case. Delete
                // jobs are skipped here, and their AbsolutePath2 is null anyway.
                result.ForEach(job =>
                {
                    if (job.AbsolutePath2 != null && new FileInfo(job.AbsolutePath2).Name.EqualsNoCase(
                            serverBackendSettings.ServerConfigurationFileName))
                    {
                        job.BeforeAndAfterCopyProcessor = new ServerBackendGeneratorBeforeAndAfterCopyProcessor();
                    }
                });
            }

            return result;
        }

        /// <summary>
        /// Adds one copy job per flavor, copying data/.htaccess from the backend folder to
        /// &lt;output base&gt;/&lt;ServerDataFolder&gt;/.htaccess.
        /// </summary>
        private void addDataFolderProtectionJobs(DirectoryInfo baseServerBackendFolder, StoreInformation storeInformation,
            ICollection<RenderFileOperationJobInfo> result)
        {
            var htAccess = baseServerBackendFolder.CombineDirectory("data").CombineFile(".htaccess");

            // If no .htaccess exists in the source data folder, no protection jobs are added.
            if (!htAccess.Exists)
            {
                return;
            }

            var settingsController = new ServerBackendSettingsController(_project,
                _project.Context.GlobalFolderEnvironment);
            var serverBackendSettings = settingsController.GetSettings();

            // With a blank data folder name there is no target folder, so the .htaccess is not
            // copied.
            if (string.IsNullOrWhiteSpace(serverBackendSettings.ServerDataFolder))
            {
                return;
            }

            foreach (var flavor in storeInformation == null
                         ? StoreInformation.All.OutputFlavorArray
                         : storeInformation.OutputFlavorArray)
            {
                var destination = _project.SettingsOutput.GetOutputOrPreviewBaseFolder(
                        storeInformation?.CloneAsOutputFlavor(flavor))
                    .CombineDirectory(serverBackendSettings.ServerDataFolder)
                    .CombineFile(htAccess.Name);

                result.Add(new RenderFileOperationJobInfo(_project, FileOperationOriginalType.Template)
                {
                    OperationType = RenderFileOperationType.Copy,
                    StoreInformation = storeInformation?.CloneAsOutputFlavor(flavor),
                    AbsolutePath1 = htAccess.FullName,
                    AbsolutePath2 = destination.FullName,
                    IsServerBackendJob = true,
                });
            }
        }

        /// <summary>
        /// Walks the folder tree depth first, adding the current folder's files first and then
        /// recursing into each subfolder. baseSourceFolder stays the same throughout, so relative
        /// paths keep their full subfolder structure.
        /// </summary>
        private void processFolderToGenerateJobs(DirectoryInfo currentSourceFolder, DirectoryInfo baseSourceFolder,
            Cancelable cancelable, StoreInformation storeInformation, ICollection<RenderFileOperationJobInfo> result,
            bool wantDelete)
        {
            // Cancellation is checked once for each folder visited.
            CancelHelper.CheckThrowCancel(cancelable);

            var settingsController = new ServerBackendSettingsController(_project,
                _project.Context.GlobalFolderEnvironment);
            var serverBackendSettings = settingsController.GetSettings();
            // The target is the flavor's output or preview base folder combined with the
            // configured server code folder. Settings are read again on every recursive call.
            var storeServerBackendFilesFolder = _project.SettingsOutput.GetOutputOrPreviewBaseFolder(
                    storeInformation?.CloneAsOutputFlavor(storeInformation.OutputFlavor))
                .CombineDirectory(serverBackendSettings.ServerCodeFolder);

            foreach (var item in currentSourceFolder.SafeGetFiles())
            {
                // For example, content/api/index.php gives "api/index.php", which maps to <output
                // base>/<ServerCodeFolder>/api/index.php.
                string relativePath = ZspPathHelper.GetRelativePath(baseSourceFolder.FullName, item.FullName);
                FileInfo destination = storeServerBackendFilesFolder.CombineFile(relativePath);

                // A delete job uses the destination as its only path (AbsolutePath1) and leaves
                // AbsolutePath2 null. A copy job goes from the source file to the destination.
                var job = new RenderFileOperationJobInfo(_project, FileOperationOriginalType.Template)
                {
                    OperationType = wantDelete ? RenderFileOperationType.Delete : RenderFileOperationType.Copy,
                    StoreInformation = storeInformation,
                    AbsolutePath1 = wantDelete ? destination.FullName : item.FullName,
                    AbsolutePath2 = wantDelete ? null : destination.FullName,
                    IsServerBackendJob = true,
                };

                result.Add(job);
            }

            // Subfolders are searched with SafeGetDirectories and files with SafeGetFiles, and
            // each subfolder is processed with the same base folder and flavor.
            foreach (var item in currentSourceFolder.SafeGetDirectories())
            {
                processFolderToGenerateJobs(item, baseSourceFolder, cancelable, storeInformation, result, wantDelete);
            }
        }
    }
}
