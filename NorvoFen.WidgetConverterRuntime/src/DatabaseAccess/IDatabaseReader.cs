/*
 * Declares one query method that returns a whole result set as a DataTable.
 */
using System.Data;

namespace NorvoFen.WidgetConverterRuntime.DatabaseAccess;

public interface IDatabaseReader
{
    DataTable Execute(string sql);
}
