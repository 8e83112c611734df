using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SQLite;
using NorvoFen.RuntimeBase.Collections;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage
{
    public static class SqliteConnectionExtensions
    {
        /// <summary>
        /// The table name is wrapped in double quotes with inner quotes doubled, so a"b becomes
        /// "a""b". A null connection or result gives false, and column names are compared ignoring
        /// case.
        /// </summary>
        public static bool DoesColumnExist(this SQLiteConnection connection, string tableName, string columnName)
        {
            var tableInfo = (connection?.CreateCommand($"PRAGMA table_info(\"{tableName?.Replace("\"", "\"\"")}\")"))?.ExecuteQuery<TableInfoLight>();
            if (tableInfo == null) return false;

            return tableInfo.Any(row => row.name.EqualsNoCase(columnName));
        }

        /// <summary>
        /// Retrieves all tables from the SQLite database associated with the provided connection and returns them as a DataSet.
        /// </summary>
        /// <param name="connection">The SQLite connection object.</param>
        /// <param name="tableNamesToIgnore">An optional array of table names to ignore. Tables with names that match any name in this array will be excluded from the result.</param>
        /// <returns>
        /// A DataSet representing all tables in the SQLite database except for those specified in the tableNamesToIgnore array.
        /// </returns>
        public static DataSet GetAllTables(this SQLiteConnection connection, string[] tableNamesToIgnore = null)
        {
            // The first value of each sqlite_master row is the table name, and names listed in
            // tableNamesToIgnore are skipped, ignoring case.
            var tableNames = connection.Query("SELECT name FROM sqlite_master WHERE type = 'table'").Select((s) => s[0].Item3?.ToString()).Where(t => tableNamesToIgnore == null || tableNamesToIgnore.None(u => u.EqualsNoCase(t))).ToList();

            var ds = new DataSet("AllShopLocalTables");

            foreach (var tableName in tableNames)
            {
                // Backticks in the name are doubled so it stays one quoted identifier. Tables
                // without rows are left out of the DataSet.
                var result = connection.Query("SELECT * FROM `" + tableName?.Replace("`", "``") + "`");

                if (result.Count > 0)
                {
                    var table = new DataTable(tableName);

                    // Definieren Sie die Spalten basierend auf dem ersten Ergebnis
                    foreach (var (type, columnName, _) in result[0])
                    {
                        // SQLite types each value separately, so the column types come from the
                        // first row only; a column whose first value is NULL becomes a string
                        // column.
                        switch (type)
                        {
                            case SQLite3.ColType.Integer:
                                table.Columns.Add(columnName, typeof(int));
                                break;

                            case SQLite3.ColType.Float:
                                table.Columns.Add(columnName, typeof(double));
                                break;

                            case SQLite3.ColType.Text:
                                table.Columns.Add(columnName, typeof(string));
                                break;

                            case SQLite3.ColType.Blob:
                                table.Columns.Add(columnName, typeof(byte[]));
                                break;

                            case SQLite3.ColType.Null:
                                table.Columns.Add(columnName, typeof(string));
                                break;
                        }
                    }

                    // Fügen Sie die Zeilen hinzu
                    foreach (var row in result)
                    {
                        var dataRow = table.NewRow();
                        foreach (var (_, columnName, value) in row)
                        {
                            // NULL values are stored as DBNull.
                            dataRow[columnName] = value ?? DBNull.Value;
                        }
                        table.Rows.Add(dataRow);
                    }

                    ds.Tables.Add(table);
                }
            }

            return ds;
        }

        /// <summary>
        /// A null connection yields an empty list instead of an exception.
        /// </summary>
        public static List<Tuple<SQLite3.ColType, string, object>[]> Query(this SQLiteConnection connection, string query, params object[] args)
        {
            var cmd = connection?.CreateCommand(query, args);
            return cmd != null ? executeUntypedQuery(connection, cmd, args).ToList() : new List<Tuple<SQLite3.ColType, string, object>[]>();
        }

        private static IEnumerable<Tuple<SQLite3.ColType, string, object>[]> executeUntypedQuery(SQLiteConnection connection, SQLiteCommand command, object[] args)
        {
            // The statement is prepared from CommandText alone, so the args are bound here by
            // position, one storage class each. Execution is lazy, and Query's ToList runs it
            // before returning.
            var stmt = SQLite3.Prepare2(connection?.Handle, command.CommandText);
            try
            {
                // Parameters are numbered from 1. Floating types are bound as double; booleans,
                // enums and integer types as 64-bit integers; byte arrays as blobs; anything else
                // as its ToString text. The -1 destructor tells SQLite to copy blob and text data.
                for (var i = 0; i < args.Length; i++)
                {
                    _ = args[i] switch
                    {
                        null => SQLite3.BindNull(stmt, i + 1),
                        byte[] blob => SQLite3.BindBlob(stmt, i + 1, blob, blob.Length, new IntPtr(-1)),
                        float or double or decimal => SQLite3.BindDouble(stmt, i + 1, Convert.ToDouble(args[i])),
                        bool or Enum or sbyte or byte or short or ushort or int or uint or long or ulong => SQLite3.BindInt64(stmt, i + 1, Convert.ToInt64(args[i])),
                        _ => SQLite3.BindText(stmt, i + 1, args[i].ToString(), -1, new IntPtr(-1))
                    };
                }

                var colCount = SQLite3.ColumnCount(stmt);

                // Stepping stops at the first result other than Row, and each row yields a new
                // array with one entry per column.
                while (SQLite3.Step(stmt) == SQLite3.Result.Row)
                {
                    var result = new Tuple<SQLite3.ColType, string, object>[colCount];
                    for (var i = 0; i < colCount; i++)
                    {
                        // error holds the storage class of this cell and picks the reader;
                        // integers are read through ColumnInt.
                        var error = SQLite3.ColumnType(stmt, i);
                        var name = SQLite3.ColumnName(stmt, i);
                        result[i] = error switch
                        {
                            SQLite3.ColType.Integer => new Tuple<SQLite3.ColType, string, object>(error, name, SQLite3.ColumnInt(stmt, i)),
                            SQLite3.ColType.Text => new Tuple<SQLite3.ColType, string, object>(error, name, SQLite3.ColumnString(stmt, i)),
                            SQLite3.ColType.Float => new Tuple<SQLite3.ColType, string, object>(error, name, SQLite3.ColumnDouble(stmt, i)),
                            SQLite3.ColType.Blob => new Tuple<SQLite3.ColType, string, object>(error, name, SQLite3.ColumnBlob(stmt, i)),
                            SQLite3.ColType.Null => new Tuple<SQLite3.ColType, string, object>(error, name, null),
                            _ => result[i]
                        };
                    }

                    yield return result;
                }
            }
            finally
            {
                // This runs once the enumeration completes or its enumerator is disposed, which
                // the ToList call in Query ensures.
                SQLite3.Finalize(stmt);
            }
        }

        private sealed class TableInfoLight
        {
            public string name { get; set; }
        }
    }
}
