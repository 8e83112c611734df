/*
 * Defines what the business-logic layer needs from its application host. It combines the base host
 * with the cache, exception-notification, web, licensing, backup, global-folder and PHP-check
 * environments. It then adds the license, layout, folder-storage, plug-in and theme managers, the
 * loaded web project, the installation's folder locations, text-file writing options and preview
 * web-server URLs.
 */
using System;
using JetBrains.Annotations;
using System.IO;
using System.Net;
using System.Text;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.PlugIns;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Template.Themes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.AppHost
    {
    public interface IRuntimeBusinessLogicHost
        : IRuntimeBaseHost
        , IAppCacheManagerHolder
        , IExceptionNotify
        , IWebEnvironment
        , ILicensingAppHostConnector
        , IBackupEnvironment
        , IGlobalFolderEnvironment
        , IPhpCheckEnvironment
        {
        ILicenseCheckInformer LicenseCheckInformer { get; } 

        Boolean IsNonblockingGui { get;}

        LicenseManager LicenseManager { get;}

        LayoutManager LayoutManager { get;}

        FolderStorageManager FolderStorageManager { get;}

        WebProject WebProject { get; }

        /// <summary>
        /// The isReadOnly argument asks for a new web project instance that is read-only, separate
        /// from the WebProject getter above.
        /// </summary>
        WebProject ManufactureNewWebProject(bool isReadOnly);

        PlugInManager PlugInManager { get; }

        Boolean WantDisablePlugIns { get; }

        ThemeManager ThemeManager { get; }

        ZlpDirectoryInfo BackupFolder { get; }

        ZlpDirectoryInfo BranchesFolder { get; }

        /// <summary>
        /// The loaded project's local layouts folder (when it exists) first, then the global one.
        /// </summary>
        DirectoryInfo[] LayoutsFolders { get; }

        /// <summary>
        /// Like LayoutsFolders, this is a plain DirectoryInfo array, while the single folders below
        /// use ZlpDirectoryInfo.
        /// </summary>
        DirectoryInfo[] ThemesFolders { get; }

        ZlpDirectoryInfo RootInstallationFolder { get;}

        ZlpDirectoryInfo WidgetsFolder { get;}

        ZlpDirectoryInfo ApplicationsFolder { get;}

        ZlpDirectoryInfo ProjectsFolder { get;}

        ZlpDirectoryInfo DocumentationFolder { get;}

        ZlpDirectoryInfo StationaryFolder { get;}

        ZlpDirectoryInfo LogFilesFolder { get;}

        ZlpDirectoryInfo GlobalLayoutsFolder { get;}

        ZlpDirectoryInfo LayoutsFolder { get;}

        /// <summary>
        /// Sets the encoding for text files this layer writes; the next flag decides whether a byte
        /// order mark goes with it.
        /// </summary>
        Encoding WrittenTextFileEncoding { get;}

        Boolean WriteTextFilesWithBomIfApplicable { get;}

        String PreviewWebServerBaseUrl { get;}

        String PreviewWebServerGetFileUrl { get;}

        String OutputPreviewWebServerBaseUrl { get;}

        String PreviewWebServerInlineEditingBaseUrl { get;}

        /// <summary>
        /// The url parameter is annotated NotNull, so callers must not pass null.
        /// </summary>
        void ShellExecute([NotNull]String url);

        /// <summary>
        /// Takes a non-null url, per its NotNull annotation, and returns the expanded string.
        /// </summary>
        String HighLevelExpandParameters([NotNull]String url);

        void ClearWebProject();

        /// <summary>
        /// Returns the System.Net proxy to use for outgoing web requests.
        /// </summary>
        IWebProxy GetProxy();
        void ClearSqlCacheManager();
        /// <summary>
        /// Pairs with IAppCacheManagerHolder, which this interface also inherits.
        /// </summary>
        void ClearAppCacheManager();
        }
    }
