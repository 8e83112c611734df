/*
 * Database kinds that WebProjectDatabaseInformationFactory can detect for a project.
 */
namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

internal enum WebProjectDatabaseType
{
    AccessMdb,
    SqlServer,
    VistaDB,
    SqlCe
}
