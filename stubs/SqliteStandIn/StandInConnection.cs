// Stand-in: the connection part that the SQL Server Compact and VistaDB stand-ins share; it opens their database file with SQLite.

using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using SqliteStandIn;

#if VISTADB
namespace VistaDB.Provider
#else
namespace System.Data.SqlServerCe
#endif
{
    public abstract class StandInConnection : DbConnection
    {
        private string _connectionString = "";
        internal SqliteConnection Inner;
        internal SqliteTransaction Transaction;

        protected StandInConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get => _connectionString;
            set => _connectionString = value ?? "";
        }

        /// <summary>The database file that the connection string names.</summary>
        public override string DataSource => FilePath(_connectionString);

        protected abstract string FilePath(string connectionString);
        protected abstract bool IsReadOnly(string connectionString);
        internal abstract Exception Wrap(SqliteException exception);

        public override string Database => "";
        public override string ServerVersion => Inner?.ServerVersion ?? "";
        public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;

        public override void Open()
        {
            if (State == ConnectionState.Open) return;
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = DataSource,
                Mode = IsReadOnly(_connectionString) ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWrite,
                Pooling = false
            };
            var inner = new SqliteConnection(builder.ToString());
            try
            {
                inner.Open();
                SqliteFiles.Run(inner, SqliteFiles.JournalInMemory);
            }
            catch (SqliteException e)
            {
                inner.Dispose();
                throw Wrap(e);
            }
            Inner = inner;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (Inner == null) return;
            Inner.Dispose();
            Inner = null;
            Transaction = null;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (Inner == null) throw new InvalidOperationException("BeginTransaction requires an open connection.");
            Transaction = Inner.BeginTransaction();
            return new StandInTransaction(this, Transaction, isolationLevel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection _connection;
        private readonly SqliteTransaction _inner;

        internal StandInTransaction(StandInConnection connection, SqliteTransaction inner, IsolationLevel isolationLevel)
        {
            _connection = connection;
            _inner = inner;
            IsolationLevel = isolationLevel;
        }

        public override IsolationLevel IsolationLevel { get; }
        protected override DbConnection DbConnection => _connection;

        public override void Commit()
        {
            _inner.Commit();
            End();
        }

        public override void Rollback()
        {
            _inner.Rollback();
            End();
        }

        private void End()
        {
            if (_connection.Transaction == _inner) _connection.Transaction = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
                End();
            }
            base.Dispose(disposing);
        }
    }
}
