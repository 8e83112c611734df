using NorvoFen.Data.SqlCe;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving
{
    /// <summary>
    /// Provides required features for managing the database during moving a project.
    /// </summary>
    public class ProjectMoveDatabaseHelper
    {
        private string webProjectConfigurationFilePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectMoveDatabaseHelper"/> class.
        /// </summary>
        /// <param name="webProjectConfigurationFilePath">The web project configuration file path.</param>
        public ProjectMoveDatabaseHelper(string webProjectConfigurationFilePath)
        {
            this.webProjectConfigurationFilePath = webProjectConfigurationFilePath;
        }

        /// <summary>
        /// Makes the Sql ce file path.
        /// </summary>
        /// <returns></returns>
        public string MakeSqlCeFilePath()
        {
            // The database sits in a "content" subfolder next to the configuration file and always
            // uses the fixed file name, whatever the project is called.
            string sqlCeFilePath = ZspPathHelper.Combine(
                ZspPathHelper.GetDriveOrShareAndDirectory(this.webProjectConfigurationFilePath),
                "content",
                ProjectDatabaseInformationSqlCe.FixDatabaseFileName);
            return sqlCeFilePath;
        }

        /// <summary>
        /// Makes the SQL CE move configuration.
        /// </summary>
        /// <param name="isReadOnly"><c>true</c> if [is read only]; otherwise, <c>false</c>.</param>
        /// <returns></returns>
        public SqlCeMoveConfiguration MakeSqlCeMoveConfiguration(bool isReadOnly)
            => MakeSqlCeMoveConfiguration(MakeSqlCeFilePath(), isReadOnly);

        /// <summary>
        /// Makes the SQL CE move configuration.
        /// </summary>
        /// <param name="databaseFilePath">The database file path.</param>
        /// <param name="isReadOnly"><c>true</c> if [is read only]; otherwise, <c>false</c>.</param>
        /// <returns></returns>
        public static SqlCeMoveConfiguration MakeSqlCeMoveConfiguration(string databaseFilePath, bool isReadOnly)
        {
            SqlCeMoveConfiguration sqlCeMoveConfiguration = new();
            // A null path becomes an empty string, so the connection string is still built; flush
            // interval and buffer size come from the shared SqlCeHelper settings.
            sqlCeMoveConfiguration.Initialize(DataSqlCeQuerier.MakeCsb(
                databaseFilePath ?? string.Empty,
                SqlCeHelper.FlushInterval,
                SqlCeHelper.MaxBufferSize,
                isReadOnly
            ));
            return sqlCeMoveConfiguration;
        }
    }

    /// <summary>
    /// Defines the required items for 'foreign key' information.
    /// </summary>
    public class ForeignKeyInfos
    {
        /// <summary>
        /// Gets or sets the name of the table.
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Gets or sets the name of the constraint.
        /// </summary>
        public string ConstraintName { get; set; }
    }
}
