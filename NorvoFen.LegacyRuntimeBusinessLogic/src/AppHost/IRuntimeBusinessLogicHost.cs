/*
 * Defines the host contract the business logic runs against. Through inherited interfaces it
 * combines the base runtime host with app-cache access, exception notification, the web
 * environment, the licensing connector and the backup environment. On top of these it exposes
 * licensing objects, the layout and folder-storage managers, and a set of installation and content
 * folders. It also provides text-file encoding settings, preview web server URLs, and operations
 * for shell-executing or expanding a URL, getting a web proxy and clearing the web project and the
 * SQL and app caches. The interface declares members only and holds no state of its own.
 */
using System.Net;
using System.Text;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.LegacyRuntimeBusinessLogic.FolderStorages;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;

namespace NorvoFen.LegacyRuntimeBusinessLogic.AppHost
{
    public interface IRuntimeBusinessLogicHost : IRuntimeBaseHost, IAppCacheManagerHolder, IExceptionNotify, IWebEnvironment, ILicensingAppHostConnector, IBackupEnvironment
    {
        ILicenseCheckInformer LicenseCheckInformer { get; }

        /// <summary>
        /// Overrides for example the "WidgetsFolder". If null, the local logic should handle it correctly. Normal value is null. Needed for local runtimes building.
        /// </summary>
        ZlpDirectoryInfo OverridePackagingBaseFolderPath { get; }

        bool IsNonblockingGui { get; }

        void ShellExecute ([NotNull] string url);

        string HighLevelExpandParameters ([NotNull] string url);

        void ClearWebProject ();

        IWebProxy GetProxy ();

        LicenseManager LicenseManager { get; }

        void ClearSqlCacheManager ();

        void ClearAppCacheManager ();

        LayoutManager LayoutManager { get; }

        FolderStorageManager FolderStorageManager { get; }

        ZlpDirectoryInfo RootInstallationFolder { get; }
        ZlpDirectoryInfo WidgetsFolder { get; }
        ZlpDirectoryInfo ApplicationsFolder { get; }
        ZlpDirectoryInfo ProjectsFolder { get; }
        ZlpDirectoryInfo DocumentationFolder { get; }
        ZlpDirectoryInfo StationaryFolder { get; }
        ZlpDirectoryInfo LogFilesFolder { get; }
        ZlpDirectoryInfo GlobalLayoutsFolder { get; }
        ZlpDirectoryInfo LayoutsFolder { get; }

        /// <summary>
        /// Text-file output settings: the encoding to write with and whether a byte order mark is
        /// written where the encoding supports one.
        /// </summary>
        Encoding WrittenTextFileEncoding { get; }
        bool WriteTextFilesWithBomIfApplicable { get; }

        string PreviewWebServerBaseUrl { get; }
        string PreviewWebServerGetFileUrl { get; }
        string OutputPreviewWebServerBaseUrl { get; }
        string PreviewWebServerInlineEditingBaseUrl { get; }
    }
}
