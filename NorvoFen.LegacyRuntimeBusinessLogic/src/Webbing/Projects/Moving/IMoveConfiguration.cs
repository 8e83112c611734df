/*
 * Disposable settings for moving a project's data: four SQL strings, a data querier and a
 * connection string, plus calls that fetch all foreign keys, adjust the project configuration file
 * and remove other databases from a project folder.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving
{
	public interface IMoveConfiguration
        : IDisposable
	{
		string Sql1Tables { get; }
		string Sql2Views { get; }
		string Sql3ForeignKeys { get; }
		string Sql4Identities { get; }

		IAdoNetQuerier DataQuerier { get; }

		SmartConnectionString ConnectionString { get; }

		void SetLegacyConverterMode(bool isLegacyConverterMode);

		ForeignKeyInfos[] GetAllForeignKeys();

		void AdjustProjectConfiguration(WebProjectSettingsConfigurationFile configSettings);

		void RemoveOtherDatabases(string webProjectFolderPath);
	}
}
