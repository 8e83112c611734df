// Stand-in for SQL Server Compact's SqlCeException and its errors; the stand-in raises it for SQLite's errors.

using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    // Serializable as an exception (010 reads the converter's exception back from its JSON file).
    [Serializable]
    public sealed class SqlCeException : DbException
    {
        private SqlCeException(Runtime.Serialization.SerializationInfo info, Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public SqlCeException(string message, int nativeError, Exception innerException) : base(message, innerException)
        {
            NativeError = nativeError;
            Errors = new SqlCeErrorCollection(new SqlCeError(message, nativeError, HResult));
        }

        public int NativeError { get; }
        public SqlCeErrorCollection Errors { get; }
    }

    public sealed class SqlCeError
    {
        internal SqlCeError(string message, int nativeError, int hResult)
        {
            Message = message;
            NativeError = nativeError;
            HResult = hResult;
        }

        public string Message { get; }
        public int NativeError { get; }
        public int HResult { get; }
    }

    public sealed class SqlCeErrorCollection : ICollection
    {
        private readonly List<SqlCeError> _errors;

        internal SqlCeErrorCollection(params SqlCeError[] errors) => _errors = new List<SqlCeError>(errors);

        public SqlCeError this[int index] => _errors[index];
        public int Count => _errors.Count;
        public IEnumerator GetEnumerator() => _errors.GetEnumerator();
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_errors).CopyTo(array, index);
        object ICollection.SyncRoot => _errors;
        bool ICollection.IsSynchronized => false;
    }

    public delegate void SqlCeFlushFailureEventHandler(object sender, SqlCeFlushFailureEventArgs e);

    public sealed class SqlCeFlushFailureEventArgs : EventArgs
    {
        internal SqlCeFlushFailureEventArgs(SqlCeErrorCollection errors) => Errors = errors;

        public SqlCeErrorCollection Errors { get; }
        public string Message => Errors.Count > 0 ? Errors[0].Message : null;
    }
}
