/*
 * Keeps an OleDb connection open for the life of each guard and registers every successfully
 * opened guard in a static list. Connections can then be closed and reopened in bulk, either all
 * at once or only those whose connection string matches, ignoring case. TypeLock guards the static
 * list and its membership, and each guard's own _thisLock guards its connection. A guard leaves
 * the list only through doDispose, which is reached from IDisposable.Dispose, SafeCloseFully or
 * the finalizer; until then the list keeps it referenced. Lifecycle steps write a dump to Trace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Data.OleDb;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage
{

    [DebuggerDisplay("Connection = {_connection.ConnectionString}")]
    public sealed class ConnectionPoolGuardingAccessMdbConnection : IDisposable, IDumpable
    {

        public ConnectionPoolGuardingAccessMdbConnection(SmartConnectionString connectionString)
        {
            // TypeLock is held throughout, so the guard is added to All only after its connection
            // has opened; if Open throws, the connection is disposed, the exception is rethrown
            // and the guard never enters the list.
            lock (TypeLock)
            {
                _connectionString = connectionString;
                _connection = new OleDbConnection(connectionString.ConnectionString);
                try
                {
                    _connection.Open();
                }
                catch
                {
                    _connection.Dispose();
                    _connection = null;
                    throw;
                }

                All.Add(this);
                Trace.WriteLine(string.Format("[CPGC] Constructing connection pool guarding connection:"));
                // Dump re-enters TypeLock on this thread, which Monitor allows, and the count it
                // reports already includes this guard.
                Trace.WriteLine(Dump(1, false));
            }
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            Trace.WriteLine(string.Format("[CPGC] Disposing connection pool guarding connection:"));
            Trace.WriteLine(Dump(1, false));

            // SuppressFinalize comes after doDispose, so the finalizer does not run doDispose a
            // second time.
            doDispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        #region IDumpable Members

        public string Dump()
        {
            return Dump(0, false);
        }

        /// <summary>
        /// Takes the instance lock and the type lock one after the other, never nested, so it can
        /// be called from paths that already hold either lock.
        /// </summary>
        public string Dump(int indentLevel, bool deep)
        {
            var db = new DumpBuilder(indentLevel, deep, GetType());

            lock (_thisLock)
            {
                if (_connection == null)
                {
                    db.AddLine("Connection", "(null)");
                }
                else
                {
                    db.AddLine("Connection", _connection);
                    db.AddLine("ConnectionString", _connection.ConnectionString);
                    db.AddLine("ConnectionState", _connection.State);
                }
            }

            lock (TypeLock)
            {
                db.AddLine("Static all count", All.Count);
            }

            return db.ToString();
        }

        #endregion

        /// <summary>
        /// Closes without removing anything: each guard stays in All with its connection object, so
        /// OpenAll can reopen the same set later; a full garbage collection is then forced while
        /// the lock is still held.
        /// </summary>
        public static void CloseAll()
        {
            lock (TypeLock)
            {
                foreach (var conn in All)
                {
                    conn.Close();
                }

                System.GC.Collect();
            }
        }

        public static void OpenAll()
        {
            lock (TypeLock)
            {
                foreach (var conn in All)
                {
                    conn.Open();
                }
            }
        }

        /// <summary>
        /// Only guards whose stored string equals the argument under ordinal case-insensitive
        /// comparison are closed; for example, Data Source=A.mdb matches data source=a.mdb, and a
        /// null argument or null stored string matches nothing.
        /// </summary>
        public static void CloseAllSimilar(SmartConnectionString connectionString)
        {
            lock (TypeLock)
            {
                foreach (var conn in All)
                {
                    if (conn != null &&
                        conn._connectionString != null && conn._connectionString.ConnectionString != null &&
                        connectionString != null && connectionString.ConnectionString != null &&
                        string.Compare(conn._connectionString.ConnectionString, connectionString.ConnectionString, StringComparison.OrdinalIgnoreCase) == 0
                    )
                    {
                        conn.Close();
                    }
                }

                System.GC.Collect();
            }
        }

        /// <summary>
        /// A null argument does nothing; otherwise each entry's stored string is compared with the
        /// same case-insensitive rule as in CloseAllSimilar.
        /// </summary>
        public static void OpenAllSimilar(SmartConnectionString connectionString)
        {
            if (connectionString != null)
            {
                lock (TypeLock)
                {
                    foreach (var conn in All)
                    {
                        if (string.Compare(conn._connectionString.ConnectionString, connectionString.ConnectionString, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            conn.Open();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes and disposes the guard, on a disposal path too, so it leaves the static list, then
        /// clears the caller's reference so it cannot be used again. Passing null does nothing.
        /// </summary>
        public static void SafeCloseFully(ref ConnectionPoolGuardingAccessMdbConnection connectionPoolGuard, bool isDisposing)
        {
            if (connectionPoolGuard != null)
            {
                connectionPoolGuard.Close();

                // Nothing else disposes the guard, and the static list keeps its finalizer from
                // running, so it is disposed whatever isDisposing says.
                ((IDisposable)connectionPoolGuard).Dispose();

                connectionPoolGuard = null;
                System.GC.Collect();
            }
        }

        ~ConnectionPoolGuardingAccessMdbConnection()
        {
            Trace.WriteLine(string.Format("[CPGC] Destructing connection pool guarding connection:"));
            Trace.WriteLine(Dump(1, false));

            doDispose(false);
        }

        /// <summary>
        /// Opens only if the Open bit of the flags-valued State is clear, so calling this on an
        /// open guard has no effect; a guard whose connection doDispose has dropped is skipped.
        /// </summary>
        private void Open()
        {
            Trace.WriteLine(string.Format("[CPGC] Opening connection pool guarding connection:"));
            Trace.WriteLine(Dump(1, false));

            lock (_thisLock)
            {
                if (_connection != null &&
                    (_connection.State & ConnectionState.Open) == 0
                )
                {
                    _connection.Open();
                }
            }
        }

        /// <summary>
        /// Closes only when the Open bit is set; an InvalidOperationException from Close is
        /// swallowed, so a bulk close continues past one failing connection.
        /// </summary>
        private void Close()
        {
            Trace.WriteLine(string.Format("[CPGC] Closing connection pool guarding connection:"));
            Trace.WriteLine(Dump(1, false));

            lock (_thisLock)
            {
                if (_connection != null &&
                    (_connection.State & ConnectionState.Open) != 0
                )
                {
                    try
                    {
                        _connection.Close();
                    }
                    catch (InvalidOperationException) { }
                }
            }
        }

        /// <summary>
        /// Guards All and the list count that Dump reads; wherever both locks are held, it is taken
        /// before _thisLock.
        /// </summary>
        private static readonly object TypeLock = new object();

        private void doDispose(bool isDisposing)
        {
            Trace.WriteLine(string.Format("[CPGC] DoDisposing connection pool guarding connection:"));
            Trace.WriteLine(Dump(1, false));

            // Lock order here is the type lock, then the instance lock. Any other path that takes
            // both must follow the same order.
            lock (TypeLock)
            lock (_thisLock)
            {
                // Monitor.Enter re-enters the TypeLock that the lock statement already holds;
                // lockTaken makes the finally block exit only an entry that succeeded, and the
                // outer lock statement releases its own hold.
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(TypeLock, ref lockTaken);

                    // A second doDispose finds the guard already gone and the connection already
                    // null, so it returns quietly; a guard that is missing from the list while
                    // still holding a connection is reported with an exception.
                    if (!All.Remove(this) && _connection != null)
                    {
                        throw new Exception(string.Format(NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources.SR_ConnectionPoolGuardingConnection_DoDispose_FailedToRemoveAConnectionPoolGuardForTheConnectionString, _connection.ConnectionString));
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(TypeLock);
                    }
                }

                if (_connection != null)
                {
                    // Only the reference is dropped here; from then on Open and Close skip this
                    // guard and Dump shows (null).
                    _connection = null;
                }
            }
        }

        /// <summary>
        /// Kept for the similarity comparisons, which read this string rather than the live
        /// connection.
        /// </summary>
        private readonly SmartConnectionString _connectionString;
        private OleDbConnection _connection;

        /// <summary>
        /// Guards _connection and its state changes for this guard only.
        /// </summary>
        private readonly object _thisLock = new object();
        /// <summary>
        /// Holds a strong reference to each live guard, keeping it reachable until doDispose
        /// removes it.
        /// </summary>
        private static readonly List<ConnectionPoolGuardingAccessMdbConnection> All = new List<ConnectionPoolGuardingAccessMdbConnection>();
    }

}
