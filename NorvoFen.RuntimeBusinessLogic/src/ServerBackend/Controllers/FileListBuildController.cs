/*
 * Walks a project's folder tree and returns one model per kept file, holding its path relative to
 * the base folder, its size, its last write time and, for .sdf database files only, a hash.
 * BuildFileList picks the base folder and starts doBuildFileList. That method handles a folder's
 * files before descending depth-first into its subfolders, and it checks the caller's Cancelable
 * before every file and every folder. checkCalculateHash flushes the project's database monitoring
 * before hashing, so pending changes reach the status file first.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Cloud;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ProjectLocking;
using ZetaLongPaths;
using ZetaLongPaths.Native;
using NorvoFen.RuntimeBase.Collections;
using FileAttributes = ZetaLongPaths.Native.FileAttributes;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers
{
    public sealed class FileListBuildController : BaseServerBackendController
    {
        private readonly ServerBackendWebApiCallerInformation _information;

        public FileListBuildController(ServerBackendWebApiCallerInformation information)
            : base(information.Project)
        {
            this._information = information;
        }

        public ServerBackendFileItemModel[] BuildFileList(ZlpDirectoryInfo alternativeBaseFolderPath = null)
        {
            var result = new List<ServerBackendFileItemModel>();

            // An explicit folder wins over the project's own base folder; with neither, an
            // exception is thrown rather than an empty list returned.
            var baseFolder = alternativeBaseFolderPath ?? this.Context?.BaseFolderPath;
            if (baseFolder == null)
                throw new ZpRuntimeBusinessLogicException("Projekt-Basisordner kann nicht ermittelt werden.");

            doBuildFileList(baseFolder, baseFolder, result, 0);

            return result.ToArray();
        }

        private void doBuildFileList(ZlpDirectoryInfo baseFolder, ZlpDirectoryInfo currentFolder, List<ServerBackendFileItemModel> result, int nestingDepth)
        {
            var files = currentFolder.GetFiles();
            foreach (var file in files)
            {
                CancelHelper.CheckThrowCancel(this._information.Cancelable);

                var typesToExcludeExtension = new[] { ".ldb", CloudController.LockFileExtension, ProjectLockController.LockFileExtension };
                var typesToExcludeName = new[] { "syncsettings.json", "preview.zp.png", ProjectDbMonitoring.ProjectDbMonitoringController.StatusFileName };
                // Drops hidden or system files, .ldb and lock files, and the named settings,
                // preview and monitoring status files; all name and extension matches ignore case.
                var include =
                      !file.Attributes.HasFlag(FileAttributes.Hidden) &&
                      !file.Attributes.HasFlag(FileAttributes.System) &&
                      typesToExcludeExtension.None(ext => file.Extension.EqualsNoCase(ext)) &&
                      typesToExcludeName.None(name => file.Name.EqualsNoCase(name));

                if (include)
                {
                    // Cuts off the base folder prefix and any leading or trailing separators, e.g.
                    // base C:\proj and file C:\proj\content\a.txt give content\a.txt.
                    var relativePathName = file.FullName.Substring(baseFolder.FullName.Length).Trim('\\', '/');
                    result.Add(new ServerBackendFileItemModel
                    {
                        Path = relativePathName,
                        Size = file.Length,
                        Modified = file.LastWriteTime,
                        Hash = checkCalculateHash(file),
                    });
                }
            }

            var folders = currentFolder.GetDirectories();
            foreach (var childFolder in folders)
            {
                CancelHelper.CheckThrowCancel(this._information.Cancelable);

                // Named folders are skipped only directly under the base folder: a root-level
                // output folder is left out, but content/output is still walked.
                var skip = nestingDepth == 0 && new[] { "output", "preview", "temp", "UpgradeResults", "Snapshots" }.Any(name => childFolder.Name.EqualsNoCase(name));
                if (!skip)
                {
                    doBuildFileList(baseFolder, childFolder, result, nestingDepth + 1);
                }
            }
        }

        private string checkCalculateHash(ZlpFileInfo file)
        {
            // For a database named content.sdf, ChangeExtension gives content.status, the same
            // name ProjectDbMonitoringController writes, so this hash changes whenever a flush
            // rewrites that file. Without a status file the database itself is hashed, and every
            // other file gets an empty hash.
            if (file.Extension.EndsWithNoCase(".sdf"))
            {
                this._information.Project.ProjectDbMonitoringManager.Flush();

                var statusFile = file.ChangeExtension(".status");
                return statusFile.Exists ? statusFile.MD5Hash : file.MD5Hash;
            }
            return string.Empty;
        }
    }
}
