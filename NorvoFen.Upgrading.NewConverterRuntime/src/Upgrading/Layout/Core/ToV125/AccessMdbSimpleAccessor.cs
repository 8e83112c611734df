/*
 * Runs one SQL statement against an Access database file and returns its single result value. Each
 * call builds a fresh querier from the file's Jet connection string and attaches an error handler
 * before executing. The handler lets the library retry silently when the error is the
 * deleted-record OleDb error and the retry count is still low, and cancels the query for every
 * other error.
 */
using System.Data.OleDb;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Data.MsAccess;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Layout.Core.ToV125
{
    internal static class AccessMdbSimpleAccessor
    {
        public static object ExecuteValue(ZlpFileInfo databaseFilePath, string sql)
        {
            // A new querier is built on every call, so no connection or handler state carries over
            // from one call to the next.
            return create(databaseFilePath).ExecuteValue(sql);
        }

        private static AdoNetMsAccessQuerier create(ZlpFileInfo databaseFilePath)
        {
            AdoNetMsAccessQuerier dataQuerier;

            var connectionString = AdoNetMsAccessQuerier.GetJetFilePathConnectionString(databaseFilePath.FullName, true);

            dataQuerier = new AdoNetMsAccessQuerier();
            // The handler is attached before any query runs, so errors raised inside ExecuteValue
            // reach it.
            dataQuerier.QueryErrorOccurred += dataQuerier_QueryErrorOccurred;

            dataQuerier.Initialize(null);
            dataQuerier.ConnectionString = connectionString;

            return dataQuerier;
        }

        /// <summary>
        /// This is meant to be used during ReadDataTable (select) queries, because
        /// Datensatz ist gelöscht may occur.
        /// </summary>
        private static void dataQuerier_QueryErrorOccurred(object sender, QueryErrorOccurredEventArgs args)
        {
            var exc = args.Exception as OleDbException;
            // Retrying is allowed only while the reported RetryCount is 1 or less; later failures
            // fall through to Cancel.
            if (exc != null && exc.ErrorCode == -2147217885 && args.RetryCount <= 1)
            {
                // The message test ignores case and accepts either the German or the English
                // wording of the deleted-record text.
                if (exc.Message.IndexOf("Datensatz ist gelöscht", System.StringComparison.InvariantCultureIgnoreCase) >= 0
                    || exc.Message.IndexOf("Record is Deleted", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    args.ContinueMode = ErrorContinueMode.RetrySilently;
                    return;
                }
            }
            // Any non-OleDb exception, any other error code, or too many retries ends here and
            // cancels the query.
            args.ContinueMode = ErrorContinueMode.Cancel;
        }
    }
}
