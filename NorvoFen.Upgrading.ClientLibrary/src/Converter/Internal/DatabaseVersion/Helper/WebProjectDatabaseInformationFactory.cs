/*
 * Chooses the database-information object for a web project from a path that may name the settings
 * file, the project folder or a database file. Create first resolves the settings file. When that
 * file exists, it is parsed into a WebProjectSettingsConfigurationFile and detectDBType picks the
 * database kind from its connection string and the files around it. Without a settings file,
 * Create probes for a VistaDB database file, then an SQL CE one, and otherwise assumes Access. The
 * make…FilePath helpers share one search order: accept a path that already has the wanted
 * extension, step from a .zpproject file to its folder, then try the folder and its content
 * subfolder.
 */
using System.Diagnostics.CodeAnalysis;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

internal static class WebProjectDatabaseInformationFactory
{
    /// <summary>
    /// Returns one of four ProjectDatabaseInformation subclasses. Example: a folder without a
    /// settings file but with a VistaDB database in content is matched by the first probe. The
    /// settings path is then built inside content, the folder of that file, and a VistaDB object is
    /// returned.
    /// </summary>
    public static ProjectDatabaseInformationBase Create(
        ZspFileOrDirectoryInfo projectPath)
    {
        // The settings file is resolved first because, when present, its contents decide the
        // database kind instead of file probing alone.
        FileInfo settingsFilePath = makeValidSettingsFilePath(projectPath);

        string? configFilePath = settingsFilePath.Exists ? settingsFilePath.FullName : null;

        WebProjectSettingsConfigurationFile configFileSettings;
        WebProjectDatabaseType dbType;
        if (configFilePath == null)
        {
            // VistaDB is probed before SQL CE. A folder holding both kinds of database file is
            // therefore treated as VistaDB.
            FileInfo fileInfo = makeValidVistaDBFilePath(new(projectPath));
            if (fileInfo != null && fileInfo.Exists)
            {
                DirectoryInfo? directoryInfo = fileInfo.Directory;
                if (directoryInfo != null && directoryInfo.Exists)
                {
                    string projectFileName = WebProjectSettingsConfigurationFile
                        .GetFixConfigurationFileName(directoryInfo);
                    string projectFilePath = ZspPathHelper.Combine(
                        directoryInfo.FullName, projectFileName);
                    configFileSettings = new(projectFilePath);
                    dbType = WebProjectDatabaseType.VistaDB;

                    return new ProjectDatabaseInformationVistaDB(configFileSettings);
                }
            }

            // Reached only when no existing VistaDB file with an existing folder was found.
            fileInfo = makeValidSqlCeFilePath(new(projectPath));
            if (fileInfo != null && fileInfo.Exists)
            {
                DirectoryInfo? directoryInfo = fileInfo.Directory;
                if (directoryInfo != null && directoryInfo.Exists)
                {
                    string projectFileName = WebProjectSettingsConfigurationFile
                        .GetFixConfigurationFileName(directoryInfo);
                    string projectFilePath = ZspPathHelper.Combine(
                        directoryInfo.FullName, projectFileName);
                    configFileSettings = new(projectFilePath);
                    dbType = WebProjectDatabaseType.SqlCe;
                    return new ProjectDatabaseInformationSqlCe(configFileSettings);
                }
            }

            // Access is the fallback and has no existence check. makeValidWebDBFilePath may return
            // the input path itself, and that path's folder is then used.
            DirectoryInfo? dirInfo = makeValidWebDBFilePath(new(projectPath)).Directory;

            // When that path has no parent folder, a null settings object is passed to the Access
            // information type.
            configFileSettings = dirInfo != null
                ? new(ZspPathHelper.Combine(dirInfo.FullName,
                    WebProjectSettingsConfigurationFile
                        .GetFixConfigurationFileName(dirInfo)))
                : null!;
            dbType = WebProjectDatabaseType.AccessMdb;
            return new ProjectDatabaseInformationAccessMdb(configFileSettings);
        }

        // Dateien
        configFileSettings = new(configFilePath);
        // detectDBType throws when neither a connection string nor a known database file
        // identifies the kind.
        dbType = detectDBType(configFileSettings);


        ProjectDatabaseInformationBase result;
        switch (dbType)
        {
            case WebProjectDatabaseType.AccessMdb:
                result = new ProjectDatabaseInformationAccessMdb(configFileSettings);
                break;
            case WebProjectDatabaseType.SqlServer:

                result = new ProjectDatabaseInformationSqlServer(configFileSettings);
                break;
            case WebProjectDatabaseType.VistaDB:
                result = new ProjectDatabaseInformationVistaDB(configFileSettings);
                break;
            case WebProjectDatabaseType.SqlCe:
                result = new ProjectDatabaseInformationSqlCe(configFileSettings);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return result;
    }

    /// <summary>
    /// A non-empty alternative connection string means SQL Server, whatever files exist on disk.
    /// Otherwise probes run in a fixed order, VistaDB, then SQL CE, then Access, and the first hit
    /// wins. Example: a folder with a legacy VistaDB file under web and an Access file under
    /// content is reported as VistaDB.
    /// </summary>
    private static WebProjectDatabaseType detectDBType(WebProjectSettingsConfigurationFile configFileSettings)
    {
        // Every probe below is relative to the folder that contains the settings file.
        string directoryPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(configFileSettings.ConfigFilePath);

        if (configFileSettings.AlternativeConnectionString == null)
        {
            //VistaDB
            if (File.Exists(ZspPathHelper.Combine(directoryPath,
                    "content", ProjectDatabaseInformationVistaDB.FixDatabaseFileName)) ||
                anyFileExists(directoryPath,
                    ProjectDatabaseInformationVistaDB.LegacyFixDatabaseFileNames) ||
                anyFileExists(ZspPathHelper.Combine(directoryPath, "content"),
                    ProjectDatabaseInformationVistaDB.LegacyFixDatabaseFileNames) ||
                anyFileExists(ZspPathHelper.Combine(directoryPath, "web"),
                    ProjectDatabaseInformationVistaDB.LegacyFixDatabaseFileNames))
            {
                return WebProjectDatabaseType.VistaDB;
            }

            if (File.Exists(ZspPathHelper.Combine(directoryPath,
                    "content", ProjectDatabaseInformationSqlCe.FixDatabaseFileName)))
            {
                return WebProjectDatabaseType.SqlCe;
            }

            //Access
            if (File.Exists(ZspPathHelper.Combine(directoryPath, "content",
                    ProjectDatabaseInformationAccessMdb.FixDatabaseFileName)) ||
                File.Exists(ZspPathHelper.Combine(directoryPath, "content",
                    ProjectDatabaseInformationAccessMdb.LegacyFixDatabaseFileName)) ||
                File.Exists(ZspPathHelper.Combine(directoryPath, "web",
                    ProjectDatabaseInformationAccessMdb.LegacyFixDatabaseFileName)))
            {
                return WebProjectDatabaseType.AccessMdb;
            }

            // No connection string and no known database file under the settings folder, content
            // or web, so the project cannot be classified.
            throw new Exception(
                "Datenbanktyp konnte in der Konfigurationsdatei „" +
                configFileSettings.ConfigFilePath +
                "“ oder im Dateisystem nicht erkannt werden. Wurde ggf. die 'content.mdb'-Datei gelöscht?");
        }

        return WebProjectDatabaseType.SqlServer;
    }

    /// <summary>
    /// True as soon as one name exists under baseFolderPath. Any stops at the first hit, and an
    /// empty name list gives false.
    /// </summary>
    private static bool anyFileExists(string baseFolderPath, string[] fileNames)
    {
        return fileNames.Any(fn => File.Exists(ZspPathHelper.Combine(baseFolderPath, fn)));
    }


    /// <summary>
    /// Locates the Access database file. Example: for a path Proj\site.zpproject, the path becomes
    /// the folder Proj, then the fixed file name is tried directly in Proj and then in
    /// Proj\content.
    /// </summary>
    private static FileInfo makeValidWebDBFilePath(ZspFileOrDirectoryInfo path)
    {
        string extension = ProjectDatabaseInformationAccessMdb.FixDatabaseFileExtension;
        string fileName = ProjectDatabaseInformationAccessMdb.FixDatabaseFileName;

        if (string.Equals(path.File.Extension, extension, StringComparison.OrdinalIgnoreCase))
        {
            return path.File;
        }

        if (string.Equals(path.File.Extension, ".zpproject", StringComparison.OrdinalIgnoreCase))
        {
            path = new ZspFileOrDirectoryInfo(path.File.DirectoryName!);
        }

        if (path.Combine(fileName).File.Exists)
        {
            return path.Combine(fileName).File;
        }

        if (path.Combine("content\\" + fileName).File.Exists)
        {
            return path.Combine("content\\" + fileName).File;
        }

        // No candidate exists, so the current path is returned and need not exist. After the
        // .zpproject step, this is the project folder wrapped as a FileInfo.
        return path.File;
    }

    /// <summary>
    /// Same search order as makeValidWebDBFilePath, using the VistaDB file name and extension.
    /// Create checks Exists on the result before using it.
    /// </summary>
    private static FileInfo makeValidVistaDBFilePath(ZspFileOrDirectoryInfo path)
    {
        string extension = ProjectDatabaseInformationVistaDB.FixDatabaseFileExtension;
        string fileName = ProjectDatabaseInformationVistaDB.FixDatabaseFileName;

        if (path.File.Extension.EqualsNoCase(extension))
        {
            return path.File;
        }

        if (path.File.Extension.EqualsNoCase(".zpproject"))
        {
            path = new ZspFileOrDirectoryInfo(path.File.DirectoryName!);
        }

        if (path.Combine(fileName).File.Exists)
        {
            return path.Combine(fileName).File;
        }

        if (path.Combine("content\\" + fileName).File.Exists)
        {
            return path.Combine("content\\" + fileName).File;
        }

        return path.File;
    }

    /// <summary>
    /// Same search order, using the SQL CE file name and extension. Create also checks Exists on
    /// this result.
    /// </summary>
    private static FileInfo makeValidSqlCeFilePath(ZspFileOrDirectoryInfo path)
    {
        string extension = ProjectDatabaseInformationSqlCe.FixDatabaseFileExtension;
        string fileName = ProjectDatabaseInformationSqlCe.FixDatabaseFileName;

        if (path.File.Extension.EqualsNoCase(extension))
        {
            return path.File;
        }

        if (path.File.Extension.EqualsNoCase(".zpproject"))
        {
            path = new ZspFileOrDirectoryInfo(path.File.DirectoryName!);
        }

        if (path.Combine(fileName).File.Exists)
        {
            return path.Combine(fileName).File;
        }

        if (path.Combine("content\\" + fileName).File.Exists)
        {
            return path.Combine("content\\" + fileName).File;
        }

        return path.File;
    }

    /// <summary>
    /// Folder of the resolved settings file. FileInfo.Directory is null only when that path has no
    /// parent.
    /// </summary>
    public static DirectoryInfo? MakeValidWebProjectBaseFolderPath(ZspFileOrDirectoryInfo path)
    {
        FileInfo fileInfo = makeValidSettingsFilePath(path);
        return fileInfo.Directory;
    }

    /// <summary>
    /// Resolves the project settings file. A path with the .zpproject extension is returned without
    /// an existence check. Otherwise the folder is searched for the first *.zpproject file, then
    /// *.zpweb, then web.producer, so current names win over legacy ones. If none of these exists,
    /// the original path is returned unchanged.
    /// </summary>
    private static FileInfo makeValidSettingsFilePath(ZspFileOrDirectoryInfo path)
    {
        if (path.File.Extension.EqualsNoCase(WebProjectSettingsConfigurationFile.FixConfigurationFileExtension))
        {
            return path.File;
        }

        if (path.Combine(WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(path.Directory)).File.Exists)
        {
            return path.Combine(WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(path.Directory)).File;
        }

        if (path.Combine(WebProjectSettingsConfigurationFile.GetLegacyV11FixConfigurationFileName(
                path.Directory)).File.Exists)
        {
            return path.Combine(
                WebProjectSettingsConfigurationFile.GetLegacyV11FixConfigurationFileName(path.Directory)).File;
        }

        if (path.Combine(WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(
                path.Directory)).File.Exists)
        {
            return path.Combine(
                WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(path.Directory)).File;
        }

        return path.File;
    }
}
