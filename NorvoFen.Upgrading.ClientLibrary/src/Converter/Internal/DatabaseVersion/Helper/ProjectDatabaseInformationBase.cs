/*
 * Abstract base for the per-database-type project descriptions. It holds the configuration-file
 * settings passed at construction. Subclasses supply the database type, the database file location
 * and a Configure step that sets ConnectionString, which stays null until Configure has run.
 */
using System.IO;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

internal abstract class ProjectDatabaseInformationBase
{
    #region Public constructor

    protected ProjectDatabaseInformationBase(WebProjectSettingsConfigurationFile configurationFileSettings)
    {
        ConfigurationFileSettings = configurationFileSettings;
    }

    #endregion Public constructor

    #region Public abstract properties

    public abstract WebProjectDatabaseType DatabaseType { get; }
    public abstract FileInfo DatabaseFilePath { get; }

    #endregion Public abstract properties

    #region Public properties

    /// <summary>
    /// Yields null instead of throwing when no settings object was given.
    /// </summary>
    public string SafeConfigFilePath
    {
        get { return ConfigurationFileSettings?.ConfigFilePath; }
    }

    public WebProjectSettingsConfigurationFile ConfigurationFileSettings { get; }

    #endregion Public properties

    #region Public abstract methods

    public abstract void Configure();

    #endregion Public abstract methods

    #region Public methods

    public SmartConnectionString ConnectionString { get; protected set; }

    public bool ConfigurationFileExists
    {
        // False when the settings or their path are null, so it can be queried before the
        // configuration is known to be valid.
        get { return ConfigurationFileSettings?.ConfigFilePath != null && File.Exists(ConfigurationFileSettings.ConfigFilePath); }
    }

    #endregion Public methods
}
