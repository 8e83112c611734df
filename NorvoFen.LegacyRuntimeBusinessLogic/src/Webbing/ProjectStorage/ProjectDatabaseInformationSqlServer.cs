// Missing class of this part, written from its callers (and the reading of 010's and 014's copies): a SQL Server project database.
using System;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Sql;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage
{
	/// <summary>
	/// A SQL Server database has no file: its connection string always comes from the settings file.
	/// </summary>
	public sealed class ProjectDatabaseInformationSqlServer : ProjectDatabaseInformationBase
	{
		public ProjectDatabaseInformationSqlServer(IRuntimeBusinessLogicHost host, WebProject project, WebProjectSettingsConfigurationFile configurationFileSettings)
			: base(host, project, configurationFileSettings)
		{
		}

		public override WebDatabaseType DatabaseType => WebDatabaseType.SqlServer;

		public string ProviderName => "System.Data.SqlClient";

		public override string FixDatabaseFileName => string.Empty;

		public override string FixDatabaseFileExtension => string.Empty;

		public override ZetaLongPaths.ZlpFileInfo DatabaseFilePath => null;

		protected override SmartConnectionString GetFileConnectionString(string databaseFilePath) => throw new InvalidOperationException();

		protected override IAdoNetQuerier CreateQuerier() => new AdoNetSqlQuerier();
	}
}
