/*
 * Picks and builds a database reader from one string. A path to a supported database file opens
 * that file, and anything else is taken as a SQL Server connection string. Each reader keeps only
 * its connection string. On every Execute call it opens a new connection, fills a DataTable with
 * the whole result and closes the connection again, so no reader holds an open connection between
 * calls.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Microsoft.Data.SqlClient;
using VistaDB.Provider;
using NorvoFen.ToolsConverterRuntime.Tools;
using ZetaShortPaths;

namespace NorvoFen.WidgetConverterRuntime.DatabaseAccess;

public static class DatabaseReaderFactory
{
    public static IDatabaseReader CreateFromFilePathOrConnectionString(
        string databaseFilePathOrConnectionString)
    {
        // Null, empty and all-whitespace input all end in the same ArgumentNullException.
        if (string.IsNullOrWhiteSpace(databaseFilePathOrConnectionString))
        {
            throw new ArgumentNullException("databaseFilePathOrConnectionString");
        }

        // PathHelper alone decides whether the string counts as a file path. Any string it rejects
        // goes to the SQL Server branch below, so a mistyped file path fails there as a connection
        // error rather than here.
        if (PathHelper.IsValidFilePath(databaseFilePathOrConnectionString))
        {
            if (databaseFilePathOrConnectionString.EndsWithNoCase(".vdb4"))
            {
                return VistaDBDatabaseReader.CreateFromFile(databaseFilePathOrConnectionString);
            }

            if (databaseFilePathOrConnectionString.EndsWithNoCase(".mdb"))
            {
                return MsAccessDatabaseReader.CreateFromFile(databaseFilePathOrConnectionString);
            }

            // A valid path with any other extension is refused here instead of being tried as a
            // connection string.
            throw new Exception("Datenbank-Datei '" + databaseFilePathOrConnectionString + "' wird nicht unterstützt.");
        }

        return SqlServerDatabaseReader.CreateFromConnectionString(databaseFilePathOrConnectionString);
    }
}

internal class MsAccessDatabaseReader : IDatabaseReader
{

    private static class BitnessHelper
    {
        /// <summary>
        /// Pointer size is 8 bytes only in a 64-bit process.
        /// </summary>
        public static bool Is64BitProcess { get { return IntPtr.Size == 8; } }
    }

    /// <summary>
    /// The provider is chosen once per process because an in-process OLE DB provider must match the
    /// process bitness. One provider name is used for 64-bit processes and another for 32-bit ones.
    /// </summary>
    private static readonly string _provider = BitnessHelper.Is64BitProcess
        ? "Microsoft.ACE.OLEDB.12.0"
        : "Microsoft.Jet.OLEDB.4.0";

    private readonly string _connectionString;

    private MsAccessDatabaseReader(string connectionString)
    {
        _connectionString = connectionString;
    }

    public static IDatabaseReader CreateFromFile(string databaseFile)
    {
        return new MsAccessDatabaseReader("Provider=" + _provider + "; Data Source=" + databaseFile);
    }

    DataTable IDatabaseReader.Execute(string sql)
    {
        using (var databaseConnection = new OleDbConnection(_connectionString))
        {
            databaseConnection.Open();

            var dataAdapter = new OleDbDataAdapter(sql, databaseConnection);

            var result = new DataTable();
            // Fill reads every row into memory, so the table stays usable after the using block
            // closes the connection.
            dataAdapter.Fill(result);

            return result;
        }
    }
}

internal class SqlServerDatabaseReader : IDatabaseReader
{
    private readonly string _connectionString;

    private SqlServerDatabaseReader(string connectionString)
    {
        _connectionString = connectionString;
    }

    public static IDatabaseReader CreateFromConnectionString(string connectionString)
    {
        return new SqlServerDatabaseReader(connectionString);
    }

    DataTable IDatabaseReader.Execute(string sql)
    {
        using (var databaseConnection = new SqlConnection(_connectionString))
        {
            databaseConnection.Open();

            var dataAdapter = new SqlDataAdapter(sql, databaseConnection);

            var result = new DataTable();
            dataAdapter.Fill(result);

            return result;
        }
    }
}

internal class VistaDBDatabaseReader : IDatabaseReader
{
    private readonly string _connectionString;

    private VistaDBDatabaseReader(string connectionString)
    {
        _connectionString = connectionString;
    }

    public static IDatabaseReader CreateFromFile(string databaseFile)
    {
        // The VistaDB builder turns the file path into a connection string with only its data
        // source set.
        return new VistaDBDatabaseReader
            (
               new VistaDBConnectionStringBuilder { DataSource = databaseFile }.ConnectionString
            );
    }

    DataTable IDatabaseReader.Execute(string sql)
    {
        using (var databaseConnection = new VistaDBConnection(_connectionString))
        {
            databaseConnection.Open();

            var dataAdapter = new VistaDBDataAdapter(sql, databaseConnection);

            var result = new DataTable();
            dataAdapter.Fill(result);

            return result;
        }
    }
}
