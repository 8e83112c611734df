using System.IO;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

/// <summary>
/// Makes the database information of a project from its path (the project folder or its configuration file).
/// </summary>
public static class ProjectDatabaseInformationFactory
{
    /// <summary>
    /// Reads the configuration file (the given one, else the one in the folder) and returns the information
    /// of the project's SQL CE database (content\content.sdf beside it, or the file's alternative connection
    /// string), or of its SQL Server database where the alternative connection string names that provider.
    /// </summary>
    public static ProjectDatabaseInformationBase Create(ICachingEnvironment? cachingEnvironment, ZspFileOrDirectoryInfo path, bool isReadOnly)
    {
        var configurationFile = path.IsFile && path.File.Exists
            ? WebProjectSettingsConfigurationFileExtensions.Create(path.File)
            : WebProjectSettingsConfigurationFileExtensions.Create(path.EffectiveDirectory);

        if (configurationFile.AlternativeConnectionString?.ProviderName == ProjectDatabaseInformationSqlServer.ProviderName)
        {
            return new ProjectDatabaseInformationSqlServer(cachingEnvironment, configurationFile);
        }

        return new ProjectDatabaseInformationSqlCe(cachingEnvironment, configurationFile, isReadOnly);
    }
}
