/*
 * Lists the three database kinds a web project can use.
 */
namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing
{
	public enum WebProjectDatabaseType
	{
		AccessMdb,
		SqlServer,
		VistaDB
	}
}
