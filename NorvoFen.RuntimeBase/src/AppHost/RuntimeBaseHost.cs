using System;
using System.Reflection;
using System.Windows.Forms;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.ThreadPooling;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBase.AppHost;

/// <summary>
/// Base class of the application hosts: build information from the entry assembly, the
/// application cache manager (created on initialization), the exiting state and the thread pool.
/// </summary>
public abstract class RuntimeBaseHost : IRuntimeBaseHost
{
    private readonly object _thisLock = new();
    private DateTime? _applicationBuildDate;
    private Version _applicationBuildVersion;
    private bool _forcedApplicationExit;

    public abstract ZlpDirectoryInfo CurrentUserStorageBaseFolderPath { get; }

    public abstract ZlpFileInfo ExternalConfigurationFilePath { get; }

    public abstract string ApplicationLicenseShortName { get; }

    public abstract ZlpDirectoryInfo ApplicationResourcesFolder { get; }

    public abstract ZlpDirectoryInfo ApplicationPlugInsFolder { get; }

    public abstract DataCacheManager SqlCacheManager { get; }

    public abstract bool PauseAllIdleProcessing { get; set; }

    public abstract void NotifyAboutException(Exception x, IWin32Window hint);

    public bool IsInitialized { get; private set; }

    public event EventHandler Exiting;

    /// <summary>
    /// Setting this to true also marks the host as exiting.
    /// </summary>
    public bool ForcedApplicationExit
    {
        get
        {
            lock (_thisLock)
                return _forcedApplicationExit;
        }
        set
        {
            lock (_thisLock)
            {
                _forcedApplicationExit = value;
                if (value)
                    IsExiting = true;
            }
        }
    }

    public bool IsExiting { get; set; }

    public bool IsManufacturerInstallation { get; protected set; }

    public Version ApplicationBuildVersion => _applicationBuildVersion ??= Assembly.GetEntryAssembly()?.GetName().Version;

    /// <summary>
    /// The entry assembly's file date; the current time when there is no entry assembly file.
    /// </summary>
    public DateTime ApplicationBuildDate
    {
        get
        {
            if (!_applicationBuildDate.HasValue)
            {
                var location = Assembly.GetEntryAssembly()?.Location;
                _applicationBuildDate = string.IsNullOrEmpty(location) ? DateTime.Now : new ZlpFileInfo(location).LastWriteTime;
            }

            return _applicationBuildDate.Value;
        }
    }

    public string ApplicationBuildFlavour => "RELEASE";

    public virtual bool UseApplicationLevelCaching => true;

    public AppCacheManager AppCacheManager { get; private set; }

    public ThreadPoolManager ThreadPoolManager => ThreadPoolManager.Instance;

    /// <summary>
    /// The online command URL with the placeholders {DispatchUrl} and {DefaultAppParams}, which
    /// the host's parameter expansion fills.
    /// </summary>
    public string GetOnlineCommandUrl(string command) => $"{{DispatchUrl}}?Cmd={command.Trim()}&{{DefaultAppParams}}";

    protected virtual void InitializeInstance()
    {
        AppCacheManager = new AppCacheManager(this);
        IsInitialized = true;
    }

    /// <summary>
    /// Raises Exiting once (not at all when IsExiting was set before).
    /// </summary>
    protected virtual void ExitInstance()
    {
        if (!IsExiting)
        {
            IsExiting = true;
            OnExiting(EventArgs.Empty);
        }
    }

    protected virtual void OnExiting(EventArgs args)
    {
        Exiting?.Invoke(this, args);
    }
}
