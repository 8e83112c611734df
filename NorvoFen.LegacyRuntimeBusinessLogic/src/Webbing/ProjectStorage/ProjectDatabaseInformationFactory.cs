/*
 * Decides which kind of database backs a web project and builds the matching
 * ProjectDatabaseInformationBase subclass for Access, SQL Server or VistaDB. Create first resolves
 * a settings file from the given path. If that file exists on disk, detectDBType picks the type
 * from its alternative connection string and from which fixed database file sits beside it.
 * Without a settings file, the type comes from database files near the path, VistaDB first, and a
 * settings object is built for a config file in that database's folder. The make…FilePath helpers
 * share one search order: accept a matching extension, step from a .zpweb file to its folder, then
 * try that folder and its web subfolder.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage
{
  public static class ProjectDatabaseInformationFactory
  {
    public static ProjectDatabaseInformationBase Create(IRuntimeBusinessLogicHost host, WebProject project,
      ZlpFileOrDirectoryInfo projectPath)
    {
      // The result is a .zpweb file, the current or legacy v10 configuration file in the folder,
      // or the input path itself; only its existence is tested next.
      ZlpFileInfo settingsFilePath = makeValidSettingsFilePath(host, projectPath);
      string settingsFileExisting = settingsFilePath.Exists ? settingsFilePath.FullName : null;

      WebProjectSettingsConfigurationFile configFileSettings;
      WebDatabaseType dbType;

      if (settingsFileExisting == null)
      {
        // VistaDB wins over Access because the Access lookup runs only when no VistaDB file
        // exists, so a folder holding both database files is treated as VistaDB.
        var dbFileVistaDB = makeValidVistaDBFilePath(new ZlpFileOrDirectoryInfo(projectPath));
        var dbFolderVistaDB = (dbFileVistaDB != null && dbFileVistaDB.Exists) ? dbFileVistaDB.Directory : null;
        if (dbFolderVistaDB != null && dbFolderVistaDB.Exists)
        {
          configFileSettings = new WebProjectSettingsConfigurationFile(project,
            ZlpPathHelper.Combine(dbFolderVistaDB.FullName, WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(host, dbFolderVistaDB)));
          dbType = WebDatabaseType.VistaDB;
        }
        else
        {
          // This is the fallback branch: the project counts as Access even when no Access file
          // exists, because makeValidWebDBFilePath then returns the input path itself.
          var dbFileAccess = makeValidWebDBFilePath(new ZlpFileOrDirectoryInfo(projectPath));
          var dbFolderAccess = dbFileAccess.Directory;
          // If the resolved file has no directory, the settings object stays null and is passed to
          // the Access constructor as null.
          configFileSettings = (dbFolderAccess != null)
            ? new WebProjectSettingsConfigurationFile(project,
              ZlpPathHelper.Combine(dbFolderAccess.FullName, WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(host, dbFolderAccess)))
            : null;
          dbType = WebDatabaseType.AccessMdb;
        }
      }
      else
      {
        configFileSettings = new WebProjectSettingsConfigurationFile(project, settingsFileExisting);
        // When a settings file exists, its connection string and the files beside it decide the
        // type, and the file-search branch above is skipped.
        dbType = detectDBType(configFileSettings);
      }

      switch (dbType)
      {
        case WebDatabaseType.AccessMdb:
          return new ProjectDatabaseInformationAccessMdb(host, project, configFileSettings);
        case WebDatabaseType.SqlServer:
          return new ProjectDatabaseInformationSqlServer(host, project, configFileSettings);
        case WebDatabaseType.VistaDB:
          return new ProjectDatabaseInformationVistaDB(host, project, configFileSettings);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Any non-null alternative connection string means SQL Server. Otherwise the fixed VistaDB
    /// file name, then the Access one, is sought in the config file's web subfolder and its own
    /// folder, and finding neither throws.
    /// </summary>
    private static WebDatabaseType detectDBType(WebProjectSettingsConfigurationFile configFileSettings)
    {
      var webProjectFolderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(configFileSettings.ConfigFilePath);

      if (configFileSettings.AlternativeConnectionString == null)
      {
        // Access or VistaDB
        ProjectDatabaseInformationBase infoTmp1 = new ProjectDatabaseInformationVistaDB(null, null, null);
        ProjectDatabaseInformationBase infoTmp2 = new ProjectDatabaseInformationAccessMdb(null, null, null);

        // The instances above are built with null arguments only to read their fixed database file
        // names.
        if (ZlpIOHelper.FileExists(ZlpPathHelper.Combine(webProjectFolderPath, "web", infoTmp1.FixDatabaseFileName))
          || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(webProjectFolderPath, infoTmp1.FixDatabaseFileName)))
        {
          return WebDatabaseType.VistaDB;
        }

        if (ZlpIOHelper.FileExists(ZlpPathHelper.Combine(webProjectFolderPath, "web", infoTmp2.FixDatabaseFileName))
          || ZlpIOHelper.FileExists(ZlpPathHelper.Combine(webProjectFolderPath, infoTmp2.FixDatabaseFileName)))
        {
          return WebDatabaseType.AccessMdb;
        }

        throw new Exception(string.Format(Resources.CannotDetectDatabaseType, configFileSettings.ConfigFilePath));
      }

      return WebDatabaseType.SqlServer;
    }

    /// <summary>
    /// When nothing matches, path.File is returned unchanged, so a caller can get a file that does
    /// not exist. All extension checks ignore case.
    /// </summary>
    private static ZlpFileInfo makeValidWebDBFilePath(ZlpFileOrDirectoryInfo path)
    {
      var accessExtns = new ProjectDatabaseInformationAccessMdb(null, null, null).FixDatabaseFileExtension;
      var accessDbName = new ProjectDatabaseInformationAccessMdb(null, null, null).FixDatabaseFileName;
      if (path.File.Extension.ToLowerInvariant() == accessExtns.ToLowerInvariant())
      {
        return path.File;
      }

      if (path.File.Extension.ToLowerInvariant() == (".zpweb").ToLowerInvariant())
      {
        // A .zpweb project file is replaced by its folder, so the database name is looked up
        // beside it.
        path = new ZlpFileOrDirectoryInfo(path.File.Directory);
      }

      if (path.Combine(accessDbName).File.Exists)
      {
        return path.Combine(accessDbName).File;
      }

      if (path.Combine("web\\" + accessDbName).File.Exists)
      {
        return path.Combine("web\\" + accessDbName).File;
      }

      return path.File;
    }

    /// <summary>
    /// This runs the same search as makeValidWebDBFilePath, using VistaDB's fixed extension and
    /// file name.
    /// </summary>
    private static ZlpFileInfo makeValidVistaDBFilePath(ZlpFileOrDirectoryInfo path)
    {
      var vistaDbExtns = new ProjectDatabaseInformationVistaDB(null, null, null).FixDatabaseFileExtension;
      var vistaDbName = new ProjectDatabaseInformationVistaDB(null, null, null).FixDatabaseFileName;
      if (path.File.Extension.ToLowerInvariant() == vistaDbExtns.ToLowerInvariant())
      {
        return path.File;
      }

      if (path.File.Extension.ToLowerInvariant() == (".zpweb").ToLowerInvariant())
      {
        path = new ZlpFileOrDirectoryInfo(path.File.Directory);
      }

      if (path.Combine(vistaDbName).File.Exists)
      {
        return path.Combine(vistaDbName).File;
      }

      if (path.Combine("web\\" + vistaDbName).File.Exists)
      {
        return path.Combine("web\\" + vistaDbName).File;
      }

      return path.File;
    }

    private static ZlpFileInfo makeValidSettingsFilePath(IRuntimeBusinessLogicHost host, ZlpFileOrDirectoryInfo path)
    {
      // A .zpweb path is returned whether or not it exists; Create tests Exists afterwards.
      if (path.File.Extension.ToLowerInvariant() == (".zpweb").ToLowerInvariant())
      {
        return path.File;
      }

      if (path.Combine(WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(host, path.Directory)).File.Exists)
      {
        return path.Combine(WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(host, path.Directory)).File;
      }

      // The legacy v10 name is tried only when the current name is absent, so a folder holding
      // both files uses the current one.
      if (path.Combine(WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(host, path.Directory)).File.Exists)
      {
        return path.Combine(WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(host, path.Directory)).File;
      }	
      
      return path.File;
    }
  }
}
