// Stand-in for VistaDB's VistaDBException; the stand-in raises it for SQLite's errors (ErrorId is SQLite's error code).

using System;
using System.Data.Common;

namespace VistaDB.Diagnostic
{
    public sealed class VistaDBException : DbException
    {
        public VistaDBException(string message, int errorId, Exception innerException) : base(message, innerException) => ErrorId = errorId;

        public int ErrorId { get; }
    }
}
