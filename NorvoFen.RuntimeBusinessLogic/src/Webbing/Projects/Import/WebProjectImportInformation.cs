/*
 * Gathers the inputs and callbacks for one web project import: a source URL or local folder, a
 * name override, a temp folder and a template. It also carries hooks for cancellation and
 * progress. Modules, layouts, widgets, upgrades and backups arrive through supplied delegates and
 * interfaces rather than fixed implementations. WebProjectImportInformationExtensions derives the
 * web name and the source folder from SourceUrl, WebNameOverride and TempPath.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core;
using NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import
{
    public sealed class WebProjectImportInformation
    {
        public bool DownloadOnlyNoImport { get; set; }
        /// <summary>
        /// Holds either a file path or a URL, and IsLocalSource decides which. For a URL, its host
        /// becomes the default web name.
        /// </summary>
        public string SourceUrl { get; set; }
        /// <summary>
        /// When not blank, the trimmed value takes precedence over any name derived from SourceUrl.
        /// </summary>
        public string WebNameOverride { get; set; }
        /// <summary>
        /// Becomes the import source folder whenever SourceUrl is not a local file path.
        /// </summary>
        public string TempPath { get; set; }
        public ProjectTemplate ProjectTemplate { get; set; }
        public Func<bool> IsOnlineChecker { get; set; }
        public Cancelable WantCancel { get; set; }
        public ImportProgressAction Progress { get; set; }

        public CmsTypeDetectedDelegate CmsTypeDetected { get; set; }

        #region downloaders
        public Func<string> HtmlSpiderModuleDownloader { get; set; }
        public Func<string> HtmlImportModuleDownloader { get; set; }
        #endregion

        #region downloaders that rely on norvofen software
        public Func<string> UpgradeModuleDownloader { get; set; }
        public Func<UpgradeWithLinkedDllInformation, WebProjectUpgradePerformResult> UpgradeWithLinkedDll { get; set; }
        public ILayoutDownloadProcessImplementer LayoutDownloader { get; set; }
        public IWidgetDownloadProcessImplementer WidgetDownloader { get; set; }
        public IBackupEnvironment BackupEnvironment { get; set; }
        #endregion
        public IntPtr ParentWindowHandle { get; set; }

        public bool Cleanup { get; set; }
        public bool RebuildAfterImport { get; set; }
        public WebProjectContext Context { get; set; }
        public LoggingInfos LoggingInfos { get; set; }
        public Action<WebProject> FinishAction { get; set; }
        public Func<string, string> GetOnlineCommandUrl { get; set; }
    }
}
