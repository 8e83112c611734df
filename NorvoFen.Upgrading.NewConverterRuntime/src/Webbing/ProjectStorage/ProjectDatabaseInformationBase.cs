/*
 * Common base for the per-database project descriptions. It holds the parsed configuration file
 * and exposes the connection string and querier that each subclass fills in within Configure. Both
 * stay null until Configure has run.
 */
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing.ProjectStorage
{
    public abstract class ProjectDatabaseInformationBase
    {
        public abstract WebProjectDatabaseType DatabaseType { get; }
        public abstract ZlpFileInfo DatabaseFilePath { get; }

        protected ProjectDatabaseInformationBase(WebProjectSettingsConfigurationFile configurationFileSettings)
        {
            ConfigurationFileSettings = configurationFileSettings;
        }

        public string SafeConfigFilePath => ConfigurationFileSettings?.ConfigFilePath;

        public WebProjectSettingsConfigurationFile ConfigurationFileSettings { get; }

        public SmartConnectionString ConnectionString { get; protected set; }

        public IAdoNetQuerier DataQuerier { get; protected set; }

        /// <summary>
        /// This is false when there are no settings, no path, or no file at that path.
        /// </summary>
        public bool ConfigurationFileExists => ConfigurationFileSettings?.ConfigFilePath != null && ZlpIOHelper.FileExists(ConfigurationFileSettings.ConfigFilePath);

        public abstract void Configure();
    }
}
