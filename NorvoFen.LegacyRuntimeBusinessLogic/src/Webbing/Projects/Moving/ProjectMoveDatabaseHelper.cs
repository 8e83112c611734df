/*
 * Derives the database file paths of a web project from its configuration file path and builds
 * move configurations for them. Both databases are expected in a "web" subfolder of the folder
 * holding the configuration file, with file names taken from the project database information
 * classes. The Access configuration uses the Jet 4.0 OLE DB provider, and the VistaDB one opens
 * the file non-exclusively with pooling.
 */
using System.Data.Common;
using System.Data.OleDb;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using Ralvenor.VoyagerLibrary.Data.Base;
using VistaDB;
using VistaDB.Diagnostic;
using Ralvenor.VoyagerLibrary.Logging;
using VistaDB.Provider;
using NorvoFen.LegacyRuntimeBase.Data.VistaDB;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving
{
    public class ProjectMoveDatabaseHelper
    {
        public ProjectMoveDatabaseHelper(string webProjectConfigurationFilePath)
        {
            _webProjectConfigurationFilePath = webProjectConfigurationFilePath;
        }

        private readonly string _webProjectConfigurationFilePath;


        public string MakeAccessMdbFilePath()
        {
            var webPath = ZlpPathHelper.GetDriveOrShareAndDirectory(_webProjectConfigurationFilePath);
            // The information object built with nulls serves only to read its FixDatabaseFileName;
            // the same pattern gives the VistaDB file name below.
            var accessMdbFilePath = ZlpPathHelper.Combine(webPath, "web", new ProjectDatabaseInformationAccessMdb(null, null, null).FixDatabaseFileName);
            return accessMdbFilePath;
        }


        public AccessMdbMoveConfiguration MakeAccessMdbMoveConfiguration()
        {
            var builder = new OleDbConnectionStringBuilder
            {
                DataSource = MakeAccessMdbFilePath(),
                Provider = "Microsoft.Jet.OLEDB.4.0"
            };

            var config = new AccessMdbMoveConfiguration();
            config.Initialize(builder);

            return config;
        }


        public string MakeVistaDBFilePath()
        {
            var webPath = ZlpPathHelper.GetDriveOrShareAndDirectory(_webProjectConfigurationFilePath);
            var vistaDBFilePath = ZlpPathHelper.Combine(webPath, "web", new ProjectDatabaseInformationVistaDB(null, null, null).FixDatabaseFileName);
            return vistaDBFilePath;
        }


        public VistaDBMoveConfiguration MakeVistaDBMoveConfiguration()
        {
            return MakeVistaDBMoveConfiguration(MakeVistaDBFilePath());
        }

        /// <summary>
        /// Static so a caller can target any VistaDB file, not only the one beside a configuration
        /// file; NonexclusiveReadWrite lets other connections open the file at the same time.
        /// </summary>
        public static VistaDBMoveConfiguration MakeVistaDBMoveConfiguration(string databaseFilePath)
        {
            var builder = new VistaDBConnectionStringBuilder
            {
                DataSource = databaseFilePath,
                OpenMode = VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
                Pooling = true
            };

            var config = new VistaDBMoveConfiguration();
            // Initialize turns the builder into a connection string and creates the VistaDB
            // querier from it, so the returned configuration can run queries right away.
            config.Initialize(builder);

            return config;
        }
    }
}
