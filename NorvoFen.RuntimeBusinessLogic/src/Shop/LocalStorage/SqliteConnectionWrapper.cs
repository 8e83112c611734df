/*
 * Lets callers share one SQLite connection whose Dispose leaves it open. Use of that connection is
 * serialized by a lock object that holds a monitor lock for its lifetime.
 */
using System;
using SQLite;
using ZetaAsync;

namespace NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage
{
    public class SQLiteConnectionWrapper : IDisposable
    {
        public SQLiteConnectionWrapper(SQLiteConnection conn)
        {
            Conn = conn;
        }

        public SQLiteConnection Conn { get; private set; }

        /// <summary>
        /// Only Dispose SQLiteConnection instance. Dispose the SQLiteConnectionWrapper instance do nothing.
        /// </summary>
        public void InnerOnlyDispose()
        {
            // Conn is cleared before disposing, so later readers see null rather than a closed
            // connection.
            var old = Conn;
            Conn = null;
            old?.Dispose();
        }

        /// <summary>
        /// Do nothing
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SQLiteConnectionWrapperLock : IDisposable
    {
        private readonly Object _temp;
        private readonly SQLiteConnectionWrapper _conn;

        public SQLiteConnection Conn => _conn.Conn;

        /// <summary>
        /// The lock from ShopConnectionPoolGuard is entered here and held until Dispose, which must
        /// run on the creating thread, otherwise Monitor.Exit throws a
        /// SynchronizationLockException.
        /// </summary>
        public SQLiteConnectionWrapperLock(SQLiteConnectionWrapper conn)
        {
            _temp = ShopConnectionPoolGuard.GetLock();
            System.Threading.Monitor.Enter(_temp);
            _conn = conn;
        }

        public void Dispose()
        {
            System.Threading.Monitor.Exit(_temp);
        }
    }
}
