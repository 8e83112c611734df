/*
 * Migrates a web project folder from older on-disk layouts to the current one by renaming files
 * and folders in place. The entry method first moves the web folder and its database files to
 * content names. It then brings the project configuration file to the form <folderName>.zpproject
 * in two passes. The first pass handles a web.producer file and returns where the resulting
 * project file is. The second pass receives that result and handles a leftover .zpweb file.
 * Database renames are skipped whenever their target already exists.
 */
using System.Linq;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper
{
    using NorvoFen.RuntimeBase.Data.VistaDB;

    using ZetaLongPaths;

    using Ralvenor.VoyagerLibrary.Data;

    internal static class RenamingHelper
    {
        /// <summary>
        /// Order matters here. The database move runs first and stands on its own. The version 1.1
        /// pass works on the path returned by the version 1.0 pass, which may point at the newly
        /// renamed project file instead of the original argument.
        /// </summary>
        public static void CheckRenameWebFolderPathsAndFilePathsFromPreviousVersion(ZlpFileOrDirectoryInfo path)
        {
            checkRenameWebMdbFolderAndFile(path);
            checkRenameWebConfigurationFileFromVersion11(
                checkRenameWebConfigurationFileFromVersion10(path));
        }

        // VERSION 1.2: web.mdb -> content.mdb
        private static void checkRenameWebMdbFolderAndFile(ZlpFileOrDirectoryInfo path)
        {
            ZlpDirectoryInfo webProjectDir = path.EffectiveDirectory;

            ZlpDirectoryInfo webDir = webProjectDir.CombineDirectory("web");
            ZlpDirectoryInfo contentDir = webProjectDir.CombineDirectory("content");
            // The whole folder is moved only when content does not exist yet. If both folders
            // exist, web is left alone and the file checks below look only inside content.
            if (webDir.Exists && !contentDir.Exists)
            {
                VistaDBHelper.CloseVistaDB();
                webDir.MoveTo(contentDir);
            }

            // These checks run after the folder move, so a web.mdb carried over from the old web
            // folder is found under content.
            ZlpFileInfo webMdbFile = contentDir.CombineFile("web.mdb");
            ZlpFileInfo contentMdbFile = contentDir.CombineFile("content.mdb");
            // If both web.mdb and content.mdb exist, neither is touched and the old file stays
            // where it is.
            if (webMdbFile.Exists && !contentMdbFile.Exists)
            {
                webMdbFile.MoveTo(contentMdbFile);
            }

            // vdb:
            ZlpFileInfo webVdb3File = contentDir.CombineFile("web.vdb3");
            ZlpFileInfo contentVdb3File = contentDir.CombineFile("content.vdb3");
            // Each VistaDB file generation (.vdb3, .vdb4, .vdb5) gets its own
            // rename-if-target-absent check, so a folder holding several generations has each of
            // them renamed.
            if (webVdb3File.Exists && !contentVdb3File.Exists)
            {
                VistaDBHelper.CloseVistaDB();
                webVdb3File.MoveTo(contentVdb3File);
            }

            ZlpFileInfo webVdb4File = contentDir.CombineFile("web.vdb4");
            ZlpFileInfo contentVdb4File = contentDir.CombineFile("content.vdb4");
            if (webVdb4File.Exists && !contentVdb4File.Exists)
            {
                VistaDBHelper.CloseVistaDB();
                webVdb4File.MoveTo(contentVdb4File);
            }

            ZlpFileInfo webVdb5File = contentDir.CombineFile("web.vdb5");
            ZlpFileInfo contentVdb5File = contentDir.CombineFile("content.vdb5");
            if (webVdb5File.Exists && !contentVdb5File.Exists)
            {
                VistaDBHelper.CloseVistaDB();
                webVdb5File.MoveTo(contentVdb5File);
            }
        }

        // VERSION 1.0/VERSION 1.1: (.zpweb ->) web.producer -> <folderName>.zpproject
        private static ZlpFileOrDirectoryInfo checkRenameWebConfigurationFileFromVersion10(
            ZlpFileOrDirectoryInfo path)
        {
            ZlpDirectoryInfo webProjectDir = path.EffectiveDirectory;

            string oldNamePath = ZlpPathHelper.Combine(webProjectDir.FullName, "web.producer");

            // A web.producer file marks an older project. When there is none, control falls
            // through to the block below, which only normalizes the name of an existing
            // .zpproject.
            if (ZlpIOHelper.FileExists(oldNamePath))
            {
                // If .zpproject files already exist, the first one returned by GetFiles is kept as
                // the project file, and web.producer is deleted rather than renamed.
                ZlpFileInfo[] allZpProjectFiles = webProjectDir.GetFiles("*.zpproject");
                if (allZpProjectFiles.Length > 0)
                {
                    ZlpFileInfo firstAcceptableZpProjectFile = allZpProjectFiles[0];
                    string folderName = webProjectDir.Name;
                    // Example: for a folder named MySite the target is MySite.zpproject inside
                    // that folder, so an old.zpproject there is moved to that name.
                    string newNamePath = ZlpPathHelper.Combine(webProjectDir.FullName, folderName + ".zpproject");

                    // The name test ignores case, so a file already named mysite.zpproject is left
                    // as it is.
                    if (!firstAcceptableZpProjectFile.EqualsNoCase(newNamePath))
                    {
                        // rename first acceptable .zpproject
                        if (ZlpIOHelper.FileExists(newNamePath))
                        {
                            // When another file already holds the target name, the chosen file is
                            // deleted instead of overwriting it, and the existing target becomes
                            // the project file.
                            ZlpIOHelper.DeleteFile(firstAcceptableZpProjectFile.FullName);
                        }
                        else
                        {
                            ZlpIOHelper.MoveFile(firstAcceptableZpProjectFile.FullName, newNamePath);
                        }

                        // The variable is re-pointed at the target, so the caller gets the
                        // normalized file whether the chosen file was moved or deleted.
                        firstAcceptableZpProjectFile = new ZlpFileInfo(newNamePath);
                    }

                    ZlpIOHelper.DeleteFile(oldNamePath);
                    return new ZlpFileOrDirectoryInfo(firstAcceptableZpProjectFile);
                }
                else
                {
                    string folderName = webProjectDir.Name;
                    string newNamePath = ZlpPathHelper.Combine(webProjectDir.FullName, folderName + ".zpproject");
                    if (!ZlpIOHelper.FileExists(newNamePath))
                    {
                        ZlpIOHelper.MoveFile(oldNamePath, newNamePath);
                    }

                    // Unlike the branch above, this branch returns the same kind of entry it was
                    // given. A directory argument yields the project directory, and a file
                    // argument yields the new project file.
                    if (path.IsDirectory)
                    {
                        return new ZlpFileOrDirectoryInfo(new ZlpFileInfo(newNamePath).Directory);
                    }
                    else
                    {
                        return new ZlpFileOrDirectoryInfo(new ZlpFileInfo(newNamePath));
                    }
                }
            }

            // if while version 1.0 or 1.1 the file was named: folderName.zpproject, then check it
            {
                // This applies the same normalization as above to folders without web.producer
                // whose .zpproject has some other name.
                ZlpFileInfo[] allZpProjectFiles = webProjectDir.GetFiles("*.zpproject");
                if (allZpProjectFiles.Length > 0)
                {
                    ZlpFileInfo firstAcceptableZpProjectFile = allZpProjectFiles[0];
                    string folderName = webProjectDir.Name;
                    string newNamePath = ZlpPathHelper.Combine(webProjectDir.FullName, folderName + ".zpproject");

                    if (!firstAcceptableZpProjectFile.EqualsNoCase(newNamePath))
                    {
                        // rename first acceptable .zpproject
                        if (ZlpIOHelper.FileExists(newNamePath))
                        {
                            ZlpIOHelper.DeleteFile(firstAcceptableZpProjectFile.FullName);
                        }
                        else
                        {
                            ZlpIOHelper.MoveFile(firstAcceptableZpProjectFile.FullName, newNamePath);
                        }

                        firstAcceptableZpProjectFile = new ZlpFileInfo(newNamePath);
                    }

                    return new ZlpFileOrDirectoryInfo(firstAcceptableZpProjectFile);
                }
            }

            // There was nothing to rename, so the original argument is returned unchanged.
            return path;
        }

        // VERSION 1.1: .zpweb -> <folderName>.zpproject
        private static void checkRenameWebConfigurationFileFromVersion11(ZlpFileOrDirectoryInfo path)
        {
            ZlpDirectoryInfo webProjectDir = path.EffectiveDirectory;

            // for version 1.0 -> 1.1 update remove the obsolete .zpweb file, 
            // because we rename it to .zpproject now
            string zpwebPath = getFirstFileWithExtension(webProjectDir, ".zpweb");
            // zpwebPath is the full path of the first .zpweb file, or null when the folder has
            // none.
            if (ZlpIOHelper.FileExists(zpwebPath))
            {
                ZlpFileInfo[] allZpProjectFiles = webProjectDir.GetFiles("*.zpproject");
                // When a .zpproject exists, the .zpweb is deleted after the project file is
                // normalized. When none exists, the .zpweb itself is renamed to become the project
                // file, unless the target name is taken.
                if (allZpProjectFiles.Length > 0)
                {
                    ZlpFileInfo firstAcceptableProject = allZpProjectFiles[0];
                    string folderName = webProjectDir.Name;
                    string newNamePath = ZlpPathHelper.Combine(webProjectDir.FullName, folderName + ".zpproject");

                    if (!firstAcceptableProject.EqualsNoCase(newNamePath))
                    {
                        // rename first acceptable .zpproject
                        if (ZlpIOHelper.FileExists(newNamePath))
                        {
                            ZlpIOHelper.DeleteFile(firstAcceptableProject.FullName);
                        }
                        else
                        {
                            ZlpIOHelper.MoveFile(firstAcceptableProject.FullName, newNamePath);
                        }
                    }

                    ZlpIOHelper.DeleteFile(zpwebPath);
                }
                else
                {
                    string folderName = webProjectDir.Name;
                    string newNamePath = ZlpPathHelper.Combine(webProjectDir.FullName, folderName + ".zpproject");
                    if (!ZlpIOHelper.FileExists(newNamePath))
                    {
                        ZlpIOHelper.MoveFile(zpwebPath, newNamePath);
                    }
                }
            }
            else
            {
                // With no .zpweb present, only the first .zpproject is brought to the folder-name
                // form, as in the version 1.0 pass.
                ZlpFileInfo[] allZpProjectFiles = webProjectDir.GetFiles("*.zpproject");
                if (allZpProjectFiles.Length > 0)
                {
                    ZlpFileInfo firstAcceptableProject = allZpProjectFiles[0];
                    string folderName = webProjectDir.Name;
                    string newNamePath = ZlpPathHelper.Combine(webProjectDir.FullName, folderName + ".zpproject");

                    if (!firstAcceptableProject.EqualsNoCase(newNamePath))
                    {
                        // rename first acceptable .zpproject
                        if (ZlpIOHelper.FileExists(newNamePath))
                        {
                            ZlpIOHelper.DeleteFile(firstAcceptableProject.FullName);
                        }
                        else
                        {
                            ZlpIOHelper.MoveFile(firstAcceptableProject.FullName, newNamePath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The extension is accepted with or without its leading dot: both ".zpweb" and "zpweb"
        /// give the pattern *.zpweb. Returns null when no file matches.
        /// </summary>
        private static string getFirstFileWithExtension(ZlpDirectoryInfo folder, string ext)
        {
            return folder
                .GetFiles("*." + ext.TrimStart('.'))
                .Select(f => f.FullName)
                .FirstOrDefault();
        }
    }
}
