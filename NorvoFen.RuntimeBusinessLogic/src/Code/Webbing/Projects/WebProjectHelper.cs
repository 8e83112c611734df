/*
 * Finds and names web project folders on disk by looking for the project's fixed database or
 * configuration file, either directly in a folder or in its web subfolder. Existence checks go
 * through three per-instance dictionaries keyed by normalized full paths, so each path is probed
 * on disk once per helper and later disk changes are not seen by that instance.
 * GetOpenableWebProjectsPaths walks a few levels down from a start folder, following .lnk
 * shortcuts only there, while NormalizeWebProjectPath and IntelliGetWebProjectName strip trailing
 * web or file components to reach the project root or its name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zeta.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects
{
    public sealed class WebProjectHelper
    {
        #region	private properties
        /// <summary>
        /// No member clears these caches; a cached answer, false included, stays for the life of
        /// the instance.
        /// </summary>
        private readonly Dictionary<string, bool> _cacheForFileExists = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> _cacheForDirectoryExists = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> _cacheForFileOrDirectoryExists = new Dictionary<string, bool>();

        #endregion

        #region	public functions
        /// <summary>
        /// Checks if the specified path is a valid webroot or not
        /// </summary>
        /// <param name="path">specified path</param>
        /// <returns></returns>
        public bool IsValidWebPath(FileOrDirectoryInfo path)
        {
            // Valid when the path exists and either fixed file sits in it or in its web subfolder.
            // Paths with unsupported format or over-long paths count as invalid instead of
            // throwing.
            try
            {
                if (Exists(path))
                {
                    if (Exists(path.Combine("web\\" + WebProjectSettings.FixDatabaseFileName)) ||
                        Exists(path.Combine(WebProjectSettings.FixDatabaseFileName)) ||
                        Exists(path.Combine("web\\" + WebProjectSettings.FixConfigurationFileName)) ||
                        Exists(path.Combine(WebProjectSettings.FixConfigurationFileName)))
                    {
                        return true;
                    }
                }
            }
            catch (NotSupportedException)
            {
                return false;
            }
            catch (PathTooLongException)
            {
                return false;
            }
            return false;
        }

        public FileOrDirectoryInfo[] GetOpenableWebProjectsPaths(FileOrDirectoryInfo path)
        {
            List<FileOrDirectoryInfo> result = new List<FileOrDirectoryInfo>();


            // Depth starts at 0 with a maximum of 2: folders at depths 0 to 2 recurse, so folders
            // up to three levels below the start are checked.
            DoGetOpenableWebProjectsPaths(path, result, 0, 2);

            // An empty result is returned as null, not as an empty array.
            if (result.Count > 0)
            {
                return result.ToArray();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// If the path has trailing "\web" the path is normalized to the website root folder (without web).
        /// Returns the specified web website root path or null, if the last folder component is not found
        /// </summary>
        /// <param name="path">web root path or path to website root</param>
        /// <returns></returns>
        public string NormalizeWebProjectPath(FileOrDirectoryInfo path)
        {
            if ((path == null) || (path.IsEmpty))
            {
                return string.Empty;
            }

            // first we check, that the xxx.db database is in given path
            string result = DoNormalizeWebProjectPath(path, WebProjectSettings.FixDatabaseFileName);

            // The database-based result wins when it names an existing directory; otherwise the
            // path is normalized again by the configuration file name. E.g. C:\Sites\Shop\web
            // gives C:\Sites\Shop either way.
            if (Exists(new DirectoryInfo(result)))
            {
                return result;
            }
            else
            {
                // Workaround, because of Versioning on server - here we have no database
                // if Template is located below web folder
                result = DoNormalizeWebProjectPath(path, WebProjectSettings.FixConfigurationFileName);
                return result;
            }
        }

        /// <summary>
        /// Determines a websites name from the last suffix component in the specified path.  
        /// </summary>
        /// <param name="path">path to website root</param>
        /// <returns></returns>
        public string IntelliGetWebProjectName(FileOrDirectoryInfo path)
        {
            if ((path == null) || (path.IsEmpty))
            {
                return string.Empty;
            }

            string result = DoIntelliGetWebProjectName(path, WebProjectSettings.FixConfigurationFileName);

            string result2 = DoIntelliGetWebProjectName(path, WebProjectSettings.FixDatabaseFileName);

            // The configuration-based name wins unless it is null or empty; the database-based
            // name is computed in every case.
            if (string.IsNullOrEmpty(result))
            {
                return result2;
            }
            return result;
        }
        #endregion

        #region	private functions
        public bool Exists(FileInfo item)
        {
            if (item == null)
            {
                return false;
            }

            // Normalizing the key makes C:\A\ and c:\a share one cache entry.
            string key = NormalizePath(item.FullName);
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            bool exists;
            if (_cacheForFileExists.TryGetValue(key, out exists))
            {
                return exists;
            }

            exists = item.Exists;
            _cacheForFileExists[key] = exists;
            return exists;
        }

        public bool Exists(DirectoryInfo item)
        {
            if (item == null)
            {
                return false;
            }

            string key = NormalizePath(item.FullName);
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            bool exists;
            if (_cacheForDirectoryExists.TryGetValue(key, out exists))
            {
                return exists;
            }

            exists = item.Exists;
            _cacheForDirectoryExists[key] = exists;
            return exists;

        }

        public bool Exists(FileOrDirectoryInfo item)
        {
            if (item == null)
            {
                return false;
            }

            string key = NormalizePath(item.FullName);
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            bool exists;
            if (_cacheForFileOrDirectoryExists.TryGetValue(key, out exists))
            {
                return exists;
            }

            exists = item.Exists;
            _cacheForFileOrDirectoryExists[key] = exists;
            return exists;
        }

        private static string NormalizePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // Lower-cases with the invariant culture, strips trailing slashes, then trims
            // whitespace; a path made only of slashes becomes empty, and Exists then returns
            // false.
            return path.ToLowerInvariant().TrimEnd('\\', '/').Trim();
        }

        private static string DoNormalizeWebProjectPath(FileOrDirectoryInfo path, string fileName)
        {
            // Three cases in order: a web subfolder plus file name has that suffix's length cut
            // from the end, a trailing \web is cut, and a trailing configuration file name is cut
            // along with the backslashes before it. E.g. C:\Sites\Shop\web gives C:\Sites\Shop.
            string result = path.FullName.TrimEnd('\\');

            // if this is for test
            if (result.IndexOf("\\web\\" + fileName, StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                result = result.Substring(0, result.Length - ("\\web\\" + fileName).Length);
                return result;
            }

            if (result.EndsWith("\\web", StringComparison.InvariantCultureIgnoreCase) &&
                result.IndexOf("\\web", StringComparison.InvariantCultureIgnoreCase) >= 0
                )
            {
                result = result.Substring(0, result.Length - "\\web".Length);
                return result;
            }

            if (result.EndsWith(WebProjectSettings.FixConfigurationFileName, StringComparison.InvariantCultureIgnoreCase))
            {
                result = result.Substring(0, result.Length - WebProjectSettings.FixConfigurationFileName.Length).TrimEnd('\\');
            }

            return result;
        }

        private string DoIntelliGetWebProjectName(FileOrDirectoryInfo path, string fileName)
        {
            string result = path.FullName.TrimEnd('\\');

            // Only a valid web path has its web component stripped first;
            // GetFileNameWithoutExtension then drops any dot suffix, so C:\Sites\my.shop\web gives
            // my.
            if (IsValidWebPath(path))
            {
                // but we need to know, if we are in webroot or in directory below....
                if (result.IndexOf("\\web\\" + fileName, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    result = result.Substring(0, result.Length - ("\\web\\" + fileName).Length);
                    return Path.GetFileNameWithoutExtension(result);
                }

                if (result.EndsWith("\\web", StringComparison.InvariantCultureIgnoreCase))
                {
                    result = result.Substring(0, result.Length - "\\web".Length);
                    return Path.GetFileNameWithoutExtension(result);
                }

                return Path.GetFileName(result);
            }
            // Paths that are not valid web paths keep their full last component, e.g.
            // C:\Sites\Shop gives Shop.
            return Path.GetFileName(result);
        }

        private void DoGetOpenableWebProjectsPaths(FileOrDirectoryInfo path, List<FileOrDirectoryInfo> result, int currentDepth, int maxDepth)
        {
            if (Exists(path.Directory))
            {
                // A folder that is a valid web path is added and not searched further, so project
                // folders nested inside it are not reported.
                if (IsValidWebPath(path))
                {
                    result.Add(path);
                    return;
                }

                if (currentDepth <= maxDepth)
                {
                    if (currentDepth == 0)
                    {
                        // Shortcuts are followed only in the start folder; each existing target is
                        // searched from depth 1 as if it were a subfolder.
                        FileInfo[] lnkFiles = path.Directory.GetFiles("*.lnk");
                        foreach (FileInfo lnkFile in lnkFiles)
                        {
                            ShellShortcut shortcut = new ShellShortcut(lnkFile.FullName);

                            string sDestPath = shortcut.Path;
                            if (sDestPath != null)
                            {
                                if (Exists(new FileOrDirectoryInfo(sDestPath)))
                                {
                                    DoGetOpenableWebProjectsPaths(new FileOrDirectoryInfo(sDestPath), result, currentDepth + 1, maxDepth);
                                }
                            }
                        }
                    }

                    // Every subfolder is searched one level deeper, in the order GetDirectories
                    // returns them, which sets the order of the result.
                    DirectoryInfo[] dirs = path.Directory.GetDirectories();
                    foreach (DirectoryInfo dir in dirs)
                    {
                        DoGetOpenableWebProjectsPaths(new FileOrDirectoryInfo(dir), result, currentDepth + 1, maxDepth);
                    }
                }
            }
        } 
        #endregion
    }
}
