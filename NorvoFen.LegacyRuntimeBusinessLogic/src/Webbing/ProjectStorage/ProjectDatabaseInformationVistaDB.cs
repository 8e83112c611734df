// Missing class of this part, written from its callers (and the reading of 010's and 014's copies): a VistaDB project database.
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.LegacyRuntimeBase.Data.VistaDB;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage
{
	public sealed class ProjectDatabaseInformationVistaDB : ProjectDatabaseInformationBase
	{
		public ProjectDatabaseInformationVistaDB(IRuntimeBusinessLogicHost host, WebProject project, WebProjectSettingsConfigurationFile configurationFileSettings)
			: base(host, project, configurationFileSettings)
		{
		}

		public override WebDatabaseType DatabaseType => WebDatabaseType.VistaDB;

		public override string FixDatabaseFileName => "web.vdb4";

		public override string FixDatabaseFileExtension => ".vdb4";

		protected override SmartConnectionString GetFileConnectionString(string databaseFilePath) => AdoNetVistaDBQuerier.GetVistaDBFilePathConnectionString(databaseFilePath);

		protected override IAdoNetQuerier CreateQuerier() => new AdoNetVistaDBQuerier();
	}
}
