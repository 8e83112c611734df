using System.IO;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.Data.SqlCe;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

namespace NorvoFen.RuntimeBusinessLogic.Database
{
    /// <summary>
    ///     Tools to
    ///     <ul>
    ///         <li>manage SQL-CE connections</li>
    ///         <li>or database files</li>
    ///     </ul>
    /// </summary>
    public static class SqlCeHelper
    {
        /// <summary>
        /// Shared by all callers and starts at zero, so the first call to CheckRegularilyFlush
        /// always flushes.
        /// </summary>
        private static long _lastFlushTicks;

        /// <summary>
        ///     SQL Ce Flush interval in seconds.
        /// </summary>
        public static int FlushInterval => ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("sqlCe.flushInterval"));


        /// <summary>
        ///     Enables or disables the SQL-CE transaction logging. This is a conscious performance decision, as the
        ///     database is read-only during generation anyway.
        ///     However, we decided that we will allow the user to take over full control of this setting if desired.
        /// </summary>
        public static bool DurabilityLoggingEnabled => ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("sqlCe.durabilityLogging"), true);


        /// <summary>
        /// Additional wait after bounded <see cref="ConnectionPoolGuardingSqlCeConnection.CloseAll"/> before in-process file dump checks.
        /// </summary>
        public static int CloseAdditionalWaitSeconds =>
            System.Math.Clamp(ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("sqlCe.closeAdditionalWaitSeconds"), 10), 0, 120);

        /// <summary>
        /// Maximum attempts for <see cref="ConnectionPoolGuardingSqlCeConnection.CloseAll"/>.
        /// </summary>
        public static int CloseFlushRetryCount =>
            System.Math.Clamp(ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("sqlCe.closeFlushRetryCount"), 3), 1, 10);

        /// <summary>
        /// Delay between <see cref="ConnectionPoolGuardingSqlCeConnection.CloseAll"/> retry attempts in milliseconds.
        /// </summary>
        public static int CloseFlushRetryDelayMilliseconds =>
            System.Math.Clamp(ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("sqlCe.closeFlushRetryDelayMilliseconds"), 250), 0, 5000);

        /// <summary>
        /// Falls back to 30 seconds when no value is stored; this is the interval
        /// CheckRegularilyFlush actually uses.
        /// </summary>
        private static int manualFlushInterval => ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("sqlCe.manualFlushInterval"), 30);

        /// <summary>
        ///     How often to check if a manual flush is necessary. UPDATE: Now used as actual flush interval!!
        /// </summary>
        public static int ManualFlushInterval => manualFlushInterval;

        public static int MaxBufferSize => ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("sqlCe.maxBufferSize"));


        /// <summary>
        ///     Returns a single-line summary with full path, existence, size and timestamps (UTC and local) for the given database
        ///     file.
        ///     Helpful for diagnostic output around SQL CE operations.
        /// </summary>
        /// <param name="databaseFilePath">The absolute path to the database file.</param>
        /// <param name="linePrefix">
        ///     Optional prefix prepended to the summary line. Defaults to empty.
        /// </param>
        public static string DumpDatabaseFileInfo(string databaseFilePath, string linePrefix = null)
        {
            // A null prefix is treated as empty so every returned line can be built by plain
            // concatenation.
            linePrefix ??= string.Empty;

            if (string.IsNullOrWhiteSpace(databaseFilePath))
            {
                return linePrefix + "[SQL CE] Database file path is empty.";
            }

            // Any failure while reading file metadata is turned into a message line, so this
            // method never throws.
            try
            {
                FileInfo fileInfo = new FileInfo(databaseFilePath);

                if (!fileInfo.Exists)
                {
                    return linePrefix + $"[SQL CE] Database file not found: '{databaseFilePath}'.";
                }

                return linePrefix + $"[SQL CE] DB file: '{fileInfo.FullName}', size={fileInfo.Length} bytes, lastWriteUtc={fileInfo.LastWriteTimeUtc:O}, lastWriteLocal={fileInfo.LastWriteTime:O}.";
            }
            catch (System.Exception ex)
            {
                return linePrefix + $"[SQL CE] Failed to read database file info for '{databaseFilePath}': {ex.Message}.";
            }
        }


        /// <summary>
        /// isReadOnly is not used; only the file path selects which pooled connections get closed.
        /// </summary>
        public static void CloseSqlCe(string databaseFilePath, bool isReadOnly)
        {
            // A null or empty path returns without closing anything.
            if (string.IsNullOrEmpty(databaseFilePath))
            {
                return;
            }

            ConnectionPoolGuardingSqlCeConnection.CloseAllForDatabaseFile(databaseFilePath);
        }

        /// <summary>
        ///     Similar to ~Flush.
        /// </summary>
        public static void CheckRegularilyFlush(IDataQuerier querier)
        {
            // With the default of 30 seconds, a flush happens at most once every 30 seconds of
            // wall-clock time.
            long ticksToSpan = System.TimeSpan.FromSeconds(manualFlushInterval).Ticks;
            long now = System.DateTime.Now.Ticks;

            // The stamp is updated before flushing, so a flush that throws is not retried until
            // the next interval has passed.
            if (_lastFlushTicks + ticksToSpan < now)
            {
                _lastFlushTicks = now;
                Flush(querier);
            }
        }

        /// <summary>
        ///     Replaced BACK with simple Flush which disconnects all handles!
        /// </summary>
        private static void Flush(IDataQuerier querier)
        {
            // Only SQL-CE queriers are flushed; any other querier makes this a no-op.
            if (querier is DataSqlCeQuerier)
            {
                LogAndTraceHelper.LogInfo("Flushing DB.");

                using DataLockGuard g = new DataLockGuard(querier.LockObject);
                // Closing and reopening runs under the querier's lock, so no query can run on a
                // handle while it is being replaced.
                ConnectionPoolGuardingSqlCeConnection.CloseAll();
                ConnectionPoolGuardingSqlCeConnection.OpenAll();
            }
        }
    }
}
