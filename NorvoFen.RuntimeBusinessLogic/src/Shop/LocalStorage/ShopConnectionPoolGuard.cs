/*
 * Keeps one SQLite connection per managed thread for each shop database guard. It also tracks the
 * registered guards in a static list so they can be closed or reopened together. Connections are
 * opened the first time Conn is read on a thread and stay in a dictionary keyed by thread ID until
 * Close, CloseAll or disposal releases them through InnerOnlyDispose. One static lock guards both
 * the per-instance dictionary and the static list. Monitor locks are reentrant, so the logging
 * calls to Dump inside locked sections can take that lock again without deadlocking.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;

namespace NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage
{
    /// <summary>
    /// Ensures, that database connection stays open, due to SQLite-Net's flaw not to cache schema correctly on closed database connections.
    /// See https://github.com/praeclarum/sqlite-net/issues/740
    /// </summary>
    public sealed class ShopConnectionPoolGuard : IDisposable, IDumpable
    {
        /// <summary>
        /// Static, so this lock serializes connection creation, closing and disposal across every
        /// guard, not just within one instance.
        /// </summary>
        private static readonly object TypeLock = new();

        public static object GetLock()
        {
            return TypeLock;
        }

        /// <summary>
        /// Short-circuits on a null path, so Conn is not read for a guard built with the online
        /// shop off. Otherwise reading Conn opens and stores a connection for the calling thread if
        /// none exists yet.
        /// </summary>
        public bool IsEmpty() => _dbFilePath is null || Conn is null;

        private readonly FileInfo? _dbFilePath;
        /// <summary>
        /// Maps a managed thread ID to that thread's connection; an entry lives from first use on
        /// that thread until the next Close or dispose.
        /// </summary>
        private readonly Dictionary<int, SQLiteConnectionWrapper> _connections = new();

        private static readonly List<ShopConnectionPoolGuard> All = new List<ShopConnectionPoolGuard>();

        public ShopConnectionPoolGuard(ShopContext context)
        {
            ShopSettingsController controller = new ShopSettingsController(context);
            // With the online shop off, the guard keeps a null path and never joins All, so
            // IsEmpty reports true.
            if (!controller.WantOnlineShop) { return; }

            lock (TypeLock)
            {
                _dbFilePath = new ShopLocalStorageController(context).GetDbFilePath();

                All.Add(this);

                LogAndTraceHelper.LogInfo("[SCPGC] Constructing connection pool guarding connection:");
                LogAndTraceHelper.LogInfo(Dump(1, false));
            }
        }

        /// <summary>
        /// The core connection field.
        /// </summary>
        public SQLiteConnectionWrapper? Conn => checkGetConnectionForCurrentThread(false);

        /// <summary>
        /// With allowNullReturn true, it only looks up the current thread's connection and never
        /// opens one; Dump relies on this. With false, it reuses a stored connection or opens,
        /// stores and schema-primes a new one.
        /// </summary>
        private SQLiteConnectionWrapper? checkGetConnectionForCurrentThread(bool allowNullReturn)
        {
            int managedThreadId = Thread.CurrentThread.ManagedThreadId;

            lock (TypeLock)
            {
                if (!_connections.TryGetValue(managedThreadId, out SQLiteConnectionWrapper? connection))
                {
                    if (allowNullReturn)
                    {
                        return null;
                    }
                }

                if (connection != null || allowNullReturn) { return connection; }

                // The sqlite_master count that follows discards its result; running it makes the
                // new connection read the schema before first use.
                connection = ShopLocalStorageController.CoreGetDbConnection(_dbFilePath!);
                _connections[managedThreadId] = connection;

                LogAndTraceHelper.LogInfo($"[SCPGC] Constructing connection for thread ID „{managedThreadId}“ guarding connection:");
                LogAndTraceHelper.LogInfo(Dump(1, false));

                // Force schema reload
                connection.Conn?.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master");
                return connection;
            }
        }

        /// <summary>
        /// Implemented explicitly, so it is reached through an IDisposable reference, as SafeClose
        /// does. Suppressing finalization afterwards keeps the finalizer from running doDispose
        /// again.
        /// </summary>
        void IDisposable.Dispose()
        {
            LogAndTraceHelper.LogInfo("[SCPGC] Disposing connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, false));

            doDispose(true);
            GC.SuppressFinalize(this);
        }

        ~ShopConnectionPoolGuard()
        {
            LogAndTraceHelper.LogInfo("[SCPGC] Destructing connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, false));

            doDispose(false);
        }

        public string Dump()
        {
            return Dump(0, false);
        }

        public string Dump(int indentLevel, bool deep)
        {
            DumpBuilder db = new DumpBuilder(indentLevel, deep, GetType());
            lock (TypeLock)
            {
                SQLiteConnectionWrapper? myConnection = checkGetConnectionForCurrentThread(true);
                if (myConnection is null)
                {
                    db.AddLine("Connection", "(null)");
                }
                else
                {
                    db.AddLine("Connection", myConnection);
                    db.AddLine("DatabasePath", myConnection.Conn?.DatabasePath);
                }

                db.AddLine("Static all count", All.Count);
            }

            return db.ToString();
        }

        /// <summary>
        /// Dispose and the finalizer both end here: the guard leaves All, and every thread's
        /// connection is released, not only the caller's.
        /// </summary>
        private void doDispose(bool isDisposing)
        {
            LogAndTraceHelper.LogInfo("[SCPGC] DoDisposing connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, false));

            lock (TypeLock)
            {
                // A guard missing from All is an error only while it still holds connections; one
                // holding none passes silently.
                if (!All.Remove(this) && _connections.Any())
                {
                    throw new ZpRuntimeBusinessLogicException(string.Format(Resources.FailedToRemoveGuard, _dbFilePath?.FullName));
                }

                foreach ((_, SQLiteConnectionWrapper connection) in _connections)
                {
                    connection.InnerOnlyDispose();
                }

                _connections.Clear();
            }
        }

        private void Open()
        {
            LogAndTraceHelper.LogInfo("[SCPGC] Opening connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, false));

            lock (TypeLock)
            {
                Close();
            }
        }

        /// <summary>
        /// Releases every thread's connection but keeps the guard registered, so a later Conn read
        /// opens a fresh connection.
        /// </summary>
        private void Close()
        {
            LogAndTraceHelper.LogInfo("[SCPGC] Closing connection pool guarding connection:");
            LogAndTraceHelper.LogInfo(Dump(1, false));

            lock (TypeLock)
            {
                foreach ((_, SQLiteConnectionWrapper connection) in _connections)
                {
                    connection.InnerOnlyDispose();
                }

                _connections.Clear();
            }
        }

        public static void CloseAll()
        {
            LogAndTraceHelper.LogInfo("[SCPGC] Closing all connection pool guarding connections.");
            lock (TypeLock)
            {
                ShopConnectionPoolGuard[] array = All.ToArray();
                LogAndTraceHelper.LogInfo($"[SCPGC] About to close {array.Length} connections.");

                foreach (ShopConnectionPoolGuard a in array)
                {
                    a.Close();
                }

                LogAndTraceHelper.LogInfo($"[SCPGC] Finished closing {array.Length} connections.");

                GCHelper.SafeSimpleCollect();
            }

            LogAndTraceHelper.LogInfo("[SCPGC] Finnished closing all connection pool guarding connections.");
        }

        public static void OpenAll()
        {
            lock (TypeLock)
            {
                ShopConnectionPoolGuard[] array = All.ToArray();
                foreach (ShopConnectionPoolGuard a in array)
                {
                    a.Open();
                }
            }
        }
    }

    public static class ShopConnectionPoolGuardExtensions
    {
        /// <summary>
        /// Goes through IDisposable because Dispose is implemented explicitly; a null guard is
        /// skipped.
        /// </summary>
        public static void SafeClose(this ShopConnectionPoolGuard? guard, bool isDisposing)
        {
            ((IDisposable?)guard)?.Dispose();
        }
    }
}
