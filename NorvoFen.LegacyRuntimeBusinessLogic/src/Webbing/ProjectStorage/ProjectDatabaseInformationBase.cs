// Missing class of this part, written from its callers (and the reading of 010's and 014's copies): one project database.
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage
{
	/// <summary>
	/// One project database: its kind, file, connection string and querier. The last two stay null
	/// until Configure runs. Instances made with no settings (null, null, null) only tell the file
	/// names.
	/// </summary>
	public abstract class ProjectDatabaseInformationBase
	{
		protected ProjectDatabaseInformationBase(IRuntimeBusinessLogicHost host, WebProject project, WebProjectSettingsConfigurationFile configurationFileSettings)
		{
			Host = host;
			Project = project;
			ConfigurationFileSettings = configurationFileSettings;
		}

		protected IRuntimeBusinessLogicHost Host { get; }

		protected WebProject Project { get; }

		public abstract WebDatabaseType DatabaseType { get; }

		public abstract string FixDatabaseFileName { get; }

		public abstract string FixDatabaseFileExtension { get; }

		public WebProjectSettingsConfigurationFile ConfigurationFileSettings { get; }

		/// <summary>
		/// Null when no settings object was given.
		/// </summary>
		public string SafeConfigFilePath => ConfigurationFileSettings?.ConfigFilePath;

		public bool ConfigurationFileExists => SafeConfigFilePath != null && ZlpIOHelper.FileExists(SafeConfigFilePath);

		/// <summary>
		/// The same kind of database for another project; Configure gives it its own querier. Without
		/// settings (a project that never read its settings file) the clone keeps these.
		/// </summary>
		public ProjectDatabaseInformationBase Clone(IRuntimeBusinessLogicHost host, WebProject project, WebProjectSettingsConfigurationFile configurationFileSettings)
		{
			configurationFileSettings = configurationFileSettings ?? ConfigurationFileSettings;
			switch (DatabaseType)
			{
				case WebDatabaseType.AccessMdb: return new ProjectDatabaseInformationAccessMdb(host, project, configurationFileSettings);
				case WebDatabaseType.SqlServer: return new ProjectDatabaseInformationSqlServer(host, project, configurationFileSettings);
				default: return new ProjectDatabaseInformationVistaDB(host, project, configurationFileSettings);
			}
		}

		public SmartConnectionString ConnectionString { get; protected set; }

		public IAdoNetQuerier DataQuerier { get; protected set; }

		/// <summary>
		/// The database file in the "web" folder beside the settings file, else beside the settings
		/// file itself; null when there is none.
		/// </summary>
		public virtual ZlpFileInfo DatabaseFilePath
		{
			get
			{
				var folderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(ConfigurationFileSettings.ConfigFilePath);
				var webPath = new ZlpFileInfo(ZlpPathHelper.Combine(folderPath, "web", FixDatabaseFileName));
				if (webPath.Exists)
					return webPath;
				var path = new ZlpFileInfo(ZlpPathHelper.Combine(folderPath, FixDatabaseFileName));
				return path.Exists ? path : null;
			}
		}

		/// <summary>
		/// A stored connection string wins over the database file. A widget project's querier
		/// gets no cache: the host's cache serves the main project.
		/// </summary>
		public void Configure(bool isWidgetWebProject)
		{
			ConnectionString = ConfigurationFileSettings.AlternativeConnectionString ?? GetFileConnectionString(DatabaseFilePath.FullName);
			DataQuerier = CreateQuerier();
			DataQuerier.Initialize(isWidgetWebProject || Host == null ? null : Host.SqlCacheManager, ConnectionString);
		}

		protected abstract SmartConnectionString GetFileConnectionString(string databaseFilePath);

		protected abstract IAdoNetQuerier CreateQuerier();

		/// <summary>
		/// Only an Access database keeps a connection open while the project is loaded.
		/// </summary>
		public virtual void CheckCreateConnectionStringGuard()
		{
		}

		public virtual void SafeCloseConnectionStringGuard(bool isDisposing)
		{
		}

		/// <summary>
		/// Drops the cached query results of this database, so the next reads see what was
		/// written through another connection.
		/// </summary>
		public void RefreshDatabaseCache(bool wait)
		{
			Host?.SqlCacheManager?.InvalidateData();
		}

		/// <summary>
		/// Compacting is done by the database engine; the stand-in engines here keep their files
		/// compact, so nothing is to do.
		/// </summary>
		public virtual void CompactDatabase(bool isClosing)
		{
		}
	}
}
