/*
 * Describes a project whose database is an Access .mdb file. It finds that file by trying fixed
 * folder and name combinations relative to the configuration file, and builds an OLE DB connection
 * string for it. Configure must run before ConnectionString is read. Configure uses the configured
 * alternative connection string when there is one, and only otherwise resolves DatabaseFilePath.
 */
using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Data;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

internal sealed class ProjectDatabaseInformationAccessMdb : ProjectDatabaseInformationBase
{
    #region Private variables

    /// <summary>
    /// The provider is chosen by process bitness: ACE 12.0 in a 64-bit process, Jet 4.0 in a 32-bit
    /// one.
    /// </summary>
    private static readonly string Provider = Environment.Is64BitProcess ? "Microsoft.ACE.OLEDB.12.0" : "Microsoft.Jet.OLEDB.4.0";

    #endregion Private variables

    #region Public constructor

    public ProjectDatabaseInformationAccessMdb(WebProjectSettingsConfigurationFile configurationFileSettings) : base(configurationFileSettings) { }

    #endregion Public constructor

    #region Overridden properties

    public override WebProjectDatabaseType DatabaseType { get { return WebProjectDatabaseType.AccessMdb; } }
    public override FileInfo DatabaseFilePath
    {
        get
        {
            // Candidates are tried in order, taken from the drive-and-directory part of the
            // configuration file path: content\content.mdb, then web\web.mdb, then content.mdb
            // directly in that folder. The first one that exists wins, and null is returned if
            // none exists. For example, with only <dir>\web\web.mdb present, the second probe
            // returns it.
            var res = new FileInfo(ZspPathHelper.Combine(ZspPathHelper.GetDriveOrShareAndDirectory(ConfigurationFileSettings.ConfigFilePath), "content", FixDatabaseFileName));
            if(res.Exists)
                return res;

            res = new FileInfo(ZspPathHelper.Combine(ZspPathHelper.GetDriveOrShareAndDirectory(ConfigurationFileSettings.ConfigFilePath), "web", LegacyFixDatabaseFileName));
            if(res.Exists)
                return res;

            var preRes = new FileInfo(ZspPathHelper.Combine(ZspPathHelper.GetDriveOrShareAndDirectory(ConfigurationFileSettings.ConfigFilePath), FixDatabaseFileName));
            if(!preRes.Exists)
                return null;

            return preRes;
        }
    }

    #endregion Overridden properties

    #region Public static properties

    public static string FixDatabaseFileName
    {
        get { return "content.mdb"; }
    }

    public static string LegacyFixDatabaseFileName
    {
        get { return "web.mdb"; }
    }

    public static string FixDatabaseFileExtension
    {
        get { return ".mdb"; }
    }

    #endregion Public static properties

    #region Private static methods

    /// <summary>
    /// Throws ArgumentNullException for a null path and, when checkFileExists is true,
    /// FileNotFoundException for a missing file. Otherwise it puts the path unquoted into a
    /// Provider/Data Source string tagged with the System.Data.OleDb provider name.
    /// </summary>
    private static SmartConnectionString GetJetFilePathConnectionString(string databaseFilePath, bool checkFileExists = true)
    {
        if(databaseFilePath == null)
            throw new ArgumentNullException(nameof(databaseFilePath));

        if(checkFileExists && !File.Exists(databaseFilePath))
            throw new FileNotFoundException($"Microsoft-Access-Datei wurde nicht gefunden.", databaseFilePath);

        return new SmartConnectionString($"Provider={Provider}; Data Source={databaseFilePath}", "System.Data.OleDb");
    }

    #endregion Private static methods

    #region Overridden methods

    public override void Configure()
    {
        // An alternative connection string from the configuration takes precedence; the database
        // file is located and checked for existence only when that string is null.
        ConnectionString = ConfigurationFileSettings.AlternativeConnectionString ?? GetJetFilePathConnectionString(DatabaseFilePath.FullName);
    }

    #endregion Overridden methods
}
