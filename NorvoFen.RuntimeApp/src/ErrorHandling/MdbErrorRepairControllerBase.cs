/*
 * Probes a web project's Jet (Access .mdb) database and, when the failure looks like a corrupt
 * file, offers to run a repair tool found beside the executable. SynchronHighLevelCheckRepairMdb
 * resolves the database through ProjectDatabaseInformationFactory, opens it and runs a one-row
 * query, then classifies any exception by searching its text for the German or English
 * "unrecognized database format" message. Subclasses implement AskPerformRepairAction to decide
 * whether and how the repair delegate runs.
 */
using System;
using System.Data.OleDb;
using System.Diagnostics;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeApp.ErrorHandling
{
    public abstract class MdbErrorRepairControllerBase
    {
        /// <summary>
        /// Passed to the factory when resolving the project's database information.
        /// </summary>
        protected ICachingEnvironment Host { get; }

        protected MdbErrorRepairControllerBase(ICachingEnvironment host)
        {
            Host = host;
        }

        public void SynchronHighLevelCheckRepairMdb(ZlpFileOrDirectoryInfo path)
        {
            var helper = new WebProjectHelper();
            if (!helper.IsValidWebPath(path))
                return;

            var info = ProjectDatabaseInformationFactory.Create(Host, path, true);

            // Only an existing Jet file is probed; other database types or a missing file return
            // silently.
            if (info == null
                || info.DatabaseType != WebDatabaseType.Jet
                || info.DatabaseFilePath == null
                || !info.DatabaseFilePath.Exists)
                return;

            try
            {
                doQueryDB(makeAccessConnectionString(info.DatabaseFilePath));
            }
            catch (Exception ex)
            {
                // Exceptions not recognised as a broken database are swallowed here, so they
                // produce no report.
                if (isBrokenMdbDatabase(ex))
                {
                    doHandleBrokenMdbException(ex, info.DatabaseFilePath);
                }
            }
        }

        private static string makeAccessConnectionString(System.IO.FileInfo databaseFilePath)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + databaseFilePath.FullName;
        }

        private void doHandleBrokenMdbException(Exception e, System.IO.FileInfo databaseFilePath)
        {
            Trace.TraceError("Exception occurred: " + e?.Message + ", " + e?.StackTrace);
            LogCentral.Current.LogError("Exception occurred.", e);

            // The repair tool must sit in the entry assembly's directory; the executing assembly
            // is used when there is no entry assembly.
            var exePath = ZlpPathHelper.Combine(
                ZlpPathHelper.GetDriveOrShareAndDirectory((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location),
                "mdb-repair.exe");
            if (ZlpIOHelper.FileExists(exePath))
            {
                AskPerformRepairAction(() =>
                {
                    // The path is quoted so spaces survive; the delegate returns true only when
                    // the tool starts and exits with code 0.
                    var p = Process.Start(exePath, "\"" + databaseFilePath.FullName + "\"");
                    if (p == null)
                        return false;
                    p.WaitForExit();
                    return p.ExitCode == 0;
                });
            }
        }

        protected abstract void AskPerformRepairAction(Func<bool> coreRepairAction);

        /// <summary>
        /// Walks the InnerException chain recursively, checking both ToString and the logger's
        /// trace text; reaching null returns false.
        /// </summary>
        private static bool isBrokenMdbDatabase(Exception x)
        {
            if (x == null)
                return false;

            var s = x.ToString();

            var oleDbException = x as OleDbException;
            if (oleDbException != null)
            {
                if (s.IndexOf("Nicht erkennbares Datenbankformat", StringComparison.InvariantCultureIgnoreCase) >= 0
                    || s.IndexOf("Unrecognized database format", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            var s2 = Logger.MakeTraceMessage(x);
            if (s2.IndexOf("Nicht erkennbares Datenbankformat", StringComparison.InvariantCultureIgnoreCase) >= 0
                || s2.IndexOf("Unrecognized database format", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return true;
            }

            return isBrokenMdbDatabase(x.InnerException);
        }

        private static void doQueryDB(string connectionString)
        {
            using (var ole = new OleDbConnection(connectionString))
            {
                ole.Open();
                var cmd = new OleDbCommand("SELECT TOP 1 * FROM [Settings]", ole);
                // Executing the SELECT makes the provider read the Settings table, which surfaces
                // format errors.
                cmd.ExecuteNonQuery();
            }
        }
    }
}
