// Stand-in: the command part that the SQL Server Compact and VistaDB stand-ins share; it translates the project's SQL
// (SqlTranslator) and runs it on the connection's SQLite file.

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.Sqlite;
using SqliteStandIn;

#if VISTADB
namespace VistaDB.Provider
#else
namespace System.Data.SqlServerCe
#endif
{
    public abstract class StandInCommand : DbCommand, ICloneable
    {
        private readonly ParameterList _parameters = new ParameterList();

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.Both;
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => _parameters;
        protected override DbTransaction DbTransaction { get; set; }

        protected abstract StandInCommand CreateEmpty();

        public object Clone()
        {
            StandInCommand clone = CreateEmpty();
            clone.CommandText = CommandText;
            clone.CommandTimeout = CommandTimeout;
            clone.CommandType = CommandType;
            clone.UpdatedRowSource = UpdatedRowSource;
            clone.DbConnection = DbConnection;
            clone.DbTransaction = DbTransaction;
            foreach (StandInParameter parameter in _parameters)
                clone.Parameters.Add(parameter.Clone());
            return clone;
        }

        public override void Cancel() { }
        public override void Prepare() { }

        public override int ExecuteNonQuery() => Execute(c => c.ExecuteNonQuery());

        public override object ExecuteScalar() =>
            Execute(c =>
            {
                using (var reader = new TypedReader(c.ExecuteReader(), null))
                    return reader.Read() ? reader.GetValue(0) : null;
            });

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var connection = (StandInConnection)Connection;
            return Execute(c => new TypedReader(c.ExecuteReader(),
                (behavior & CommandBehavior.CloseConnection) != 0 ? connection.Close : null));
        }

        private T Execute<T>(Func<SqliteCommand, T> run)
        {
            var connection = (StandInConnection)Connection ?? throw new InvalidOperationException("The command has no connection.");
            if (connection.Inner == null) throw new InvalidOperationException("The command requires an open connection.");
            TranslatedSql translated = SqlTranslator.Translate(CommandText);
            try
            {
                for (int i = 0; i < translated.IdentityRebuilds.Count; i++)
                    SqliteFiles.MakeIdentityColumn(connection.Inner, connection.Transaction, translated.IdentityRebuilds[i].Key,
                        translated.IdentityRebuilds[i].Value, translated.IdentitySeeds[i]);
                T result = run(CreateInner(connection, translated.Sql.Length > 0 ? translated.Sql : "SELECT 0 WHERE 0"));
                foreach (KeyValuePair<string, string> assignment in translated.Assignments)
                {
                    object value = CreateInner(connection, "SELECT " + assignment.Value).ExecuteScalar();
                    int index = _parameters.IndexOf(assignment.Key);
                    if (index < 0) continue;
                    DbParameter parameter = _parameters[index];
                    parameter.Value = value is long number && parameter.DbType != DbType.Int64 ? (int)number : value ?? DBNull.Value;
                }
                return result;
            }
            catch (SqliteException e)
            {
                throw connection.Wrap(e);
            }
        }

        private SqliteCommand CreateInner(StandInConnection connection, string sql)
        {
            SqliteCommand command = connection.Inner.CreateCommand();
            command.CommandText = sql;
            command.Transaction = connection.Transaction;
            command.CommandTimeout = CommandTimeout;
            var bound = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DbParameter parameter in _parameters)
            {
                if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.ReturnValue) continue;
                string name = ParameterList.Normalize(parameter.ParameterName);
                if (bound.Add(name))
                    command.Parameters.AddWithValue(name, ToSqlite(parameter.Value));
            }
            return command;
        }

        // Values as the stand-in stores them: GUIDs and dates as text (dates to the millisecond, the form of GETDATE(), so
        // that a date read back compares equal), decimals as numbers.
        private static object ToSqlite(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case Guid g: return g.ToString();
                case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case decimal m: return (double)m;
                case char c: return c.ToString();
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                default: return value;
            }
        }
    }
}
