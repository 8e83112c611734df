/*
 * Settings for moving a project between databases: five SQL scripts numbered 1 to 5 in their names
 * (tables, views, foreign keys, identities, indexes), a querier, capability flags, foreign key
 * listing, and hooks to adjust the configuration file and remove other databases. Disposable.
 */
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;

public interface IMoveConfiguration : IDisposable
{
	string Sql1Tables { get; }
	string Sql2Views { get; }
	string Sql3ForeignKeys { get; }
	string Sql4Identities { get; }
	string Sql5Indexes { get; }
	IDataQuerier DataQuerier { get; }
	bool SupportsViews { get; }
	bool SupportsIdentityInsert { get; }

	ForeignKeyInfos[] GetAllForeignKeys();

	void AdjustProjectConfiguration( WebProjectSettingsConfigurationFile configSettings );
	void RemoveOtherDatabases( string webProjectFolderPath );
}
