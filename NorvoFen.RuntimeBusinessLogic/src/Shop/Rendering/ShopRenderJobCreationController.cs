/*
 * Builds file operation jobs that copy the shop's content folder into the publishing output, or
 * delete those copies, once per output flavor. GenerateJobs picks the flavors, and
 * processFolderToGenerateJobs walks the folder tree recursively, adding one job per file. Each
 * destination sits under the flavor's output base folder plus the server code folder, keeping the
 * file's path relative to the content folder. Copy jobs for the server configuration file then get
 * a before-and-after copy processor.
 */
using System.IO;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using ZetaShortPaths;
using System.Collections.Generic;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering
{
    public sealed class ShopRenderJobCreationController
    {
        private ShopContext _shopContext;

        public ShopRenderJobCreationController(ShopContext context)
        {
            _shopContext = context;
        }

        /// <summary>
        /// Returns an empty list when wantDelete is false and the online shop setting is off;
        /// delete jobs are built even when the shop is off.
        /// </summary>
        public List<RenderFileOperationJobInfo> GenerateJobs(Cancelable cancelable, StoreInformation storeInformation, bool wantDelete = false)
        {
            var result = new List<RenderFileOperationJobInfo>();
            if (wantDelete || new ShopSettingsController(_shopContext).WantOnlineShop)
            {
                var baseShopContentFolder =
                    _shopContext.Project.Context.GlobalFolderEnvironment.FolderStorageManager.ShopFilesFolder.CombineDirectory("content");
                // A null storeInformation means all flavors, and each flavor is cloned separately
                // so that every job carries one flavor.
                foreach (var flavor in storeInformation == null ? StoreInformation.All.OutputFlavorArray : storeInformation.OutputFlavorArray)
                {
                    this.processFolderToGenerateJobs(
                        baseShopContentFolder,
                        baseShopContentFolder,
                        cancelable,
                        (storeInformation ?? StoreInformation.All).CloneAsOutputFlavor(flavor),
                        result,
                        wantDelete);
                }
                // Delete jobs leave AbsolutePath2 null, so this step is skipped for them. The
                // match uses the file name alone, so the configuration file in any subfolder gets
                // the processor.
                if (!wantDelete)
                {
                    var bs = new ShopBackendSettingsController(_shopContext).GetSettings();
                    result.ForEach(job =>
                    {
                        if (job.AbsolutePath2 != null && new FileInfo(job.AbsolutePath2).Name.EqualsNoCase(bs.ServerConfigurationFileName))
                        {
                            job.BeforeAndAfterCopyProcessor = new ShopGeneratorBeforeAndAfterCopyProcessor();
                        }   //  if
                    });
                }   //  if
            }   //  if
            return result;
        }   //  GenerateJobs

        private void processFolderToGenerateJobs(
            DirectoryInfo currentSourceFolder,
            DirectoryInfo baseSourceFolder,
            Cancelable cancelable,
            StoreInformation storeInformation,
            ICollection<RenderFileOperationJobInfo> result,
            bool wantDelete)
        {
            // Cancellation is checked on entry to each folder, not for each file.
            CancelHelper.CheckThrowCancel(cancelable);
            var bs = new ShopBackendSettingsController(_shopContext).GetSettings();
            var basePublishingRootFolder =
                _shopContext.Project.SettingsOutput.GetOutputOrPreviewBaseFolder(storeInformation?.CloneAsOutputFlavor(storeInformation.OutputFlavor)).CombineDirectory(bs.ServerCodeFolder);
            foreach (var file in currentSourceFolder.SafeGetFiles())
            {
                // For example, content/lib/a.txt taken relative to content gives lib/a.txt, and
                // the destination becomes the output base folder, then ServerCodeFolder, then
                // lib/a.txt.
                var relativePath = ZspPathHelper.GetRelativePath(baseSourceFolder.FullName, file.FullName);
                var destinationFile = basePublishingRootFolder.CombineFile(relativePath);
                var job = new RenderFileOperationJobInfo(_shopContext.Project, FileOperationOriginalType.Template)
                {
                    OperationType = wantDelete ? RenderFileOperationType.Delete : RenderFileOperationType.Copy,
                    StoreInformation = storeInformation,
                    AbsolutePath1 = wantDelete ? destinationFile.FullName : file.FullName,
                    AbsolutePath2 = wantDelete ? null : destinationFile.FullName,
                    IsShopJob = true,
                };
                result.Add(job);
            }   //  foreach
            // A folder's files are added before its subfolders are walked, so jobs come out
            // depth-first.
            foreach (var directory in currentSourceFolder.SafeGetDirectories())
            {
                processFolderToGenerateJobs(directory, baseSourceFolder, cancelable, storeInformation, result, wantDelete);
            }   //  foreach
        }   //  processFolderToGenerateJobs
    }   //  class
}   //  ns
