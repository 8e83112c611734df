/*
 * Downloads chosen server folders of a project into a new local folder, but only when the
 * publishing engine set up for the project's publishing server supports downloading.
 * FetchBackupAsync builds the engine through PublishingEngineConfigFactory with a
 * MinimalPublishingEventSink, so the progress object is consulted while transfers run. It then
 * gathers the folders to fetch from three sources: the PHP write-permission requirements, the shop
 * backend data folder and the server backend data folder. Each folder lands in a subfolder named
 * by getLastPart, inside a per-minute folder from getDateFolder. The result is the local folder
 * path, or null when there is no server, no download support or nothing arrived, and a created
 * engine is disposed on every exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using Ralvenor.VoyagerLibrary.Common.IO;
using SyvaZa.Runtime.Main;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
    /// <summary>
    /// Holt einen echten Backup des Servers (falls unterstützt von diesem Server) in einen temporären Ordner zurück.
    /// </summary>
    internal sealed class DownloadOnlineDataFromServerController
    {
        private WebProject project;

        public DownloadOnlineDataFromServerController(WebProject project)
        {
            this.project = project;
        }

        public async Task<string> FetchBackupAsync(Cancelable progress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            WebPublishingServer pps = this.project.SettingsPublishing.PublishingServer;

            if (pps == null)
            {
                return null;
            }

            var configFactory = new PublishingEngineConfigFactory(
                pps,
                new SimpleWwwAddressHolder(this.project.SettingsGeneral.WwwAddress),
                new MinimalPublishingEventSink(progress));
            var publishingEngine = configFactory.GetConfiguredPublishingEngine();

            try
            {
                // A null engine or a null configuration counts as no download support. Control
                // then goes to the else branch, which logs and returns null, and the finally block
                // still runs.
                if (publishingEngine?.Configuration?.SupportsDownloadingFromServer ?? false)
                {
                    LogAndTraceHelper
                        .LogInfo("Publish engine „" + publishingEngine.Configuration.GetType().Name + "“ does support downloading from server. Getting now.");

                    // The engine is opened only on this branch, after download support has been
                    // confirmed.
                    await publishingEngine.OpenAsync(new OpenInformation(), cancellationToken).ConfigureAwait(false);

                    // The path is BaseFolder/Online Data Backup/<date folder>. The date part has
                    // minute resolution, so two calls within the same minute resolve to the same
                    // path.
                    string tempFolder = ZspPathHelper.Combine(
                        this.project.SettingsGeneral.BaseFolder?.FullName,
                        "Online Data Backup",
                        getDateFolder());

                    // A folder left by an earlier call in the same minute is removed with all its
                    // content, so the result holds only this run's downloads.
                    if (System.IO.Directory.Exists(tempFolder))
                    {
                        System.IO.Directory.Delete(tempFolder, true);
                    }

                    System.IO.Directory.CreateDirectory(tempFolder ?? string.Empty);

                    try
                    {
                        var requirements = new PhpRequiredCapabilities(this.project).MergedRequirements;
                        // The default string comparer makes a folder named by more than one source
                        // appear once, so it is downloaded once; a null permission list yields an
                        // empty set.
                        HashSet<string> folders =
                            requirements.FolderWritePermissions?.ToHashSet() ??
                            new HashSet<string>();

                        {
                            var shopContext = this.project.CreateShopContext();

                            // The shop data folder is added only when the project wants an online
                            // shop.
                            if (new ShopSettingsController(shopContext).WantOnlineShop)
                            {
                                string serverDataFolder = new ShopBackendSettingsController(shopContext).GetSettings().ServerDataFolder;

                                folders.Add(serverDataFolder);
                            }
                        }

                        {
                            var controller = new ServerBackendSettingsController(
                                this.project,
                                this.project.Context?.GlobalFolderEnvironment);

                            // The server backend data folder is added only after a full server
                            // backend has been published successfully at least once.
                            if (controller.DidEverSuccessfullyPublishFullServerBackend)
                            {
                                folders.Add(controller.GetSettings().ServerDataFolder);
                            }
                        }

                        // Each folder gets its own DownloadFolderInformation and its own download
                        // call. Before each one, cancellation is checked both by token and by
                        // progress object.
                        foreach (string folder in folders)
                        {
                            cancellationToken.ThrowIfCancellationRequested();

                            CancelHelper.CheckThrowCancel(progress);

                            string remote = pps.ServerFolder ?? string.Empty;
                            // Only the last path segment names the local subfolder: folder
                            // "data/files" is stored under tempFolder/files. Two folders that end
                            // in the same segment therefore share one local subfolder.
                            string path = getLastPart(folder);
                            string dynPath = ZspPathHelper.Combine(tempFolder, path);

                            System.IO.Directory.CreateDirectory(dynPath);

                            var dfi = new DownloadFolderInformation();

                            dfi.Folders.Add(new SingleDownloadFolderInformation
                            {
                                LocalFolderPath = dynPath,
                                RemoteFolderPath = ZspPathHelper.CombineVirtual(remote, folder)
                            });

                            // The remote side is the server folder combined virtually with the
                            // full configured folder path, not just its last segment.
                            await publishingEngine.DownloadFolderAsync(dfi, cancellationToken).ConfigureAwait(false);
                        }

                        // Leer?
                        if (ZspSafeFileOperations.SafeGetDirectories(tempFolder).Length == 0 &&
                            ZspSafeFileOperations.SafeGetFiles(tempFolder).Length == 0)
                        {
                            // Nothing was downloaded: the empty folder is removed and null
                            // returned, the same result callers get when downloading is not
                            // supported.
                            ZspSafeFileOperations.SafeDeleteDirectory(tempFolder);
                            return null;
                        }

                        return tempFolder;
                    }
                    catch
                    {
                        // On any failure, cancellation included, the partly filled folder is
                        // removed before the exception is rethrown.
                        ZspSafeFileOperations.SafeDeleteDirectory(tempFolder);
                        throw;
                    }
                }
                else
                {
                    LogAndTraceHelper
                        .LogInfo("Publish engine „" + publishingEngine?.Configuration?.GetType().Name + "“ does NOT support downloading from server. Done.");
                    return null;
                }
            }
            finally
            {
                // This runs on every exit once the factory has been called, including the null
                // returns and exceptions.
                if (publishingEngine != null)
                {
                    await publishingEngine.DisposeAsync();
                }
            }
        }

        private static string getLastPart(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            // Normalisieren
            path = path.Replace('\\', '/').Trim('/');

            var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length == 0)
            {
                return string.Empty;
            }

            return parts[parts.Length - 1];
        }

        /// <summary>
        /// Uses local time, formatted as a four-digit year, then two-digit month, day, hour and
        /// minute, joined by underscores with one space between the date and the time. Seconds are
        /// left out.
        /// </summary>
        private static string getDateFolder()
        {
            var d = DateTime.Now;

            return $"{d.Year:0000}_{d.Month:00}_{d.Day:00} {d.Hour:00}_{d.Minute:00}";
        }
    }
}
