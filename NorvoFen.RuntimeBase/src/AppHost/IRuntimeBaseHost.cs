using System;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.ThreadPooling;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBase.AppHost;

/// <summary>
/// The base host contract: application folders and build information, caching, thread pool and
/// exception notification.
/// </summary>
public interface IRuntimeBaseHost : IAppCacheManagerHolder, IExceptionNotify
{
    ZlpDirectoryInfo CurrentUserStorageBaseFolderPath { get; }

    /// <summary>
    /// Null means no external configuration file is in use.
    /// </summary>
    ZlpFileInfo ExternalConfigurationFilePath { get; }

    bool IsManufacturerInstallation { get; }

    /// <summary>
    /// Can be null, so guard before comparing or formatting it.
    /// </summary>
    Version ApplicationBuildVersion { get; }

    DateTime ApplicationBuildDate { get; }

    string ApplicationBuildFlavour { get; }

    string ApplicationLicenseShortName { get; }

    ZlpDirectoryInfo ApplicationResourcesFolder { get; }

    ZlpDirectoryInfo ApplicationPlugInsFolder { get; }

    /// <summary>
    /// Long-running work polls this and stops once it turns true.
    /// </summary>
    bool IsExiting { get; }

    ThreadPoolManager ThreadPoolManager { get; }

    /// <summary>
    /// Readers skip background and idle work while it is true; whoever sets it sets it back.
    /// </summary>
    bool PauseAllIdleProcessing { get; set; }

    string GetOnlineCommandUrl(string command);
}
