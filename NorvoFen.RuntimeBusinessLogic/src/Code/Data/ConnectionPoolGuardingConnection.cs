namespace NorvoFen.RuntimeBusinessLogic.Code.Data {
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Collections.Generic;
    using NorvoFen.RuntimeBusinessLogic.Properties;
    using Zeta.EnterpriseLibrary.Data;
    using Zeta.EnterpriseLibrary.Common;

    ///<summary>
    ///Wraps an OLE DB connection to an Access database and registers it in a static list
    ///upon creation, so that all created connections can be closed or reopened together.
    ///The connection is unregistered when it is disposed.
    ///</summary>
    [System.Diagnostics.DebuggerDisplay("Connection = {_connection.ConnectionString}")]
    public sealed class ConnectionPoolGuardingConnection : IDisposable, IDumpable {
        private OleDbConnection _connection;
        private readonly SmartConnectionString _connectionString;
        private static readonly object _typeLock = new object();
        private static readonly List<ConnectionPoolGuardingConnection> _all = new List<ConnectionPoolGuardingConnection>();

        /// <summary>
        /// Closes every registered connection but keeps them in the list, so OpenAll can reopen
        /// them later. Returns how many were visited, whether or not each was open.
        /// </summary>
        public static int CloseAll() {
            var count = 0;
            lock(_typeLock) {
                foreach(var instance in _all) {
                    instance.Close();
                    count++;
                }
                // The forced collection runs while the type lock is held, so constructors and
                // disposals on other threads wait until it finishes.
                GC.Collect();
            }
            return count;
        }

        /// <summary>
        /// Reopens every registered connection. Open skips connections already open and ones whose
        /// connection has been released, yet each is still counted.
        /// </summary>
        public static int OpenAll() {
            var count = 0;
            lock(_typeLock) {
                foreach(var instance in _all) {
                    instance.Open();
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Matches on the full connection string, ignoring case only. Two strings naming the same
        /// file with different spacing or key order are treated as different.
        /// </summary>
        public static int CloseAllSimilar(SmartConnectionString connectionString) {
            var count = 0;
            lock(_typeLock) {
                foreach(var instance in _all) {
                    if (String.Compare(instance._connectionString.ConnectionString, connectionString.ConnectionString, true) == 0) {
                        instance.Close();
                        count++;
                    }
                }
                GC.Collect();
            }
            return count;
        }

        /// <summary>
        /// Uses the same case-insensitive whole-string match as CloseAllSimilar. The count covers
        /// matches even if they were already open.
        /// </summary>
        public static int OpenAllSimilar(SmartConnectionString connectionString) {
            var count = 0;
            lock(_typeLock) {
                foreach(var instance in _all) {
                    if (String.Compare(instance._connectionString.ConnectionString, connectionString.ConnectionString, true) == 0) {
                        instance.Open();
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// The caller's reference is always set to null. Dispose is called whatever isDisposing
        /// says, as the static list keeps the instance's finalizer from running.
        /// </summary>
        public static void SafeCloseFully(ref ConnectionPoolGuardingConnection connectionPoolGuard, bool isDisposing) {
            if (connectionPoolGuard != null) {
                connectionPoolGuard.Close();
                connectionPoolGuard.Dispose();
                connectionPoolGuard = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Guards _connection for a single instance. Code that needs both locks takes _typeLock
        /// first, then this one, as doDispose and CloseAll do.
        /// </summary>
        private readonly object _thisLock = new object();

        /// <summary>
        /// Opens the connection at once and registers it under the type lock, so CloseAll never
        /// sees an instance that is only half built. If Open throws, the instance is never added.
        /// </summary>
        public ConnectionPoolGuardingConnection(SmartConnectionString connectionString) {
            lock(_typeLock) {
                _connectionString = connectionString;
                var connection = new OleDbConnection(connectionString.ConnectionString);
                // Beware.  It's intended that the connection is left open.
                connection.Open();
                _connection = connection;
                _all.Add(this);
                System.Diagnostics.Trace.WriteLine(String.Format("[CPGC] Constructing connection pool guarding connection:"));
                System.Diagnostics.Trace.WriteLine(this.Dump(1, false));
            }
        }

        /// <summary>
        /// Finalizer path. It unregisters through doDispose, which takes both locks and can throw
        /// if the instance is no longer listed while its connection is still set.
        /// </summary>
        ~ConnectionPoolGuardingConnection() {
            System.Diagnostics.Trace.WriteLine(String.Format("[CPGC] Destructing connection pool guarding connection:"));
            System.Diagnostics.Trace.WriteLine(this.Dump(1, false));
            doDispose(false);
        }

        public void Dispose() {
            System.Diagnostics.Trace.WriteLine(String.Format("[CPGC] Disposing connection pool guarding connection:"));
            System.Diagnostics.Trace.WriteLine(this.Dump(1, false));

            doDispose(true);
            GC.SuppressFinalize(this);
        }

        public void Open() {
            System.Diagnostics.Trace.WriteLine(String.Format("[CPGC] Opening connection pool guarding connection:"));
            System.Diagnostics.Trace.WriteLine(this.Dump(1, false));

            lock(_thisLock) {
                // State is tested as a bit flag. Only a connection that is not open is opened, so
                // calling this twice is harmless.
                if (_connection != null && ((_connection.State & ConnectionState.Open) == 0)) {
                    _connection.Open();
                }
            }
        }

        public void Close() {
            System.Diagnostics.Trace.WriteLine(String.Format("[CPGC] Closing connection pool guarding connection:"));
            System.Diagnostics.Trace.WriteLine(this.Dump(1, false));

            lock(_thisLock) {
                if (_connection != null && ((_connection.State & ConnectionState.Open) != 0)) {
                    try {
                        _connection.Close();
                    }
                    catch (InvalidOperationException) {
                        // Ignore this exception - probably simply no connection existing. No problem.
                    }
                }
            }
        }

        /// <summary>
        /// Removes this instance from the static list and, on Dispose, disposes the connection before
        /// dropping the reference. A second call is tolerated only because _connection is already null by then,
        /// which skips the throw.
        /// </summary>
        private void doDispose(bool isDisposing) {
            System.Diagnostics.Trace.WriteLine(String.Format("[CPGC] DoDisposing connection pool guarding connection:"));
            System.Diagnostics.Trace.WriteLine(this.Dump(1, false));

            lock(_typeLock) {
                lock(_thisLock) {
                    // Remove returns false when the instance was already removed. That counts as
                    // an error only while a connection is still attached.
                    if (!_all.Remove(this)) {
                        if (_connection != null) {
                            throw new Exception(String.Format(Resources.SR_ConnectionPoolGuardingConnection_DoDispose_FailedToRemoveAConnectionPoolGuardForTheConnectionString, _connection.ConnectionString));
                        }
                    }

                    if (_connection != null) {
                        if (isDisposing) {
                            _connection.Dispose();
                        }
                        _connection = null;
                    }
                }
            }
        }

        public string Dump() {
            return Dump(indentLevel: 0, deep: false);
        }

        /// <summary>
        /// Takes the instance lock and the type lock one after the other, never together, so it
        /// cannot deadlock against doDispose.
        /// </summary>
        public string Dump(int indentLevel, bool deep) {
            var x = new DumpBuilder(indentLevel, deep, GetType());
            lock(_thisLock) {
                if (_connection == null) {
                    x.AddLine("Connection", "(null)");
                } else {
                    x.AddLine("Connection",                 _connection);
                    x.AddLine("ConnectionString",           _connection.ConnectionString);
                    x.AddLine("ConnectionState",            _connection.State);
                }
            }
            lock(_typeLock) {
                x.AddLine("Static all count",               _all.Count);
            }
            return x.ToString();
        }
    }
}
