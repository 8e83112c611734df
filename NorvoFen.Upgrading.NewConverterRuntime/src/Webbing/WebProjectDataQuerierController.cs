/*
 * Turns a web project file or folder path into a ready database querier. The path is first checked
 * against the known project layouts. A project with content\content.sdf is then opened through the
 * runtime's own project storage factory, and any other project goes through this module's factory.
 * Each call builds and configures a new querier.
 */
using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Data.Base;
using ZetaLongPaths;
using NorvoFen.Upgrading.NewConverterRuntime.Webbing.ProjectStorage;

namespace NorvoFen.Upgrading.NewConverterRuntime.Webbing
{
    internal static class WebProjectDataQuerierController
    {
        /// <summary>
        /// Throws a plain Exception with a German message when the path is not recognised as a web
        /// project.
        /// </summary>
        public static IAdoNetQuerier GetQuerier(string webProjectFileOrFolderPath)
        {
            var project = new ZlpFileOrDirectoryInfo(webProjectFileOrFolderPath);
            if (!IsValidWebPath(project))
            {
                throw new Exception(string.Format("'{0}' ist kein gültiger Pfad zu einem Web-Projekt.", webProjectFileOrFolderPath));
            }
            // The current program's file database (content\content.sdf, SQL CE) is read as 006 reads it.
            if (ZlpIOHelper.FileExists(ZlpPathHelper.Combine(WebProjectDatabaseInformationFactory.MakeValidWebProjectBaseFolderPath(project).FullName, "content", "content.sdf")))
            {
                // The runtime factory gets the original path string wrapped in its short-path
                // type, not the long-path object built above.
                var sqlCeInformation = NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage.ProjectDatabaseInformationFactory.Create(null, new ZetaShortPaths.ZspFileOrDirectoryInfo(webProjectFileOrFolderPath), true);
                sqlCeInformation.Configure();
                return sqlCeInformation.DataQuerier;
            }
            ProjectDatabaseInformationBase projectInformation = WebProjectDatabaseInformationFactory.Create(project);
            projectInformation.Configure();
            return projectInformation.DataQuerier;
        }

        /// <summary>
        /// An existing path is accepted when content.vdb4 lies under content or directly in it, or
        /// when it is itself a web.producer or .zpproject file. Otherwise the folder is searched
        /// for a .zpproject, then a .zpweb, then a web.producer file, and the name found must exist
        /// when combined with the path. A path that does not exist passes only if its effective
        /// folder holds web.producer. URI-like or overlong paths return false instead of throwing.
        /// </summary>
        private static bool IsValidWebPath(ZlpFileOrDirectoryInfo path)
        {
            try
            {
                if (Exists(path))
                {
                    if(Exists(path.Combine(@"content\content.vdb4")) || Exists(path.Combine("content.vdb4")))
                    {
                        // Neu: ZPPROJECT-VistaV4-Projekt
                        return true;
                    }

                    if (path.File.Exists)
                    {
                        var legacyV10FileName = WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(path.EffectiveDirectory);
                        if ((!string.IsNullOrEmpty(legacyV10FileName) && path.File.Name.EndsWithNoCase(legacyV10FileName))
                            || path.File.Name.EndsWithNoCase(".zpproject"))
                        {
                            // Alt: V1-Projektdatei
                            return true;
                        }
                    }

                    var fileName = WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(path.EffectiveDirectory);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = WebProjectSettingsConfigurationFile.GetLegacyV11FixConfigurationFileName(path.EffectiveDirectory);
                        if (string.IsNullOrEmpty(fileName))
                        {
                            fileName = WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(path.EffectiveDirectory);
                            if (string.IsNullOrEmpty(fileName))
                            {
                                return false;
                            }
                            return Exists(path.Combine(fileName));
                        }
                        return Exists(path.Combine(fileName));
                    }
                    return Exists(path.Combine(fileName));
                }

                var legacyV10Name = WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(path.EffectiveDirectory);
                if (!string.IsNullOrEmpty(legacyV10Name) && Exists(new ZlpFileOrDirectoryInfo(ZlpPathHelper.Combine(path.EffectiveDirectory.FullName, legacyV10Name))))
                {
                    //Alt: V1-Projektverzeichnis
                    return true;
                }
                return false;
            }
            catch (NotSupportedException)
            {
                return false; // wenn Pfad z.B. URI ist
            }
            catch (PathTooLongException)
            {
                return false;
            }
        }

        /// <summary>
        /// Treats null, and paths that are empty after normalising, as not existing. Otherwise it
        /// defers to the item's own Exists.
        /// </summary>
        private static bool Exists(ZlpFileOrDirectoryInfo item)
        {
            if (item == null) return false;
            if (string.IsNullOrEmpty(normalizePath(item.FullName))) return false;
            return item.Exists;
        }

        /// <summary>
        /// Lowercases the path, strips trailing backslashes and slashes, then trims whitespace. The
        /// result is used only for the emptiness test, so a path of only slashes and spaces counts
        /// as empty.
        /// </summary>
        private static string normalizePath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                return path.ToLowerInvariant().TrimEnd('\\', '/').Trim();
            }

            return path;
        }
    }
}
