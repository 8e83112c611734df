/*
 * Takes a snapshot of a web project as a timestamped folder under the project's snapshots folder.
 * The folder holds a backup archive renamed to the snapshot extension, a snapshot.json with
 * description, time and app version, and a preview image. CreateSnapshot runs these steps in that
 * order inside one try block, and any exception deletes the half-built folder before it is
 * rethrown. doCreateScreenshot renders the first global page of the first active project folder
 * and moves the image into place, otherwise writing the caller's placeholder image.
 * SnapshotManagementController reads this folder layout back when listing snapshots.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Snapshots.Manage;
using ZetaShortPaths;
using NorvoFen.BaseImaging;

namespace NorvoFen.RuntimeBusinessLogic.Snapshots.Create
{
    public sealed class SnapshotCreationController
    {
        private readonly WebProject project;

        /// <summary>
        /// Matches the "preview.*" pattern that SnapshotManagementController uses to find a
        /// snapshot's preview.
        /// </summary>
        public const string PreviewFileName = "preview.zpsnapshot.png";

        public SnapshotCreationController(WebProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// The returned result carries no data, so failure is reported only by the exception.
        /// </summary>
        public SnapshotCreationResult CreateSnapshot(SnapshotCreationInformation info)
        {
            var result = new SnapshotCreationResult();

            var snapshotBaseFolder = this.project.GetSnapshotsBaseFolderPath().CheckCreate();
            // One timestamp feeds both the folder name and TakenAt in snapshot.json, so the two
            // agree.
            var now = DateTime.Now;
            // Parts are zero-padded, so month 3 becomes "03" and millisecond 45 becomes "0045",
            // which keeps names in time order when sorted as text.
            var snapshotFolderName = $"Snapshot T{now.Year}{now.Month:D2}{now.Day:D2}{now.Hour:D2}{now.Minute:D2}{now.Second:D2}{now.Millisecond:D4}";
            var singleSnapshotPath = snapshotBaseFolder
                .CombineDirectory(snapshotFolderName)
                .CheckCreate();

            // A failure in the backup, in the JSON write or in a screenshot step whose error is
            // not ignored reaches the catch below, which removes the whole folder.
            try
            {
                var backupController = new CoreBackupController(
                    this.project,
                    info.BackupEnvironment,
                    info.CachingEnvironment,
                    info.LayoutAndVariantLocator,
                    new ZipFileBackupTargetWriter(info.GlobalFolderEnvironment, this.project));

                // The archive holds media, templates and the current layout but not the output
                // folder. No cloud locations, online download or publishing take part, and the
                // archive lands in the new snapshot folder.
                var backup = backupController.CreateBackup(
                    new CoreBackupInformation
                    {
                        Progress = info.Cancelable,
                        WantRegularDestination = true,
                        BackupDestinationFolderPath = singleSnapshotPath,
                        CloudLocationUniqueNames = Array.Empty<string>(),
                        DownloadOnlineData = false,

                        IncludeMedia = true,
                        IncludeTemplates = true,
                        IncludeOutputFolder = false,
                        IncludeCurrentLayout = true,

                        WantPublishToWebServer = false,
                    });
                // The list and the restore find a snapshot's archive by its own extension.
                File.Move(backup.ResultingFileOrFolderPath, backup.ResultingFileOrFolderPath.Replace(".zpautobackup.zip", ".zpsnapshot.zip"));

                // This raw model is what SnapshotManagementController deserializes again, and
                // Version is stored as a string through VersionConverter.
                var settingsModel = new RawSnapshotSettingsRootModel
                                    {
                                        Settings = new RawSnapshotSettingsSettingsModel
                                                   {
                                                       Description = info.Description,
                                                       TakenAt = now,
                                                       Version = NorvoFen.AppVersion.AppVersionInfo.Version
                                                   }
                                    };
                var snapshotJsonContent = Newtonsoft.Json.JsonConvert.SerializeObject(settingsModel, Newtonsoft.Json.Formatting.Indented);

                // Write Snapshot Settings File
                var snapshotJsonFilePath = singleSnapshotPath.CombineFile("snapshot.json");
                if (snapshotJsonFilePath == null)
                {
                }
                else
                {
                    snapshotJsonFilePath.WriteAllText(snapshotJsonContent, Encoding.UTF8);
                }

                // Write Screenshot
                var screenshotFilePath = singleSnapshotPath.CombineFile(PreviewFileName);
                // Running last means that a screenshot error which is not ignored also discards
                // the archive and snapshot.json already written.
                this.doCreateScreenshot(info, screenshotFilePath);
            }
            catch (Exception ex)
            {
                // Something got wrong while backup creation - delete folder with files
                LogCentral.SafeLogWarn(ex, $"Error during backup creation to „{singleSnapshotPath}“. Deleting folder.");
                // Deleting first leaves no partial snapshot behind, and the bare throw keeps the
                // original stack trace.
                singleSnapshotPath.SafeDelete();
                throw;
            }

            return result;
        }

        /// <summary>
        /// Every path that does not throw leaves an image at screenshotFilePath: the rendered page
        /// when possible, otherwise the placeholder from info.
        /// </summary>
        private void doCreateScreenshot(SnapshotCreationInformation info, FileInfo screenshotFilePath)
        {
            var pageIDToPrint = this.getPageID();
            if (pageIDToPrint <= 0 || screenshotFilePath == null)
            {
                // Quit with no image
                this.writeDefaultScreenshot(info, screenshotFilePath);
                return;
            }

            try
            {
                LogCentral.SafeLogInfo("[SCRSHT] Erstelle Snapshot-Screenshot.");

                var sccreenshotController = new WebPageImageGenerationController(info.RenderingContext);

                // GetAwaiter().GetResult() blocks on the task and rethrows its exception unwrapped
                // rather than as an AggregateException. The window is 1280 by 960 times the DPI
                // factor, truncated to whole pixels, so a factor of 1.33 gives 1702 by 1276.
                var imageGenerationResult = sccreenshotController.PrintAsync(
                    new WebPageImageGenerationInformation
                    {
                        ImageGenerationImplementation = info.ImageGenerationImplementation,
                        Cancelable = info.Cancelable,
                        ScreenshotEngineExeFolderPath = info.ScreenshotEngineExeFolderPath,
                        WebView2RuntimeFolderPath = info.WebView2RuntimeFolderPath,
                        BrowserWindowSize = new Size(
                            (int)(1280 * info.DpiScaleFactor),
                            (int)(960 * info.DpiScaleFactor)),

                        LoggingInfos = info.LoggingInfos,
                        PageIDToPrint = pageIDToPrint,
                        SleepSeconds = this.getSleepSeconds(),
                        AllowBuild = true,
                        KeepTemporarySerializedFiles = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["printing.keepTemporarySerializedFiles"]),
                    }).GetAwaiter().GetResult();

                LogCentral.SafeLogInfo($"[SCRSHT] Projekt-Screenshot ERFOLGREICH erstellt nach '{imageGenerationResult.ImageFilePath}' (File exists?: '{imageGenerationResult.ImageFilePath?.Exists ?? false}').");

                if (imageGenerationResult.ImageFilePath != null && imageGenerationResult.ImageFilePath.SafeExists())
                {
                    LogCentral.SafeLogInfo($"[SCRSHT] Skaliere Snapshot-Screenshot nach '{screenshotFilePath}'.");

                    // FileInfo caches its state, so Refresh makes Exists current. The old file is
                    // deleted first because MoveTo without overwrite throws when the target
                    // exists.
                    screenshotFilePath.Refresh();
                    if (screenshotFilePath.Exists)
                    {
                        screenshotFilePath.Delete();
                    }
                    imageGenerationResult.ImageFilePath.MoveTo(screenshotFilePath.FullName);
                }
                else
                {
                    LogCentral.SafeLogWarn($"[SCRSHT] Projekt-Screenshot wird NICHT skaliert nach '{screenshotFilePath}', weil Quelldatei nicht vorhanden ist.");

                    // Quit with no image
                    this.writeDefaultScreenshot(info, screenshotFilePath);
                }
            }
            catch (Exception ex)
            {
                // True keeps the snapshot with the placeholder preview. False rethrows into
                // CreateSnapshot, whose catch deletes the whole snapshot folder.
                if (info.IgnoreScreenshotCreationErrors)
                {
                    LogCentral.SafeLogWarn(ex, "[SCRSHT] Error during screenshot creation. Using default screenshot.");

                    // Quit with no image
                    this.writeDefaultScreenshot(info, screenshotFilePath);
                }
                else
                {
                    LogCentral.SafeLogError(ex, "[SCRSHT] Error during screenshot creation. Forwarding exception.");
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the persisted "snapshot.sleepSeconds" value with 3 as the conversion fallback, and
        /// the result becomes SleepSeconds for the image generator.
        /// </summary>
        private int getSleepSeconds()
        {
            return ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("snapshot.sleepSeconds"), 3);
        }

        private void writeDefaultScreenshot(SnapshotCreationInformation info, FileInfo screenshotFilePath)
        {
            // Quit with no image
            var noScreenshotAvailableImage = info.NoScreenshotAvailableImage;
            new ZetaImagingLoaderSaver().SaveImage(screenshotFilePath, noScreenshotAvailableImage);
        }

        /// <summary>
        /// The folder must be active, but the page may have any active or visible state. Either
        /// null lookup returns 0, which doCreateScreenshot treats as no page.
        /// </summary>
        private int getPageID()
        {
            var pageFolder = this.project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.All);
            if (pageFolder == null)
            {
                return 0;
            }

            var page = this.project.PageManager.GetFirstGlobalPage(pageFolder, PageActiveMode.All, PageVisibleMode.All);
            if (page == null)
            {
                return 0;
            }

            return page.ID;
        }
    }
}
