/*
 * Describes a project backed by a VistaDB file. It searches several candidate names for the file
 * and builds a pooled VistaDB connection string. During Configure it lets VistaDBConvertHelper
 * rename and pack older-format files in that folder. ConnectionString is set once before that
 * conversion. It is set again afterwards only when a conversion happened and the helper returned a
 * file that exists.
 */
using System.IO;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Data;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

internal sealed class ProjectDatabaseInformationVistaDB : ProjectDatabaseInformationBase
{
    #region Public constructor

    public ProjectDatabaseInformationVistaDB(WebProjectSettingsConfigurationFile configurationFileSettings) : base(configurationFileSettings) { }

    #endregion Public constructor

    #region Overridden properties

    public override WebProjectDatabaseType DatabaseType { get { return WebProjectDatabaseType.VistaDB; } }

    public override FileInfo DatabaseFilePath
    {
        get
        {
            string baseDir = ZspPathHelper.GetDriveOrShareAndDirectory(ConfigurationFileSettings.ConfigFilePath);

            // Base paths are tried in order content\content, web\web, content, web. For each base,
            // the extensions .vdb4, .vdb5 and .vdbx are tried in that order, and the first
            // existing file wins. So content\content.vdb4 is preferred over content\content.vdbx,
            // and null results when nothing matches.
            var fileBasePaths = new string[]
            {
                ZspPathHelper.Combine(baseDir, "content", "content"),
                ZspPathHelper.Combine(baseDir, "web", "web"),
                ZspPathHelper.Combine(baseDir, "content"),
                ZspPathHelper.Combine(baseDir, "web")
            };

            var exts = new string[] { ".vdb4", ".vdb5", ".vdbx" };

            foreach(string fileBasePath in fileBasePaths)
            {
                foreach(string ext in exts)
                {
                    var di = new FileInfo(fileBasePath + ext);
                    if(di.Exists)
                        return di;
                }
            }

            return null;
        }
    }

    #endregion Overridden properties

    #region Public static properties

    public static string[] LegacyFixDatabaseFileNames
    {
        get { return new string[] { "content.vdb4", "content.vdb5", "web.vdb4", "web.vdb5" }; }
    }

    public static string FixDatabaseFileName
    {
        get { return "content.vdbx"; }
    }

    public static string FixDatabaseFileExtension
    {
        get { return ".vdbx"; }
    }

    #endregion Public static properties

    #region Private methods

    /// <summary>
    /// Wraps the path in a pooled VistaDB connection string using the same open mode value as
    /// VistaDBConvertHelper's probe, tagged with the System.Data.VistaDB provider name.
    /// </summary>
    private SmartConnectionString getVistaDBFilePathConnectionString(string databaseFilePath)
    {
        var csb = new VistaDBConnectionStringBuilder
        {
            DataSource = databaseFilePath,
            OpenMode = (VistaDB.VistaDBDatabaseOpenMode)7,
            Pooling = true
        };

        return new SmartConnectionString(csb.ConnectionString, "System.Data.VistaDB");
    }

    #endregion Private methods

    #region Overridden methods

    public override void Configure()
    {
        // The local function lets the same precedence, alternative string first and otherwise the
        // located file, run both before and after conversion.
        void configure()
        {
            ConnectionString = ConfigurationFileSettings.AlternativeConnectionString ?? getVistaDBFilePathConnectionString(DatabaseFilePath.FullName);
        }

        configure();

        // DatabaseFilePath is evaluated again here, and the conversion only looks in that file's
        // folder.
        var vistaDBDataFilePath = VistaDBConvertHelper.CheckConvertToVistaDBLatest(DatabaseFilePath.Directory, out bool didConvert);

        // A conversion may have renamed the old file to .vdbx, so configuring again lets
        // DatabaseFilePath find the new name.
        if(ZspSafeFileExtensions.SafeExists(vistaDBDataFilePath) && didConvert)
            configure();
    }

    #endregion Overridden methods
}
