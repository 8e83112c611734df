// Stand-in: a data reader over SQLite that gives each column the .NET type that SQL Server Compact / VistaDB give
// for its declared type (int -> Int32, bit -> Boolean, datetime -> DateTime, uniqueidentifier -> Guid, ...);
// a column without a declared type gets SQLite's name for the value's class: INTEGER (COUNT(*), last_insert_rowid()) gives
// Int32, REAL Double, TEXT String, BLOB (also a NULL) Object.

using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqliteStandIn
{
    internal sealed class TypedReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;
        private readonly Action _onClose;
        private Type[] _types;

        public TypedReader(SqliteDataReader inner, Action onClose)
        {
            _inner = inner;
            _onClose = onClose;
            _types = ReadTypes();
        }

        private Type[] ReadTypes()
        {
            var types = new Type[_inner.FieldCount];
            for (int i = 0; i < types.Length; i++)
                types[i] = TypeOf(_inner.GetDataTypeName(i), _inner.GetFieldType(i));
            return types;
        }

        public static Type TypeOf(string declaredType, Type storedType)
        {
            string name = (declaredType ?? "").ToLowerInvariant();
            int paren = name.IndexOf('(');
            if (paren >= 0) name = name.Substring(0, paren);
            switch (name.Trim().Trim('[', ']', '"'))
            {
                case "int": case "integer": case "long": case "counter": return typeof(int);
                case "bigint": return typeof(long);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": case "boolean": case "yesno": return typeof(bool);
                case "float": case "double": case "real": return typeof(double);
                case "decimal": case "numeric": case "money": case "smallmoney": return typeof(decimal);
                case "datetime": case "datetime2": case "smalldatetime": case "date": return typeof(DateTime);
                case "uniqueidentifier": case "guid": return typeof(Guid);
                case "image": case "varbinary": case "binary": case "rowversion": case "timestamp": return typeof(byte[]);
                case "": case "blob": return typeof(object);
                default: return typeof(string);
            }
        }

        public static object Convert(object value, Type type)
        {
            if (value == null || value is DBNull || value.GetType() == type) return value ?? DBNull.Value;
            CultureInfo c = CultureInfo.InvariantCulture;
            if (type == typeof(bool))
                return value is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : System.Convert.ToInt64(value, c) != 0;
            if (type == typeof(DateTime))
                return value is string d ? DateTime.Parse(d, c, DateTimeStyles.AllowWhiteSpaces) : System.Convert.ToDateTime(value, c);
            if (type == typeof(Guid))
                return value is byte[] b ? new Guid(b) : new Guid(value.ToString());
            if (type == typeof(byte[]))
                return Encoding.UTF8.GetBytes(value.ToString());
            if (type == typeof(string))
                return value is byte[] t ? Encoding.UTF8.GetString(t) : System.Convert.ToString(value, c);
            return System.Convert.ChangeType(value, type, c);
        }

        public override object GetValue(int ordinal) => Convert(_inner.GetValue(ordinal), _types[ordinal]);
        public override Type GetFieldType(int ordinal) => _types[ordinal];
        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override DataTable GetSchemaTable()
        {
            DataTable schema = _inner.GetSchemaTable();
            foreach (DataRow row in schema.Rows)
            {
                row["DataType"] = _types[(int)row["ColumnOrdinal"]];
                if (true.Equals(row["IsKey"])) row["AllowDBNull"] = false;
            }
            return schema;
        }

        public override bool NextResult()
        {
            bool next = _inner.NextResult();
            _types = ReadTypes();
            return next;
        }

        public override void Close()
        {
            if (_inner.IsClosed) return;
            _inner.Close();
            _onClose?.Invoke();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        public override bool Read() => _inner.Read();
        public override int Depth => _inner.Depth;
        public override int FieldCount => _inner.FieldCount;
        public override bool HasRows => _inner.HasRows;
        public override bool IsClosed => _inner.IsClosed;
        public override int RecordsAffected => _inner.RecordsAffected;
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override string GetName(int ordinal) => _inner.GetName(ordinal);
        public override int GetOrdinal(string name) => _inner.GetOrdinal(name);
        public override string GetDataTypeName(int ordinal) => _inner.GetDataTypeName(ordinal);
        public override bool IsDBNull(int ordinal) => _inner.IsDBNull(ordinal);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override bool GetBoolean(int ordinal) => (bool)Convert(_inner.GetValue(ordinal), typeof(bool));
        public override byte GetByte(int ordinal) => (byte)Convert(_inner.GetValue(ordinal), typeof(byte));
        public override char GetChar(int ordinal) => _inner.GetChar(ordinal);
        public override DateTime GetDateTime(int ordinal) => (DateTime)Convert(_inner.GetValue(ordinal), typeof(DateTime));
        public override decimal GetDecimal(int ordinal) => (decimal)Convert(_inner.GetValue(ordinal), typeof(decimal));
        public override double GetDouble(int ordinal) => (double)Convert(_inner.GetValue(ordinal), typeof(double));
        public override float GetFloat(int ordinal) => (float)Convert(_inner.GetValue(ordinal), typeof(float));
        public override Guid GetGuid(int ordinal) => (Guid)Convert(_inner.GetValue(ordinal), typeof(Guid));
        public override short GetInt16(int ordinal) => (short)Convert(_inner.GetValue(ordinal), typeof(short));
        public override int GetInt32(int ordinal) => (int)Convert(_inner.GetValue(ordinal), typeof(int));
        public override long GetInt64(int ordinal) => (long)Convert(_inner.GetValue(ordinal), typeof(long));
        public override string GetString(int ordinal) => (string)Convert(_inner.GetValue(ordinal), typeof(string));
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) =>
            _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) =>
            _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    }
}
