using System.IO;
using NorvoFen.Data.Abstract;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

/// <summary>
/// One project database: its kind, file, connection string and querier. The last two stay null
/// until Configure runs.
/// </summary>
public abstract class ProjectDatabaseInformationBase
{
    protected ProjectDatabaseInformationBase(ICachingEnvironment? cachingEnvironment, WebProjectSettingsConfigurationFile configurationFileSettings)
    {
        CachingEnvironment = cachingEnvironment;
        ConfigurationFileSettings = configurationFileSettings;
    }

    public ICachingEnvironment? CachingEnvironment { get; }

    public WebProjectSettingsConfigurationFile ConfigurationFileSettings { get; }

    /// <summary>
    /// Null when no settings object was given.
    /// </summary>
    public string? SafeConfigFilePath => ConfigurationFileSettings?.ConfigFilePath;

    public bool ConfigurationFileExists => !string.IsNullOrEmpty(SafeConfigFilePath) && File.Exists(SafeConfigFilePath);

    public SmartConnectionString? ConnectionString { get; protected set; }

    public IDataQuerier? DataQuerier { get; protected set; }

    public abstract WebDatabaseType DatabaseType { get; }

    public abstract FileInfo DatabaseFilePath { get; }

    public abstract void Configure();

    public abstract void RefreshDatabaseCache(bool ignoreErrors);

    public abstract void CompactDatabase(bool ignoreErrors);

    public abstract void CheckCreateConnectionStringGuard();

    public abstract void SafeCloseConnectionStringGuard(bool isDisposing);
}
