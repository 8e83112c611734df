/*
 * Locates and opens the settings configuration file of a web project folder. The extension methods
 * hand off to WebProjectSettingsConfigurationFile to get the current file name and the two legacy
 * names. The Create overload for a folder combines those names with the folder path and picks the
 * first name that exists on disk. The Create overload for a file wraps the given file directly.
 * Both overloads return null when their input is null or does not exist.
 */
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
    public static class WebProjectSettingsConfigurationFileExtensions
    {
        public static string GetFixConfigurationFileName(this System.IO.DirectoryInfo projectFolderPath) =>
            WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(projectFolderPath);

        public static string GetLegacyV11FixConfigurationFileName(this System.IO.DirectoryInfo projectFolderPath) =>
            WebProjectSettingsConfigurationFile.GetLegacyV11FixConfigurationFileName(projectFolderPath);

        public static string GetLegacyV10FixConfigurationFileName(this System.IO.DirectoryInfo projectFolderPath) =>
            WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(projectFolderPath);

        /// <summary>
        /// Returns null unless the file exists, so callers never get an object for a missing file
        /// path.
        /// </summary>
        public static WebProjectSettingsConfigurationFile Create(System.IO.FileInfo configFilePath)
        {
            if (configFilePath == null || !configFilePath.Exists) return null;

            return new WebProjectSettingsConfigurationFile(configFilePath.FullName);
        }

        /// <summary>
        /// Returns null for a missing folder; for an existing folder it always returns an instance,
        /// even when no configuration file is present yet.
        /// </summary>
        public static WebProjectSettingsConfigurationFile Create(System.IO.DirectoryInfo baseFolderPath)
        {
            if (baseFolderPath == null || !baseFolderPath.Exists) return null;

            var file = ZspPathHelper.Combine(baseFolderPath.FullName, WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(baseFolderPath));

            // Fallback order matters: the V10 name is only used when no V11 file exists, so if both
            // legacy files exist the V11 one wins. If none exists, the current (missing) path is still passed on.
            if (!System.IO.File.Exists(file))
            {
                var fileV11 = ZspPathHelper.Combine(baseFolderPath.FullName, WebProjectSettingsConfigurationFile.GetLegacyV11FixConfigurationFileName(baseFolderPath));
                if (System.IO.File.Exists(fileV11)) file = fileV11;

                var fileV10 = ZspPathHelper.Combine(baseFolderPath.FullName, WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(baseFolderPath));
                if (!System.IO.File.Exists(fileV11) && System.IO.File.Exists(fileV10)) file = fileV10;
            }

            return new WebProjectSettingsConfigurationFile(file);
        }
    }
}
