/*
 * Each instance wraps one SQL Server Compact connection, opens it during construction and joins a
 * static registry, so that every connection to a database can be closed or reopened together. The
 * static methods take TypeLock and walk a copy of the registry, calling each instance's Close or
 * Open, which then take the instance's own lock; wherever both locks are needed, TypeLock comes
 * first. Consumers reach the connection through IExternalConnectionProvider, which reopens it on
 * demand and hands out the same lock object for them to synchronize on. Disposal removes the
 * instance from the registry and disposes the connection, and flush failures the connection
 * reports are logged.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Properties;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage
{
    [DebuggerDisplay("Connection = {" + nameof(_connection) + "." + nameof(_connection.ConnectionString) + "}")]
    public sealed class ConnectionPoolGuardingSqlCeConnection : IExternalConnectionProvider, IDisposable, IDumpable
    {
        /// <summary>
        /// Kept apart from _connection so that openConnectionInternal can rebuild the connection
        /// and the static methods can still match on it when _connection is null.
        /// </summary>
        private readonly SmartConnectionString _connectionString;
        private SqlCeConnection _connection;
        /// <summary>
        /// Guards _connection, and GetLockObject hands out this same object, so consumers that lock
        /// on it are serialized with Close, Open and disposal here.
        /// </summary>
        private readonly object _thisLock = new object();

        private static readonly Lock TypeLock = new Lock();
        /// <summary>
        /// Holds every instance whose constructor completed and that has not been disposed, and is
        /// guarded by TypeLock; its strong references keep registered instances from being
        /// finalized.
        /// </summary>
        private static readonly List<ConnectionPoolGuardingSqlCeConnection> All = new List<ConnectionPoolGuardingSqlCeConnection>();

        public ConnectionPoolGuardingSqlCeConnection(SmartConnectionString connectionString)
        {
            using (TypeLock.EnterScope())
            {
                _connectionString = connectionString;
                _connection = new SqlCeConnection(connectionString.ConnectionString);
                _connection.FlushFailure += connection_FlushFailure;
                // The connection is opened before registration, so if Open throws the instance
                // never enters All.
                _connection.Open();

                All.Add(this);

                LogAndTraceHelper.LogInfo("[CPGC SQL CE] Constructing connection pool guarding connection:");
                LogAndTraceHelper.LogInfo(Dump(1, deep: false));
            }
        }

        /// <summary>
        /// This is an explicit interface implementation, so callers must cast to IDisposable, as
        /// SafeCloseFully does; suppressing finalization afterwards keeps doDispose from running
        /// again from the finalizer.
        /// </summary>
        void IDisposable.Dispose()
        {
            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Disposing connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, deep: false));

            doDispose(isDisposing: true);

            GC.SuppressFinalize(this);
        }

        public string Dump()
        {
            return Dump(0, deep: false);
        }

        /// <summary>
        /// Reads the connection, its string and its state under the instance lock, then the
        /// registry count under TypeLock; the constructor calls it while TypeLock is already held.
        /// </summary>
        public string Dump(int indentLevel, bool deep)
        {
            var dump = new DumpBuilder(indentLevel, deep, GetType());

            if (_thisLock != null)
            {
                lock (_thisLock)
                {
                    if (_connection == null)
                    {
                        dump.AddLine("Connection", "(null)");
                    }
                    else
                    {
                        dump.AddLine("Connection", _connection);
                        dump.AddLine("ConnectionString", _connection.ConnectionString);
                        dump.AddLine("ConnectionState", _connection.State);
                    }
                }
            }

            using (TypeLock.EnterScope())
            {
                dump.AddLine("Static all count", All.Count);
            }

            return dump.ToString();
        }

        /// <summary>
        /// Returns the open connection, reopening or recreating it first if needed, and logs any
        /// failure and turns it into null, so callers must check the result.
        /// </summary>
        IDbConnection IExternalConnectionProvider.GetConnection()
        {
            try
            {
                return ensureOpenConnection();
            }
            catch (Exception ex)
            {
                LogAndTraceHelper.LogWarn(ex, "[CPGC SQL CE] Failed to retrieve pooled connection.");
                return null;
            }
        }

        object IExternalConnectionProvider.GetLockObject()
        {
            return _thisLock;
        }

        /// <summary>
        /// The instances are closed but stay in All, so OpenAll or the next GetConnection can
        /// reopen them; the collection runs only after TypeLock is released.
        /// </summary>
        public static void CloseAll()
        {
            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Closing all.");

            using (TypeLock.EnterScope())
            {
                foreach (ConnectionPoolGuardingSqlCeConnection c in All.ToArray())
                {
                    c.Close();
                }
            }

            GCHelper.SafeSimpleCollect(GCHelper.GCOptions.Sync);
        }

        public static void OpenAll()
        {
            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Opening all.");

            using (TypeLock.EnterScope())
            {
                foreach (ConnectionPoolGuardingSqlCeConnection c in All.ToArray())
                {
                    // Only instances whose data source file currently exists are reopened, so a
                    // removed file leaves that instance closed instead of letting Open throw out
                    // of the loop and skip the rest.
                    if (ZspSafeFileOperations.SafeFileExists(c._connection?.DataSource))
                    {
                        c.Open();
                    }
                }
            }
        }

        public static void CloseAllSimilar(SmartConnectionString connectionString)
        {
            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Closing all similar to '" + connectionString?.ConnectionString + "'.");

            using (TypeLock.EnterScope())
            {
                foreach (ConnectionPoolGuardingSqlCeConnection c in All.ToArray())
                {
                    // Matching is on the whole connection string text through EqualsNoCase, so
                    // strings that name the same file with different options count as different,
                    // and a null string on either side never matches; CloseAllForDatabaseFile
                    // matches by file instead.
                    if (c._connectionString.ConnectionString != null && connectionString?.ConnectionString != null && c._connectionString.ConnectionString.EqualsNoCase(connectionString.ConnectionString))
                    {
                        c.Close();
                    }
                }
            }

            GCHelper.SafeSimpleCollect(GCHelper.GCOptions.Sync);
        }

        [CanBeNull]
        private static string tryGetDataSourceFromConnectionString(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return null;
            }

            try
            {
                var builder = new SqlCeConnectionStringBuilder(connectionString);

                return builder.DataSource;
            }
            catch
            {
                return null;
            }
        }

        [NotNull]
        private static string normalizeDatabaseFilePath([CanBeNull] string databaseFilePath)
        {
            if (string.IsNullOrWhiteSpace(databaseFilePath))
            {
                return string.Empty;
            }

            try
            {
                return Path.GetFullPath(databaseFilePath);
            }
            catch
            {
                return databaseFilePath;
            }
        }

        /// <summary>
        /// Closes every registered instance whose database file is the given one, whatever the rest
        /// of its connection string says. Example: a target of 'C:\Data\..\Data\site.sdf'
        /// normalizes to 'C:\Data\site.sdf' and matches a guard whose data source is
        /// 'c:\data\site.sdf', because the comparison ignores case.
        /// </summary>
        public static void CloseAllForDatabaseFile(string databaseFilePath)
        {
            if (string.IsNullOrWhiteSpace(databaseFilePath))
            {
                return;
            }

            string normalizedTargetPath = normalizeDatabaseFilePath(databaseFilePath);

            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Closing all for database file '" + normalizedTargetPath + "'.");

            using (TypeLock.EnterScope())
            {
                foreach (ConnectionPoolGuardingSqlCeConnection connectionGuard in All.ToArray())
                {
                    string dataSource = connectionGuard._connection?.DataSource;

                    // When the live connection is null or reports no data source, the stored
                    // connection string is parsed instead.
                    if (string.IsNullOrWhiteSpace(dataSource))
                    {
                        dataSource = tryGetDataSourceFromConnectionString(connectionGuard._connectionString.ConnectionString);
                    }

                    // A guard whose data source cannot be resolved from either place is skipped
                    // and stays open.
                    if (!string.IsNullOrWhiteSpace(dataSource))
                    {
                        string normalizedDataSource = normalizeDatabaseFilePath(dataSource);

                        if (string.Equals(normalizedTargetPath, normalizedDataSource, StringComparison.OrdinalIgnoreCase))
                        {
                            connectionGuard.Close();
                        }
                    }
                }
            }

            GCHelper.SafeSimpleCollect(GCHelper.GCOptions.Sync);
        }

        public static void OpenAllSimilar(SmartConnectionString connectionString)
        {
            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Opening all similar to '" + connectionString?.ConnectionString + "'.");

            // No file-existence check is made here, unlike OpenAll, so an exception from Open
            // leaves the loop.
            if (connectionString != null)
            {
                using (TypeLock.EnterScope())
                {
                    foreach (ConnectionPoolGuardingSqlCeConnection c in All.ToArray())
                    {
                        if (c._connectionString.ConnectionString.EqualsNoCase(connectionString.ConnectionString))
                        {
                            c.Open();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the caller's reference to null. The guard is disposed whatever isDisposing says, as
        /// nothing else disposes it and All keeps its finalizer from running.
        /// </summary>
        public static void SafeCloseFully(ref ConnectionPoolGuardingSqlCeConnection connectionPoolGuard, bool isDisposing)
        {
            // A null reference is a no-op; otherwise Close runs under the instance lock before
            // Dispose removes the guard from All and drops its connection.
            if (connectionPoolGuard != null)
            {
                connectionPoolGuard.Close();

                ((IDisposable) connectionPoolGuard).Dispose();

                connectionPoolGuard = null;

                GCHelper.SafeSimpleCollect(GCHelper.GCOptions.Sync);
            }
        }

        /// <summary>
        /// Passes false, so that doDispose logs a failed registry removal instead of throwing and
        /// leaves the connection object alone.
        /// </summary>
        ~ConnectionPoolGuardingSqlCeConnection()
        {
            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Destructing connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, deep: false));

            doDispose(isDisposing: false);
        }

        /// <summary>
        /// The static OpenAll methods call this while TypeLock is held, which keeps the lock order
        /// TypeLock first, then the instance lock.
        /// </summary>
        private void Open()
        {
            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Opening connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, deep: false));

            if (_thisLock != null)
            {
                lock (_thisLock)
                {
                    openConnectionInternal();
                }
            }
        }

        private void Close()
        {
            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Closing connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, deep: false));

            if (_thisLock != null)
            {
                lock (_thisLock)
                {
                    // Tests the Open bit rather than equality, so any state with Open set is
                    // closed; a null connection, as disposal leaves it, is skipped.
                    if (_connection != null && _connection.State.HasFlag(ConnectionState.Open))
                    {
                        try
                        {
                            LogAndTraceHelper.LogInfo("[CPGC SQL CE] Closing real underlying connection.");
                            _connection.Close();
                        }
                        catch (InvalidOperationException)
                        {
                            // a connection doesn't need to be open
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs each SqlCeError with its HResult, and logs nothing for a null or empty collection.
        /// </summary>
        private static void LogSqlCeFlushFailureErrors(SqlCeFlushFailureEventArgs e)
        {
            SqlCeErrorCollection errors = e.Errors;

            if (errors is { Count: > 0 })
            {
                foreach (SqlCeError error in e.Errors)
                {
                    LogAndTraceHelper.LogError($"[CPGC SQL CE] Flush failure detail (HResult={error.HResult}): {error.Message}");
                }
            }
        }

        /// <summary>
        /// Attached to every SqlCeConnection created here; the file details are added only when
        /// durability logging is on and the connection still names a data source.
        /// </summary>
        private void connection_FlushFailure(object sender, SqlCeFlushFailureEventArgs e)
        {
            LogAndTraceHelper.LogError(string.IsNullOrEmpty(e.Message) ? "[CPGC SQL CE] Flush failure reported without message." : "[CPGC SQL CE] Flush failure: " + e.Message);

            if (SqlCeHelper.DurabilityLoggingEnabled)
            {
                string dataSource = _connection?.DataSource;

                if (!string.IsNullOrWhiteSpace(dataSource))
                {
                    LogAndTraceHelper.LogError("[CPGC SQL CE] Flush failure DataSource: '" + dataSource + "'.");
                    LogAndTraceHelper.LogError(SqlCeHelper.DumpDatabaseFileInfo(dataSource, "[CPGC SQL CE] "));
                }
            }

            LogSqlCeFlushFailureErrors(e);
        }

        /// <summary>
        /// Takes TypeLock and then the instance lock, the same order the static methods use, and
        /// TryRemoveFromAll enters TypeLock again while it is held. Example of a second call: the
        /// first call removed the guard and set _connection to null, so connectionString is null
        /// and the failed removal is neither thrown nor logged.
        /// </summary>
        private void doDispose(bool isDisposing)
        {
            LogAndTraceHelper.LogInfo("[CPGC SQL CE] DoDisposing connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, deep: false));

            if (_thisLock != null)
            {
                using (TypeLock.EnterScope())
                lock (_thisLock)
                {
                    string connectionString = _connection?.ConnectionString;

                    if (!TryRemoveFromAll(this) && !string.IsNullOrEmpty(connectionString))
                    {
                        string message = string.Format(Resources.FailedToRemoveGuard, connectionString);

                        if (isDisposing)
                        {
                            // Only an explicit dispose throws, because an exception escaping a
                            // finalizer would end the process.
                            throw new ZpRuntimeBusinessLogicException(message);
                        }

                        LogAndTraceHelper.LogError("[CPGC SQL CE] " + message);
                    }

                    if (_connection != null)
                    {
                        // Unhooked and disposed only on explicit dispose; in the finalizer the connection may
                        // already be finalized, so it is just dropped.
                        if (isDisposing)
                        {
                            _connection.FlushFailure -= connection_FlushFailure;
                            _connection.Dispose();
                        }
                        _connection = null;
                    }
                }
            }
        }

        private static bool TryRemoveFromAll(ConnectionPoolGuardingSqlCeConnection connection)
        {
            using (TypeLock.EnterScope())
            {
                return All.Remove(connection);
            }
        }

        /// <summary>
        /// The lock covers opening and returning, but the caller uses the returned connection after
        /// the lock is released unless it also locks the object from GetLockObject.
        /// </summary>
        private SqlCeConnection ensureOpenConnection()
        {
            lock (_thisLock)
            {
                openConnectionInternal();
                return _connection;
            }
        }

        private void openConnectionInternal()
        {
            // Recreates the connection, together with its flush handler, once disposal has set it
            // to null; otherwise the existing connection is reused.
            if (_connection == null)
            {
                _connection = new SqlCeConnection(_connectionString.ConnectionString);
                _connection.FlushFailure += connection_FlushFailure;
            }

            if (!_connection.State.HasFlag(ConnectionState.Open))
            {
                LogAndTraceHelper.LogInfo("[CPGC SQL CE] Ensuring pooled connection is open.");
                _connection.Open();
            }
        }
    }
}
