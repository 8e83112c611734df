/*
 * Builds a SQL Server Compact connection string builder for a database file, choosing read-only or
 * read-write mode, a flush interval and an optional buffer size, with the maximum database size
 * fixed at 4091.
 */
using System;
using System.Data.SqlServerCe;

namespace NorvoFen.Data.SqlCe
{
    internal static class SqlCeConnectionStringHelper
    {
        public static SqlCeConnectionStringBuilder MakeCsb(string databaseFilePath, int? flushInterval = null, int? maxBufferSize = null, bool isReadOnly = false)
        {
            // Only null is rejected; an empty path passes through to the builder.
            if (databaseFilePath == null) { throw new ArgumentNullException(nameof(databaseFilePath)); }
            // A missing or non-positive interval becomes 1, so 0 or -5 give 1 and 10 stays 10.
            var fi = (flushInterval == null || flushInterval <= 0) ? 1 : flushInterval.Value;

            var csb = new SqlCeConnectionStringBuilder
            {
                DataSource = databaseFilePath,
                FileMode = isReadOnly ? "Read Only" : "read write",
                FlushInterval = fi,
                MaxDatabaseSize = 4091,
            };

            // A missing or non-positive buffer size leaves the builder's default in place.
            if (maxBufferSize != null && maxBufferSize > 0)
            {
                csb.MaxBufferSize = maxBufferSize.Value;
            }

            return csb;
        }
    }
}
