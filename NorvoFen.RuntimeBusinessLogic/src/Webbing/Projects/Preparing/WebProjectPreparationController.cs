using System;
using ZetaShortPaths;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Preparing
{
    /// <summary>
    /// Controller to prepare projects directing by manufacturer to customer.
    /// </summary>
    public class WebProjectPreparationController
    {
        private WebProjectPreparationControllerContext preparationContext;

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="preparationContext">The preparation context.</param>
        public WebProjectPreparationController(WebProjectPreparationControllerContext preparationContext)
        {
            this.preparationContext = preparationContext;
        }

        /// <summary>
        /// Recurses all present subfolders and prepares projects for packaging by manufacturer to customer.
        /// </summary>
        /// <param name="baseFolderPath">Folderpath to recurse sub folders.</param>
        public void PrepareProjectsForPackagingByManufacturerToCustomer(string baseFolderPath)
        {
            WebProjectHelper webProjectHelper = new();
            // A null result means no openable projects were found, and nothing is prepared.
            ZspFileOrDirectoryInfo[]? projectFolders = webProjectHelper.GetOpenableWebProjectsPaths(new ZspFileOrDirectoryInfo(baseFolderPath));
            if (projectFolders != null)
                foreach (ZspFileOrDirectoryInfo folder in projectFolders)
                    processFolder(folder);
        }

        /// <summary>
        /// Each project is opened writable, upgraded, cleaned and closed one at a time; the using
        /// block still disposes it if a step throws.
        /// </summary>
        private void processFolder(ZspFileOrDirectoryInfo folder)
        {
            using WebProject webProject = new(preparationContext.Context, ReadOnlyMode.Writable);
            // The handler answers the open check with success for every project, so the load goes
            // ahead without the usual open check.
            webProject.Events.CheckOpen.Add(targetWebProjectCheckOpen);
            webProject.Load(folder);
            processProject(webProject);
            // The handler is removed before closing, so it applies only to this project's load and
            // processing.
            webProject.Events.CheckOpen.Remove(targetWebProjectCheckOpen);
            webProject.Close(WaitFinishedInfo.MainGroup, false);
        }

        /// <summary>
        /// Setting Success to true makes every open check pass for the project this handler is
        /// attached to.
        /// </summary>
        private static void targetWebProjectCheckOpen(object? sender, WebProjectCheckOpenEventArgs e)
        {
            e.Success = true;
        }

        /// <summary>
        /// The upgrade runs first, and credentials and the publishing server are cleared after it,
        /// so the shipped settings hold none of them.
        /// </summary>
        private void processProject(WebProject webProject)
        {
            WebProjectCreateContext webProjectCreateContext = new()
            {
                Context = webProject.Context,
                LayoutDownloader = preparationContext.LayoutDownloader,
                BackupEnvironment = preparationContext.BackupEnvironment,
                UpgradeModuleDownloader = preparationContext.UpgradeModuleDownloader,
                ParentWindowHandle = preparationContext.ParentWindowHandle
            };
            // A creation context is built from the preparation context so the existing upgrade
            // path can be reused for projects that already exist.
            WebProjectCreationController creationController = new(webProjectCreateContext);
            creationController.UpgradeAndConvertWebProject(
                preparationContext.UpgradeWithLinkedDll,
                webProject,
                false,
                preparationContext.GetOnlineCommandUrl,
                preparationContext.LoggingInfos,
                true);
            // The token, password and user name are cleared together, and Store persists them;
            // without Store the cleared values would not be saved.
            webProject.SettingsGeneral.NorvoFenOnlineModulesLoggedInUserToken = null;
            webProject.SettingsGeneral.NorvoFenOnlineModulesPassword = null;
            webProject.SettingsGeneral.NorvoFenOnlineModulesUserName = null;
            webProject.SettingsGeneral.Store();
            // The publishing server has its own settings object, which needs its own Store call.
            webProject.SettingsPublishing.PublishingServer = null;
            webProject.SettingsPublishing.Store();
        }
    }

    /// <summary>
    /// Defines the required context for the web project preparation controller.
    /// </summary>
    public class WebProjectPreparationControllerContext
    {
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        public WebProjectContext Context { get; set; }

        /// <summary>
        /// Gets or sets the layout downloader.
        /// </summary>
        public ILayoutDownloadProcessImplementer LayoutDownloader { get; set; }

        /// <summary>
        /// Gets or sets the widget downloader.
        /// </summary>
        public IWidgetDownloadProcessImplementer WidgetDownloader { get; set; }

        /// <summary>
        /// Gets or sets the logging info.
        /// </summary>
        public LoggingInfos LoggingInfos { get; set; }

        /// <summary>
        /// Gets or sets the backup environment.
        /// </summary>
        public IBackupEnvironment BackupEnvironment { get; set; }

        /// <summary>
        /// Gets or sets the upgrade module downloader.
        /// </summary>
        public Func<string> UpgradeModuleDownloader { get; set; }

        /// <summary>
        /// Gets or sets the upgrade with linked dll.
        /// </summary>
        public Func<UpgradeWithLinkedDllInformation, WebProjectUpgradePerformResult> UpgradeWithLinkedDll { get; set; }

        /// <summary>
        /// Gets or sets the parent window handle.
        /// </summary>
        public IntPtr ParentWindowHandle { get; set; }

        /// <summary>
        /// Gets or sets the get online command URL.
        /// </summary>
        public Func<string, string>? GetOnlineCommandUrl { get; set; }
    }
}
