/*
 * Downloads a project from a server into a folder under the projects folder and records what was
 * synced. Get first starts a download with an empty file list and revision 0. It then deletes any
 * listed removed files that resolve inside the target folder and splits the modified items into
 * blocks of about 2 MB. Those blocks are downloaded one by one with progress reports and cancel
 * checks, and then the download is finished. Next the folder is loaded as a writable WebProject
 * and swapped into the shared caller information. A file list is built under a database pause and
 * saved together with the server revision and the sync time. Finally the previous project is
 * restored and the loaded one is closed. The credential methods forward their arguments to the
 * server and copy selected fields of the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Helper;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using Enumerable = System.Linq.Enumerable;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers
{
    public sealed class GetNewProjectFromServerController : BaseServerBackendController
    {
        /// <summary>
        /// Get fills only WebFolder. ActionToExecuteAfterProjectLoaded is left unset here.
        /// </summary>
        public sealed class GetResult
        {
            public ZlpDirectoryInfo WebFolder { get; set; }

            public Action<WebProject> ActionToExecuteAfterProjectLoaded { get; set; }
        }

        /// <summary>
        /// Get replaces this object's Project for the duration of the post-download work and puts
        /// the previous value back in its finally block.
        /// </summary>
        private readonly ServerBackendWebApiCallerInformation
                _information;

        /// <summary>
        /// The base receives no project. All server and folder access goes through the information
        /// object.
        /// </summary>
        public GetNewProjectFromServerController(ServerBackendWebApiCallerInformation information)
                : base(null)
        {
            _information = information;
        }

        public PreVerifyDownloadCredentialsResultModel PreVerifyDownloadCredentials(string password,
            string downloadToken, bool throwUponNotSuccess)
        {
            // A new caller is created for each call from the same information object.
            var caller = new ServerBackendWebApiCaller(_information);

            var serverResult = caller.PreVerifyDownloadCredentials(new ServerBackendRemoteWebApiPreVerifyDownloadCredentialsInputModel
            {
                    Password           = password,
                    DownloadToken      = downloadToken,
                    ThrowUponNotSuccess = throwUponNotSuccess,
            });

            // Only Success and Message are taken from the server reply.
            var result = new PreVerifyDownloadCredentialsResultModel
            {
                Success = serverResult.Success,
                Message = serverResult.Message
            };

            return result;
        }

		public VerifyDownloadCredentialsResultModel VerifyDownloadCredentials(string password,
    			string downloadToken, bool force, string forceMessage)
		{
            var caller = new ServerBackendWebApiCaller(_information);

			var serverResult = caller.VerifyDownloadCredentials(new ServerBackendRemoteWebApiVerifyDownloadCredentialsInputModel
            {
                    Password           = password,
                    DownloadToken      = downloadToken,
                    Force              = force,
                    ForceMessage       = forceMessage
            });

			// Only the project token and project name are copied from the reply.
			var result = new VerifyDownloadCredentialsResultModel
            {
					ProjectToken       = serverResult.ProjectToken,
                    ProjectName        = serverResult.ProjectName
            };

            return result;
		}

        public GetResult Get(string projectName, string projectToken, bool force, string forceMessage)
        {            
            var caller = new ServerBackendWebApiCaller(_information);
			
            // The project name is turned into a valid folder name, and the download goes into that
            // subfolder of the projects folder.
            var validProjectName = WebProjectCreationController.MakeValidFolderName(_information.GlobalFolderEnvironment,
                    projectName);

            var fsManager = _information.GlobalFolderEnvironment.FolderStorageManager;
            var projectFolder = fsManager.ProjectsFolder;

            var subFolder = projectFolder.CombineDirectory(validProjectName).CheckCreate();

            // An empty file list and revision 0 describe a client that holds no files of this
            // project yet.
            var preStartResult = caller.StartDownloadProject(new ServerBackendRemoteWebApiStartDownloadProjectInputModel
            {
                    ProjectToken  = projectToken,
                    FileList      = new ServerBackendFileItemModel[0],
                    Revision      = 0,
					Force         = force,
		            ForceMessage  = forceMessage
            });

            // Delete removed items
            preStartResult.RemovedItems.ForEach(removedItem =>
            {
                    // Entries whose path resolves outside the project folder, for example through
                    // "..", are skipped without notice.
                    var path = subFolder.CombineFile(removedItem.Path);
                    if (!IsInsideFolder(subFolder, path))
                        return;
                    ZlpSafeFileOperations.SafeDeleteFile(path);
            });
            
            // First we must split all items into blocks
            var modifiedBlocks = MakeBlocks(preStartResult.ModifiedItems);

            var totalSize = modifiedBlocks.GetSize();
            
            var totalSizeFormatted = StringHelper.FormatFileSize(totalSize);
            // The reporter is optional. Only this first message is sent with true.
            _information.ProgressReporter?.Invoke(true, "Downloade " + totalSizeFormatted +  " von Server.");

            var totalBlockCount = modifiedBlocks.Count;
            var currentBlockIndex = 0; 
            var downloadedSize = 0L;

            modifiedBlocks.ForEach(modifiedBlock =>
            {
                // IsCompressed can be true only for a block holding a single item that is itself
                // compressed. Multi-item blocks always send false.
                var doResult = caller.DoDownloadProjectFiles(new ServerBackendRemoteWebApiDoDownloadProjectFilesInputModel
                {
                        ProjectToken            = projectToken,
                        DestinationBaseFolderPath = subFolder,
                        RelativePaths           = modifiedBlock.Select(mb => mb.Path).ToArray(),
                        IsCompressed            = modifiedBlock.Length == 1 && modifiedBlock[0].IsCompressed
                });

                // Progress adds up the sizes declared in the item list, not the bytes actually
                // received.
                downloadedSize += modifiedBlock.GetSize();

                currentBlockIndex++;

                // Cancellation is checked only after a whole block. Files already written by
                // earlier blocks stay on disk.
                _information.Cancelable.CheckThrowCancel();

                var sizeFormatted = StringHelper.FormatFileSize(downloadedSize);
                // The percentage counts blocks, not bytes. For example, 3 of 4 blocks gives 75
                // even when the last block holds a large file. With no blocks this body never
                // runs, so there is no division by zero.
                var percent = (int)(((double)currentBlockIndex / totalBlockCount) * 100.0);
                _information.ProgressReporter?.Invoke(false, $"{percent} % — {sizeFormatted} von {totalSizeFormatted} von Server heruntergeladen.");
            });

            _information.ProgressReporter?.Invoke(false, totalSizeFormatted +  " erfolgreich von Server heruntergeladen.");

            // The revision in this reply is stored below as the last commit revision.
            var serverResult = caller.FinishDownloadProject(new ServerBackendRemoteWebApiFinishDownloadProjectInputModel
            {
                    ProjectToken  = projectToken
            });

            _information.Cancelable.CheckThrowCancel();

            // isWritable is always true, so the project is always opened as Writable.
            var isWritable = true;

            var isWritable2 = isWritable
                    ? ReadOnlyMode.Writable
                    : ReadOnlyMode.ReadOnly;

            var webProject = new WebProject(_information.CreateWebProjectContext(), isWritable2);

            // The handler marks every open check as successful, so loading the downloaded folder
            // is not stopped by that check.
            webProject.Events.CheckOpen.Add((sender, e) =>
            {
                e.Success = true;
            });

            webProject.Load(new ZlpFileOrDirectoryInfo(subFolder));

            var origProject = _information.Project;
            // The settings controller and the file-list builder below read the project from
            // _information, so they work on the downloaded project.
            _information.Project = webProject;

            ServerBackendFileItemModel[] fileList;

            ServerBackendSettingsController settingsController;

            try
            {
                settingsController = new ServerBackendSettingsController(_information.Project, _information.GlobalFolderEnvironment)
                {
                        AutoPersist = false
                };

                // The database is paused only while the file list is built. Disposal at the end of
                // the using block releases it again.
                using (new IntelliDatabaseAutoCloseAndOpener(webProject, true))
                {
                    var queryLogController = new FileListBuildController(_information);
                    fileList = queryLogController.BuildFileList();
                }
            
                // AutoPersist is off, so these three values are written by the single Persist
                // call.
                settingsController.MyLastSyncedFileList = fileList;
                settingsController.MyLastCommitRevision = serverResult.Revision;
                settingsController.LastSyncedFromServer = DateTime.Now;
                settingsController.Persist();
            }
            finally
            {            
                // This runs even if the build or the save throws, so the caller's project is
                // restored and the downloaded project is always closed.
                _information.Project = origProject;

                WebProjectCloseAndOpenController.FullyCloseWebProject(webProject);
            }

            var result = new GetResult
            {
                   WebFolder = subFolder
            };

            return result;
        }

        /// <summary>
        /// The base path gets exactly one trailing backslash, so "C:\P\Proj2\a" does not count as
        /// inside "C:\P\Proj". After full-path resolution, "C:\P\Proj\..\x" becomes "C:\P\x" and is
        /// rejected. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(ZlpDirectoryInfo folder, ZlpFileInfo file)
        {
            var basePath = ZlpPathHelper.GetFullPath(folder.FullName).TrimEnd('\\', '/') + "\\";
            var filePath = ZlpPathHelper.GetFullPath(file.FullName);
            return filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Greedily groups items in their given order into blocks whose sizes sum to at most
        /// 2,097,152 bytes. Sizes 1.5 MB, 1 MB, 3 MB and 0.2 MB yield four blocks: [1.5], [1], [3]
        /// and [0.2]. A single item over the limit gets a block of its own. An empty input yields
        /// an empty list.
        /// </summary>
        public static List<ServerBackendFileItemModel[]> MakeBlocks(ServerBackendFileItemModel[] modifiedItems)
        {
            const long ONE_MB_SIZE = 1024L * 1024L;
            const long BLOCK_SIZE  = 2L * ONE_MB_SIZE;
            
            var result = new List<ServerBackendFileItemModel[]>();

            var block = new List<ServerBackendFileItemModel>();
        
            modifiedItems.ForEach(mi =>
            {
                // The block total is recomputed from scratch for every item, so the work grows
                // with the square of the block length.
                var blockSize = block.Any() ? block.Sum(b => b.Size) : 0;

                // The test is strictly greater than, so a block may reach exactly 2 MB.
                if (blockSize + mi.Size > BLOCK_SIZE)
                {
                    // This avoids emitting an empty block when the very first item already exceeds
                    // the limit.
                    if (block.Any())
                    {
                        result.Add(block.ToArray());
                    }

                    block = new List<ServerBackendFileItemModel>();
                }

                block.Add(mi);
            });

            if (block.Any())
                result.Add(block.ToArray());

            return result;
        }
    }
}
