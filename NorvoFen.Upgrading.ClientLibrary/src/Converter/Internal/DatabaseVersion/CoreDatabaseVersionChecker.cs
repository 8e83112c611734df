/*
 * Reads the schema version and the program version that a web project stores in its Settings
 * table, using the data provider that matches the project's database type. The constructor
 * resolves the project's database description once, and CheckGetVersion dispatches to one reader
 * per type. Each reader runs two scalar queries, for the rows named 'DatabaseVersion' and
 * 'ProgramVersion'. For Access MDB, a failed in-process read falls back either to a fixed version
 * or to an out-of-process reader. The module for that reader is supplied by a caller delegate. SQL
 * CE reads are retried with growing delays while the database file is locked by another process.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Data.SqlClient;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.Upgrading.ClientLibrary.Converter.Information;
using NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;
using NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Invocation;
using NorvoFen.Upgrading.ClientLibrary.Helper;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion;

internal sealed class CoreDatabaseVersionChecker
{
    /// <summary>
    /// Built once in the constructor; its DatabaseType selects the reader, and its ConnectionString
    /// and DatabaseFilePath feed every read.
    /// </summary>
    private readonly ProjectDatabaseInformationBase _dbi;
    /// <summary>
    /// Caller parameters that supply the project folder, the log folder, the log callback and the
    /// two switches that steer the MDB fallback.
    /// </summary>
    private readonly NeedConvertInputParameter _input;

    public CoreDatabaseVersionChecker(NeedConvertInputParameter input)
    {
        _input = input;
        _dbi = WebProjectDatabaseInformationFactory.Create(new ZspFileOrDirectoryInfo(input.ProjectBaseFolderPath));
        // Configure runs here, before any member reads DatabaseType or ConnectionString, so every
        // later call works on the configured description.
        _dbi.Configure();
    }

    /// <summary>
    /// IsLegacyDatabase is true only for AccessMdb and VistaDB. Exceptions from the SQL Server,
    /// VistaDB and SQL CE readers are not caught and reach the caller, and any other database type
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public CoreDatabaseVersionCheckerInfo CheckGetVersion()
    {
        CoreDatabaseVersionCheckerInfo result;
        var info = new CoreDatabaseVersionCheckerInfo
        {
            IsLegacyDatabase = _dbi.DatabaseType == WebProjectDatabaseType.AccessMdb ||
                               _dbi.DatabaseType == WebProjectDatabaseType.VistaDB
        };
        result = info;

        // Only the MDB path catches errors: any exception from the in-process OLE DB read is
        // logged, and then one of three outcomes is chosen below.
        if (_dbi.DatabaseType == WebProjectDatabaseType.AccessMdb)
        {
            try
            {
                doGetMdbVersionInfos(out var currentDbVersion, out var currentProgramVersion);

                result.CurrentDbVersion = currentDbVersion;
                result.CurrentProgramVersion = currentProgramVersion;
            }
            catch (Exception ex)
            {
                traceAndLog(ex.Message);

                // When the caller turns the check off, or gives no download delegate, no second
                // read is tried and a fixed DbVersion of 249 with a null program version is
                // reported instead of the error.
                if (_input.No32BitAccessChecking)
                {
                    traceAndLog("Keine 32-Bit-Access-Prüfung durchführen, weil nicht gewünscht.");

                    result.CurrentDbVersion = 249;
                    result.CurrentProgramVersion = null;
                }
                else if (_input.CheckNeedDownload32BitMdbVersionReaderModule == null)
                {
                    traceAndLog("Keine 32-Bit-Access-Prüfung durchführen, weil Modul-Donwload-Delegat NULL ist.");

                    result.CurrentDbVersion = 249;
                    result.CurrentProgramVersion = null;
                }
                else
                {
                    // The out-of-process read is not guarded, so its exceptions propagate out of
                    // CheckGetVersion.
                    doGetOutOfProcessMdbVersionInfos(out var currentDbVersion, out var currentProgramVersion);

                    result.CurrentDbVersion = currentDbVersion;
                    result.CurrentProgramVersion = currentProgramVersion;
                }
            }
        }
        else
        {
            switch (_dbi.DatabaseType)
            {
                case WebProjectDatabaseType.SqlServer:
                    doGetSqlServerVersionInfos(out var currentDbVersionS, out var currentProgramVersionS);

                    result.CurrentDbVersion = currentDbVersionS;
                    result.CurrentProgramVersion = currentProgramVersionS;
                    break;

                case WebProjectDatabaseType.VistaDB:
                    doGetVistaDBVersionInfos(out var currentDbVersionV, out var currentProgramVersionV);

                    // Runs after the read's own connection has been disposed; the reader has
                    // already closed the content.vdbx file by path before it opened the
                    // connection.
                    VistaDBHelper.CloseVistaDB(null);


                    result.CurrentDbVersion = currentDbVersionV;
                    result.CurrentProgramVersion = currentProgramVersionV;

                    break;

                case WebProjectDatabaseType.SqlCe:
                    doGetSqlCeVersionInfos(out var currentDbVersionC, out var currentProgramVersionC);

                    result.CurrentDbVersion = currentDbVersionC;
                    result.CurrentProgramVersion = currentProgramVersionC;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        return result;
    }

    /// <summary>
    /// Sends the text to three sinks: Trace, LogCentral and, if set, the caller's LogAction.
    /// </summary>
    private void traceAndLog(string text)
    {
        Trace.TraceInformation(text);
        Ralvenor.VoyagerLibrary.Logging.LogCentral.SafeLogInfo(text);

        _input.LogAction?.Invoke(text);
    }

    /// <summary>
    /// The connection string is dereferenced with '!', so this assumes Configure produced one. The
    /// DatabaseVersion text becomes an int through ToInt32, and a program version that ToVersion
    /// cannot parse becomes new Version() (0.0), so the out value is never null here.
    /// </summary>
    private void doGetMdbVersionInfos(out int currentDbVersion, out Version? currentProgramVersion)
    {
        using (var conn = new OleDbConnection(_dbi.ConnectionString!.ConnectionString))
        {
            conn.Open();

            using (var cmd = new OleDbCommand("SELECT [Value] FROM [Settings] WHERE [Name] = 'DatabaseVersion'",
                       conn))
            {
                var dbVersion = DBHelper.ReadFieldString(cmd.ExecuteScalar());

                using (var cmdProg =
                       new OleDbCommand("SELECT [Value] FROM [Settings] WHERE [Name] = 'ProgramVersion'", conn))
                {
                    var dbProgVersion = DBHelper.ReadFieldString(cmdProg.ExecuteScalar());

                    currentDbVersion = dbVersion.ToInt32();
                    currentProgramVersion = dbProgVersion.ToVersion() ?? new Version();
                }
            }
        }
    }

    /// <summary>
    /// The download delegate is invoked while the parameter object is built, before
    /// CheckPerformReadVersion runs, and its return value is passed on as the module path. Log
    /// lines from the reader get the prefix "[Core DB Version Checker] " and go to the same three
    /// sinks as traceAndLog.
    /// </summary>
    private void doGetOutOfProcessMdbVersionInfos(out int currentDbVersion, out Version? currentProgramVersion)
    {
        var result = CoreMdbVersionReaderProcessCommunication.CheckPerformReadVersion(
            new CoreMdbVersionReaderInputParameter
            {
                MdbFilePath = _dbi.DatabaseFilePath.FullName,
                LogFolderLocation = getLogFolderLocation(),
                LogAction = text =>
                {
                    var adjusted = "[Core DB Version Checker] " + text;

                    Ralvenor.VoyagerLibrary.Logging.LogCentral.SafeLogInfo(adjusted);

                    Trace.TraceInformation(adjusted);

                    _input.LogAction?.Invoke(adjusted);
                },
                ExternalUpgradeFilePath = _input.CheckNeedDownload32BitMdbVersionReaderModule?.Invoke()
            });

        currentDbVersion = result.DatabaseVersion;
        currentProgramVersion = result.ProgramVersion.ToVersion() ?? new Version();
    }

    /// <summary>
    /// Returns an empty string rather than the configured path when SafeDirectoryExists reports the
    /// folder as missing, so the reader never receives a path to a folder that does not exist.
    /// </summary>
    public string? getLogFolderLocation()
    {
        if (!ZspSafeFileOperations.SafeDirectoryExists(_input.LogFolderLocation))
            return string.Empty;

        return _input.LogFolderLocation;
    }

    /// <summary>
    /// Same two queries as the MDB reader. The connection string first passes through
    /// CheckAddSqlServerTrustServerCertificate before it is opened.
    /// </summary>
    private void doGetSqlServerVersionInfos(out int currentDbVersion, out Version? currentProgramVersion)
    {
        using (var conn = new SqlConnection(_dbi.ConnectionString!.CheckAddSqlServerTrustServerCertificate().ConnectionString))
        {
            conn.Open();
            using (var cmd = new SqlCommand("SELECT [Value] FROM [Settings] WHERE [Name] = 'DatabaseVersion'",
                       conn))
            {
                var dbVersion = DBHelper.ReadFieldString(cmd.ExecuteScalar());

                using (var cmdProg =
                       new SqlCommand("SELECT [Value] FROM [Settings] WHERE [Name] = 'ProgramVersion'", conn))
                {
                    var dbProgVersion = DBHelper.ReadFieldString(cmdProg.ExecuteScalar());

                    currentDbVersion = dbVersion.ToInt32();
                    currentProgramVersion = dbProgVersion.ToVersion() ?? new Version();
                }
            }
        }
    }

    /// <summary>
    /// Order matters here: CheckConvertToVistaDBLatest runs on the project's effective directory
    /// first, with its out value discarded, and falls back to an empty DirectoryInfo when that
    /// directory is null. Next the project's content.vdbx is closed by path, and only then is the
    /// connection opened.
    /// </summary>
    private void doGetVistaDBVersionInfos(out int currentDbVersion, out Version? currentProgramVersion)
    {
        VistaDBConvertHelper.CheckConvertToVistaDBLatest(
            new ZspFileOrDirectoryInfo(_input.ProjectBaseFolderPath).EffectiveDirectory ??
            new DirectoryInfo(""), out _);

        VistaDBHelper.CloseVistaDB(new ZspFileOrDirectoryInfo(_input.ProjectBaseFolderPath).EffectiveDirectory
            .CombineFile("content.vdbx")?.FullName);

        using (var conn = new VistaDBConnection(_dbi.ConnectionString!.ConnectionString))
        {
            conn.Open();

            using (var cmd = new VistaDBCommand("SELECT [Value] FROM [Settings] WHERE [Name] = 'DatabaseVersion'",
                       conn))
            {
                var dbVersion = DBHelper.ReadFieldString(cmd.ExecuteScalar());

                using (var cmdProg =
                       new VistaDBCommand("SELECT [Value] FROM [Settings] WHERE [Name] = 'ProgramVersion'", conn))
                {
                    var dbProgVersion = DBHelper.ReadFieldString(cmdProg.ExecuteScalar());

                    currentDbVersion = dbVersion.ToInt32();
                    currentProgramVersion = dbProgVersion.ToVersion() ?? new Version();
                }
            }
        }
    }

    private void doGetSqlCeVersionInfos(out int currentDbVersion, out Version? currentProgramVersion)
    {
        var connectionString = _dbi.ConnectionString?.ConnectionString;
        // Fails before any retry when no connection string can be found, so a missing string is
        // not retried as a sharing violation.
        if (string.IsNullOrWhiteSpace(connectionString))
            throw new Exception("Es konnte kein gültiger SQL-CE-Connection-String ermittelt werden.");

        // Locals are needed because C# lambdas cannot capture out parameters. The retry helper
        // either lets the action finish or throws, so these defaults are never returned unchanged.
        var _currentDbVersion = 0;
        var _currentProgramVersion = new Version();

        executeWithSqlCeShareRetry(() =>
        {
            using (var conn = new SqlCeConnection(connectionString))
            {
                conn.Open();

                using (var cmd = new SqlCeCommand(
                           "SELECT [Value] FROM [Settings] WHERE [Name] = 'DatabaseVersion'",
                           conn))
                {
                    var dbVersion = DBHelper.ReadFieldString(cmd.ExecuteScalar());

                    using (var cmdProg =
                           new SqlCeCommand("SELECT [Value] FROM [Settings] WHERE [Name] = 'ProgramVersion'",
                               conn))
                    {
                        var dbProgVersion = DBHelper.ReadFieldString(cmdProg.ExecuteScalar());

                        _currentDbVersion = dbVersion.ToInt32();
                        _currentProgramVersion = dbProgVersion.ToVersion() ?? new Version();
                    }
                }
            }
        });

        currentDbVersion = _currentDbVersion;
        currentProgramVersion = _currentProgramVersion;
    }

    /// <summary>
    /// Up to 10 attempts. After a sharing violation on attempt n it waits 200*n ms, so the nine
    /// waits are 200, 400, ..., 1800 ms, 9000 ms in total. Any other SqlCeException, and a sharing
    /// violation on the tenth attempt, escape because the filter is false.
    /// </summary>
    private void executeWithSqlCeShareRetry(Action action)
    {
        const int maxAttempts = 10;

        for (var attempt = 1; attempt <= maxAttempts; attempt++)
        {
            try
            {
                action();
                return;
            }
            catch (SqlCeException exception) when (isFileShareViolation(exception) && attempt < maxAttempts)
            {
                var delay = TimeSpan.FromMilliseconds(200 * attempt);

                traceAndLog($"[Core DB Version Checker] Dateifreigabeverletzung beim Öffnen der SQL-CE-Datenbank (Versuch {attempt}/{maxAttempts - 1}). Warte {delay.TotalMilliseconds:0} ms und versuche erneut. {exception.Message}");

                Thread.Sleep(delay);
            }
        }
    }

    private static bool isFileShareViolation(SqlCeException exception)
    {
        // The CE engine returns the same native error code even for localized messages, so prefer
        // the native error code over message matching.
        if (exception.NativeError == 25035)
            return true;

        // When the native code does not match, the message is checked for the German or the
        // English wording, case-insensitively, and a null message counts as empty.
        var message = exception.Message ?? string.Empty;
        return message.Contains("Dateifreigabeverletzung", StringComparison.OrdinalIgnoreCase)
               || message.Contains("File sharing violation", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Holds the values CheckGetVersion returns; CurrentProgramVersion is null only in the fixed
    /// MDB fallback.
    /// </summary>
    public sealed class CoreDatabaseVersionCheckerInfo
    {
        public bool IsLegacyDatabase { get; set; }
        public int CurrentDbVersion { get; set; }
        public Version? CurrentProgramVersion { get; set; }
    }
}
