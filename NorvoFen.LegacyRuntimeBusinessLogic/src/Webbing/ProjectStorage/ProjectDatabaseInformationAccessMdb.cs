// Missing class of this part, written from its callers (and the reading of 010's and 014's copies): an Access (.mdb) project database.
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.MsAccess;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage
{
	public sealed class ProjectDatabaseInformationAccessMdb : ProjectDatabaseInformationBase
	{
		private ConnectionPoolGuardingAccessMdbConnection _connectionPoolGuard;

		public ProjectDatabaseInformationAccessMdb(IRuntimeBusinessLogicHost host, WebProject project, WebProjectSettingsConfigurationFile configurationFileSettings)
			: base(host, project, configurationFileSettings)
		{
		}

		public override WebDatabaseType DatabaseType => WebDatabaseType.AccessMdb;

		public override string FixDatabaseFileName => "web.mdb";

		public override string FixDatabaseFileExtension => ".mdb";

		protected override SmartConnectionString GetFileConnectionString(string databaseFilePath) => AdoNetMsAccessQuerier.GetJetFilePathConnectionString(databaseFilePath, true);

		protected override IAdoNetQuerier CreateQuerier() => new AdoNetMsAccessQuerier();

		/// <summary>
		/// Keeps one connection open while the project is loaded, unless the settings file
		/// switches the guard off.
		/// </summary>
		public override void CheckCreateConnectionStringGuard()
		{
			if (_connectionPoolGuard == null && ConfigurationFileSettings.UseConnectionPoolGuard != ConnectionPoolGuardUsage.False)
				_connectionPoolGuard = new ConnectionPoolGuardingAccessMdbConnection(ConnectionString);
		}

		public override void SafeCloseConnectionStringGuard(bool isDisposing)
		{
			ConnectionPoolGuardingAccessMdbConnection.SafeCloseFully(ref _connectionPoolGuard, isDisposing);
		}
	}
}
