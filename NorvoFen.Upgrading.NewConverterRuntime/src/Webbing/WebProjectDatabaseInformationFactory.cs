/*
 * Chooses the database description that fits a web project path and creates it unconfigured. When
 * a configuration file exists, the type comes from the database files beside it, or is SQL Server
 * when the file names an alternative connection string. Without a configuration file, a VistaDB
 * file is tried before falling back to Access. The private path helpers turn a project file,
 * folder or database-file path into the settings file, database file or base folder it stands for.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.MsAccess;
using ZetaLongPaths;
using NorvoFen.Upgrading.NewConverterRuntime.Common.VistaDB;
using NorvoFen.Upgrading.NewConverterRuntime.Webbing.ProjectStorage;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing
{
    public static class WebProjectDatabaseInformationFactory
    {
        /// <summary>
        /// The result is unconfigured, so callers must still call Configure before using its
        /// querier.
        /// </summary>
        public static ProjectDatabaseInformationBase Create(ZlpFileOrDirectoryInfo projectPath)
        {
            ZlpFileInfo settingsFilePath = makeValidSettingsFilePath(projectPath);
            // A settings path that does not exist counts as no configuration file and sends
            // control to the file-based detection below.
            string effectiveConfigFilePath = settingsFilePath.Exists ? settingsFilePath.FullName : null;

            WebProjectSettingsConfigurationFile configFileSettings;
            WebProjectDatabaseType dbType;
            if (effectiveConfigFilePath == null)
            {
                // ohne Konfigurationsdatei:
                // VistaDB?
                ZlpFileInfo vdbFilePath = makeValidVistaDBFilePath(new ZlpFileOrDirectoryInfo(projectPath));
                // For example, a folder holding only content\content.vdb4 resolves to that file,
                // so the content subfolder becomes the effective directory. The configuration path
                // is then built there from any .zpproject file in it, and that file need not
                // exist.
                ZlpDirectoryInfo effectiveProjectDirectory = vdbFilePath != null && vdbFilePath.Exists ? vdbFilePath.Directory : null;
                if (effectiveProjectDirectory != null && effectiveProjectDirectory.Exists)
                {
                    configFileSettings = new WebProjectSettingsConfigurationFile(ZlpPathHelper.Combine(effectiveProjectDirectory.FullName, WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(effectiveProjectDirectory)));
                    dbType = WebProjectDatabaseType.VistaDB;
                }
                else
                {
                    // Access?
                    effectiveProjectDirectory = makeValidWebDBFilePath(new ZlpFileOrDirectoryInfo(projectPath)).Directory;
                    configFileSettings = effectiveProjectDirectory != null ? new WebProjectSettingsConfigurationFile(ZlpPathHelper.Combine(effectiveProjectDirectory.FullName, WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(effectiveProjectDirectory))) : null;
                    dbType = WebProjectDatabaseType.AccessMdb;
                }
            }
            else
            {
                // mit Konfigurationsdatei:
                configFileSettings = new WebProjectSettingsConfigurationFile(effectiveConfigFilePath);
                // The configuration file exists on this branch, so detectDBType alone decides the
                // type.
                dbType = detectDBType(configFileSettings);
            }

            switch (dbType)
            {
                case WebProjectDatabaseType.AccessMdb:
                    return new ProjectDatabaseInformationAccessMdb(configFileSettings);

                case WebProjectDatabaseType.SqlServer:
                    return new ProjectDatabaseInformationSqlServer(configFileSettings);

                case WebProjectDatabaseType.VistaDB:
                    return new ProjectDatabaseInformationVistaDB(configFileSettings);

                default:
                    // Covers any database type without a description class. The branches above
                    // only ever produce the three handled types.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Without an alternative connection string, the type follows the database files around the
        /// configuration file. Any of the five VistaDB locations wins over Access, and finding
        /// neither throws with the config path in the message. With an alternative connection
        /// string, SQL Server is assumed without looking at any files.
        /// </summary>
        private static WebProjectDatabaseType detectDBType(WebProjectSettingsConfigurationFile configFileSettings)
        {
            string searchDir = ZlpPathHelper.GetDirectoryPathNameFromFilePath(configFileSettings.ConfigFilePath);

            #region Access?

            if (configFileSettings.AlternativeConnectionString == null)
            {
                if (ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, "content", ProjectDatabaseInformationVistaDB.FixDatabaseFileName))
                    || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, "web", ProjectDatabaseInformationVistaDB.FixDatabaseFileName))
                    || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, "content", ProjectDatabaseInformationVistaDB.LegacyFixDatabaseFileName))
                    || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, "web", ProjectDatabaseInformationVistaDB.LegacyFixDatabaseFileName))
                    || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, ProjectDatabaseInformationVistaDB.FixDatabaseFileName)))
                {
                    return WebProjectDatabaseType.VistaDB;
                }
                if (ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, "content", ProjectDatabaseInformationAccessMdb.FixDatabaseFileName))
                    || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, "web", ProjectDatabaseInformationAccessMdb.FixDatabaseFileName))
                    || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, "content", ProjectDatabaseInformationAccessMdb.LegacyFixDatabaseFileName))
                    || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, "web", ProjectDatabaseInformationAccessMdb.LegacyFixDatabaseFileName))
                    || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(searchDir, ProjectDatabaseInformationAccessMdb.FixDatabaseFileName)))
                {
                    return WebProjectDatabaseType.AccessMdb;
                }
                throw new Exception(string.Format("Web-Datenbank-Typ kann aus Konfigurationsdatei '{0}' nicht ermittelt werden.", configFileSettings.ConfigFilePath));
            }

            #endregion

            #region SQL-Server (Azure)

            return WebProjectDatabaseType.SqlServer;

            #endregion
        }

        /// <summary>
        /// An .mdb path is returned as it is, after lowercasing both sides for the comparison. A
        /// .zpproject path is replaced by its folder. Then content.mdb directly in the folder and
        /// then under content are tried. Otherwise the path's own file is returned, whether it
        /// exists or not.
        /// </summary>
        private static ZlpFileInfo makeValidWebDBFilePath(ZlpFileOrDirectoryInfo path)
        {
            string fixExt = ProjectDatabaseInformationAccessMdb.FixDatabaseFileExtension;
            string fixFileName = ProjectDatabaseInformationAccessMdb.FixDatabaseFileName;

            if (path.File.Extension.ToLowerInvariant() == fixExt.ToLowerInvariant())
            {
                return path.File;
            }

            if (path.File.Extension.ToLowerInvariant() == ".zpproject".ToLowerInvariant())
            {
                path = new ZlpFileOrDirectoryInfo(path.File.Directory);
            }

            if (path.Combine(fixFileName).File.Exists)
            {
                return path.Combine(fixFileName).File;
            }
            if (path.Combine("content\\" + fixFileName).File.Exists)
            {
                return path.Combine("content\\" + fixFileName).File;
            }
            return path.File;
        }

        /// <summary>
        /// Runs the same search as makeValidWebDBFilePath, but for content.vdb4 and with
        /// case-insensitive extension checks. Its caller treats a result that does not exist as "no
        /// VistaDB".
        /// </summary>
        private static ZlpFileInfo makeValidVistaDBFilePath(ZlpFileOrDirectoryInfo path)
        {
            string fixExt = ProjectDatabaseInformationVistaDB.FixDatabaseFileExtension;
            string fixFileName = ProjectDatabaseInformationVistaDB.FixDatabaseFileName;

            if (path.File.Extension.EqualsNoCase(fixExt))
            {
                return path.File;
            }

            if (path.File.Extension.EqualsNoCase(".zpproject"))
            {
                path = new ZlpFileOrDirectoryInfo(path.File.Directory);
            }

            if (path.Combine(fixFileName).File.Exists)
            {
                return path.Combine(fixFileName).File;
            }
            if (path.Combine("content\\" + fixFileName).File.Exists)
            {
                return path.Combine("content\\" + fixFileName).File;
            }
            return path.File;
        }

        /// <summary>
        /// Takes the folder of whatever makeValidSettingsFilePath resolves, so a .zpproject path
        /// gives the folder that holds it.
        /// </summary>
        public static ZlpDirectoryInfo MakeValidWebProjectBaseFolderPath(ZlpFileOrDirectoryInfo path)
        {
            return makeValidSettingsFilePath(path).Directory;
        }

        /// <summary>
        /// A .zpproject path is taken as it is. Otherwise the folder is searched for a .zpproject,
        /// then a .zpweb, then a web.producer file. When none exists, the input path's own file is
        /// returned, which Create then treats as having no configuration file.
        /// </summary>
        private static ZlpFileInfo makeValidSettingsFilePath(ZlpFileOrDirectoryInfo path)
        {
            if (path.File.Extension.EqualsNoCase(".zpproject"))
            {
                return path.File;
            }
            if (path.Combine(WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(path.Directory)).File.Exists)
            {
                return path.Combine(WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(path.Directory)).File;
            }
            if (path.Combine(WebProjectSettingsConfigurationFile.GetLegacyV11FixConfigurationFileName(path.Directory)).File.Exists)
            {
                return path.Combine(WebProjectSettingsConfigurationFile.GetLegacyV11FixConfigurationFileName(path.Directory)).File;
            }
            if (path.Combine(WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(path.Directory)).File.Exists)
            {
                return path.Combine(WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(path.Directory)).File;
            }
            return path.File;
        }
    }
}
