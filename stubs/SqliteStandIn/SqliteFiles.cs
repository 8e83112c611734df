// Stand-in: the engine work of SQL Server Compact (SqlCeEngine) and VistaDB (PackDatabase) done on the SQLite file:
// create, compact (VACUUM), verify (integrity_check), repair (a fresh copy by VACUUM INTO), and turning a column
// into an identity (SQLite can only do that by rebuilding the table).

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqliteStandIn
{
    internal static class SqliteFiles
    {
        // SQL Server Compact keeps no file beside the database: SQLite's rollback journal stays in memory.
        public const string JournalInMemory = "PRAGMA journal_mode = MEMORY";

        public static SqliteConnection Open(string filePath, SqliteOpenMode mode)
        {
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = filePath, Mode = mode, Pooling = false }.ToString());
            connection.Open();
            Run(connection, JournalInMemory);
            return connection;
        }

        public static void Run(SqliteConnection connection, string sql, SqliteTransaction transaction = null, params object[] values)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.Transaction = transaction;
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }

        public static void Create(string filePath)
        {
            if (File.Exists(filePath)) throw new IOException("The database file already exists: " + filePath);
            using (SqliteConnection connection = Open(filePath, SqliteOpenMode.ReadWriteCreate))
                Run(connection, "PRAGMA user_version = 1");
        }

        public static void Compact(string filePath)
        {
            using (SqliteConnection connection = Open(filePath, SqliteOpenMode.ReadWrite))
                Run(connection, "VACUUM");
        }

        public static bool Verify(string filePath)
        {
            using (SqliteConnection connection = Open(filePath, SqliteOpenMode.ReadOnly))
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = "PRAGMA integrity_check";
                return "ok".Equals(command.ExecuteScalar() as string, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static void Repair(string filePath)
        {
            string copy = filePath + ".repair";
            File.Delete(copy);
            using (SqliteConnection connection = Open(filePath, SqliteOpenMode.ReadOnly))
                Run(connection, "VACUUM INTO @p0", null, copy);
            File.Copy(copy, filePath, true);
            File.Delete(copy);
        }

        public static void MakeIdentityColumn(SqliteConnection connection, SqliteTransaction transaction, string table, string column, long seed)
        {
            var columns = new List<string>();
            var definitions = new List<string>();
            var indexes = new List<string>();
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT name, type, \"notnull\", dflt_value FROM pragma_table_info(@t)";
                command.Parameters.AddWithValue("@t", table);
                using (SqliteDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        string name = reader.GetString(0);
                        columns.Add("[" + name + "]");
                        definitions.Add(name.Equals(column, StringComparison.OrdinalIgnoreCase)
                            ? "[" + name + "] INTEGER PRIMARY KEY AUTOINCREMENT"
                            : "[" + name + "] " + reader.GetString(1) + (reader.GetInt64(2) != 0 ? " NOT NULL" : "") +
                              (reader.IsDBNull(3) ? "" : " DEFAULT " + reader.GetString(3)) +
                              (Regex.IsMatch(reader.GetString(1), @"^\[?(n?varchar|n?char|n?text|memo|uniqueidentifier)\b", RegexOptions.IgnoreCase) ? " COLLATE NOCASE" : ""));
                    }
                command.CommandText = "SELECT sql FROM sqlite_master WHERE type = 'index' AND tbl_name = @t AND sql IS NOT NULL";
                using (SqliteDataReader reader = command.ExecuteReader())
                    while (reader.Read()) indexes.Add(reader.GetString(0));
            }
            string list = string.Join(", ", columns);
            Run(connection, "CREATE TABLE [" + table + "__identity] (" + string.Join(", ", definitions) + ")", transaction);
            Run(connection, "INSERT INTO [" + table + "__identity] (" + list + ") SELECT " + list + " FROM [" + table + "]", transaction);
            Run(connection, "DROP TABLE [" + table + "]", transaction);
            Run(connection, "ALTER TABLE [" + table + "__identity] RENAME TO [" + table + "]", transaction);
            foreach (string index in indexes) Run(connection, index, transaction);
            Run(connection, "DELETE FROM sqlite_sequence WHERE name = @p0", transaction, table);
            Run(connection, "INSERT INTO sqlite_sequence (name, seq) SELECT @p0, max(@p1 - 1, IFNULL(MAX([" + column + "]), 0)) FROM [" + table + "]",
                transaction, table, seed);
        }
    }
}
