/*
 * Exposes a read-only table ID and table name pair.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
	public interface IWebChangeLogProvider
	{
		int TableID { get; }
		
		string TableName { get; }
	}
}
