using System;
using System.Collections.Generic;
using System.IO;

using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data.Caching;

using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.ShellLink;
using NorvoFen.RuntimeBase.AppHost;

using NorvoFen.RuntimeBusinessLogic.Template;
using NorvoFen.RuntimeBusinessLogic.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Branches;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Templates
{
    /// <summary>
    /// This class manages templates. It keeps the loaded template projects of a web project
    /// in a cache and provides access to the template files and item templates of them.
    /// </summary>
    public class TemplateProjectsManager : WebManagerBase,
        IActivatableCache, IDataCacheManagerNotification, IDisposable
    {
        #region IDisposable
        /// <summary>
        /// The finalizer and Dispose both unregister the cache, so unregistering must tolerate
        /// being called twice.
        /// </summary>
        ~TemplateProjectsManager()
        {
            doDispose();
        }

        public void Dispose()
        {
            doDispose();
            GC.SuppressFinalize(this);
        }

        private void doDispose()
        {
            RuntimeBaseHost.SafeUnregisterCache(WebProject.Host, this);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Registering in the constructor keeps this manager in the application cache manager until
        /// it is disposed or finalized.
        /// </summary>
        public TemplateProjectsManager(WebProject webProject)
            : base(webProject)
        {
            WebProject.Host.AppCacheManager.RegisterCache(this);
        }
        #endregion

        #region GetOpenableTemplatesPathList
        /// <summary>
        /// Gets list of openable templates
        /// </summary>
        /// <param name="rootDirectory">Path to arbitrary directory</param>
        /// <remarks>
        /// This function scans the first level of the supplied directory and
        /// the directories its shortcuts point to.
        /// </remarks>
        public List<FileOrDirectoryInfo> GetOpenableTemplatesPathList(FileOrDirectoryInfo rootDirectory)
        {
            return GetOpenableTemplatesPathList(rootDirectory, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }

        private List<FileOrDirectoryInfo> GetOpenableTemplatesPathList(FileOrDirectoryInfo rootDirectory, HashSet<string> visitedFolders)
        {
            // Only the first directory level is scanned, but each shortcut that points to an
            // existing folder not scanned yet is scanned recursively through this method.
            visitedFolders.Add(rootDirectory.FullName.TrimEnd('\\', '/'));
            List<FileOrDirectoryInfo> result = new List<FileOrDirectoryInfo>();

            // Load subfolders
            DirectoryInfo[] dirs = rootDirectory.Directory.GetDirectories();
            foreach (DirectoryInfo subfolder in dirs)
            {
                if (IsValidTemplatePath(new FileOrDirectoryInfo(subfolder)))
                {
                    result.Add(new FileOrDirectoryInfo(subfolder));
                }
            }

            // Dereference links
            FileInfo[] lnks = rootDirectory.Directory.GetFiles("*.lnk");
            foreach (FileInfo linkFileInfo in lnks)
            {
                ShellShortcut link = new ShellShortcut(linkFileInfo.FullName);
                FileOrDirectoryInfo curPath = new FileOrDirectoryInfo(link.Path);

                // Shortcuts to files or to missing folders are skipped.
                if (!curPath.Directory.Exists || !visitedFolders.Add(curPath.FullName.TrimEnd('\\', '/')))
                {
                    continue;
                }

                List<FileOrDirectoryInfo> folders = GetOpenableTemplatesPathList(curPath, visitedFolders);
                if (folders != null)
                {
                    result.AddRange(folders);
                }
            }

            return result;
        }
        #endregion

        #region IsValidTemplatePath
        /// <summary>
        /// Detects whether a path is an existing folder that contains a template.xml file.
        /// </summary>
        /// <param name="path">The file or folder path</param>
        /// <returns>True if the folder is a template folder, false otherwise or if the path is not supported or too long</returns>
        public static bool IsValidTemplatePath(FileOrDirectoryInfo path)
        {
            // Invalid or overlong paths count as not a template folder instead of throwing.
            try
            {
                return path.Exists && path.Directory.Exists && path.Combine("template.xml").File.Exists;
            }
            catch (NotSupportedException)
            {
                return false;
            }
            catch (PathTooLongException)
            {
                return false;
            }
        }
        #endregion

        #region GetTemplateProjectByFolder
        /// <summary>
        /// Gets a template project by the folder it resides in.
        /// Throws an exception if it is not loaded and loadIfNotPresent is false.
        /// </summary>
        /// <param name="templateFolder">Template folder</param>
        /// <param name="loadIfNotPresent">Loads the template project if it is not loaded.</param>
        /// <returns>Template project</returns>
        public TemplateProject GetTemplateProjectByFolder(string templateFolder, bool loadIfNotPresent)
        {
            // Trailing backslashes are trimmed on both sides so that "C:\t\" and "C:\t" compare
            // equal. The comparison ignores case.
            FileOrDirectoryInfo directory = new FileOrDirectoryInfo(templateFolder.TrimEnd(new char[] { '\\' }));

            lock (_cacheLock)
            {
                List<TemplateProject> cached = GetCacheForAllTemplateProjects();
                foreach (TemplateProject curCachedTp in cached)
                {
                    if (String.Compare(directory.FullName, curCachedTp.Settings.BaseFolder.FullName.TrimEnd(new char[] { '\\' }), true) == 0)
                    {
                        return curCachedTp;
                    }
                }

                // Loading and adding happen under the lock, so two callers cannot add the same
                // folder twice.
                if (loadIfNotPresent)
                {
                    TemplateProject tp = new TemplateProject(this);
                    tp.Load(new FileOrDirectoryInfo(templateFolder));

                    _cacheForAllTemplateProjects.Add(tp);
                    return tp;
                }

                // Reached only when the folder is not cached and loading was not requested.
                throw new ApplicationException(String.Format(
                    Resources.Str_TemplateProjectsManager_TemplateProjectForFolder0NotFound, 
                    templateFolder));
            }
        }
        #endregion

        #region GetTemplateProjectByID
        public TemplateProject GetTemplateProjectByID(int id)
        {
            lock (_cacheLock)
            {
                List<TemplateProject> projects = GetCacheForAllTemplateProjects();
                foreach (TemplateProject tp in projects)
                {
                    if (tp.ID == id)
                    {
                        return tp;
                    }
                }
            }

            // Returns null when no cached project has this ID.
            return null;
        }
        #endregion

        #region HasTemplateProject
        /// <summary>
        /// Gets a valua indicating whether template project is present in the system.
        /// </summary>
        public bool HasTemplateProject(TemplateProject templateProject)
        {
            TemplateProject tp = GetTemplateProjectByID(templateProject.ID);
            // A project that is cached but empty counts as not present.
            return tp != null && !tp.IsEmpty;
        }
        #endregion

        #region GetIntersectTemplatesFileNames
        /// <summary>
        /// Gets the template file names of all loaded template projects,
        /// or null if no template project is loaded.
        /// </summary>
        public string[] GetIntersectTemplatesFileNames()
        {
            // Despite the name, this is a union. Every file name from every loaded project is
            // added once to the set.
            Set<string> result;

            lock (_cacheLock)
            {
                if (GetCacheForAllTemplateProjects().Count <= 0)
                {
                    return null;
                }

                result = new Set<string>();
                foreach (TemplateProject tp in GetCacheForAllTemplateProjects())
                {
                    result.AddRange(tp.TemplateFileManager.GetFileNames(true));
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Gets the intersect overview templates names.
        /// </summary>
        /// <param name="article">The web article.</param>
        public string[] GetIntersectItemTemplatesNames(WebArticle article)
        {
            return GetIntersectItemTemplatesNames(article.StyleName);
        }

        /// <summary>
        /// Gets the intersect overview templates names.
        /// </summary>
        /// <param name="articleStyle">The article style.</param>
        public string[] GetIntersectItemTemplatesNames(string articleStyle)
        {
            // Returns the names from the first project that also occur, ignoring case, in every
            // other project. For example, {a,b} with {B,c} gives {a}. Null stands for no projects,
            // an empty first list or an empty result.
            List<string[]> allTemplates;
            List<string> intersection;
            int counter;
            int j;

            lock (_cacheLock)
            {
                if (GetCacheForAllTemplateProjects().Count <= 0)
                {
                    return null;
                }

                allTemplates = new List<string[]>();
                foreach (TemplateProject tp in GetCacheForAllTemplateProjects())
                {
                    allTemplates.Add(tp.ItemTemplateManager.GetItemTemplateNames(articleStyle));
                }

                if (allTemplates.Count <= 0 || allTemplates[0].Length <= 0)
                {
                    return null;
                }

                // With a single project, its list is returned as is, without removing duplicates.
                if (allTemplates.Count == 1)
                {
                    return allTemplates[0];
                }

                intersection = new List<string>();
                foreach (string curTmp in allTemplates[0])
                {
                    // The count starts at 1 for the first project, and each other project adds at
                    // most 1 because the inner loop breaks after the first match.
                    counter = 1;

                    for (j = 1; j < allTemplates.Count; j++)
                    {
                        foreach (string curTmpY in allTemplates[j])
                        {
                            if (String.Compare(curTmpY, curTmp, true) == 0)
                            {
                                counter++;
                                break;
                            }
                        }
                    }

                    if (counter == allTemplates.Count)
                    {
                        intersection.Add(curTmp);
                    }
                }

                return intersection.Count <= 0 ? null : intersection.ToArray();
            }
        }
        #endregion

        #region GetPageTemplateFilePath
        /// <summary>
        /// Gets the page template file path.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="templateProject">The template project.</param>
        public FileInfo GetPageTemplateFilePath(WebPage page, TemplateProject templateProject)
        {
            // The page's own template takes precedence, then its folder's template, and finally
            // "default".
            string templateName = page.TemplateFile;
            if (String.IsNullOrEmpty(templateName))
            {
                WebProjectFolder folder = page.ProjectFolder;
                if (!folder.IsNullOrEmpty())
                {
                    templateName = folder.TemplateFile;
                }
            }

            string fileName;

            if (String.IsNullOrEmpty(templateName))
            {
                if (templateProject == null)
                {
                    throw new TemplateException(Resources.Str_TemplateProjectsManager_NoTemplateInTheProject);
                }

                fileName = "default.*";
            }
            else
            {
                fileName = templateName + ".*";
            }

            // Any extension matches. When several files match, the first returned one is used.
            FileInfo[] templateFiles = templateProject.TemplateFileManager.GetFilePaths(fileName);

            if (templateFiles.Length > 0)
            {
                return templateFiles[0];
            }

            throw new TemplateException(string.Format(Resources.Str_TemplateProjectsManager_TemplateFileNotFound, fileName));
        }
        #endregion
        #region GetPageTemplateFileContents


        /// <summary>
        /// Gets the contents of the page template file and of its frame files.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="templateProject">The template project.</param>
        public string[] GetPageTemplateFileContents(WebPage page, TemplateProject templateProject)
        {
            List<string> result = new List<string>();

            // The first entry is always the page template. Frame file contents follow in the order
            // the frameset lists them.
            FileInfo templateFile = GetPageTemplateFilePath(page, templateProject);
            string content = UnicodeString.ReadTextFile(templateFile);
            result.Add(content);

            // Handle frames
            if (HtmlFrameHelper.IsFrameset(content))
            {
                FileOrDirectoryInfo[] frameFiles = HtmlFrameHelper.GetFrameFileNames(content);
                if (frameFiles != null)
                {
                    string contentFrame;

                    foreach (FileOrDirectoryInfo frameFile in frameFiles)
                    {
                        contentFrame = UnicodeString.ReadTextFile(frameFile.File);
                        result.Add(contentFrame);
                    }
                }
            }

            return result.ToArray();
        }
        #endregion
        #region ChangeTemplatesEncodings
        /// <summary>
        /// Changes the templates encodings.
        /// </summary>
        /// <param name="newEncoding">The new encoding.</param>
        /// <param name="useBomIfApplicable">if set to <c>true</c> [use bom if applicable].</param>
        public void ChangeTemplatesEncodings(
            System.Text.Encoding newEncoding, 
            bool useBomIfApplicable)
        {
            lock (_cacheLock)
            {
                foreach (TemplateProject tp in GetCacheForAllTemplateProjects())
                {
                    ChangeTemplateEncodings(tp, newEncoding, useBomIfApplicable);
                }
            }
        }

        /// <summary>
        /// Changes the template encodings
        /// </summary>
        /// <param name="templateProject">Template project</param>
        /// <param name="newEncoding">The new encoding.</param>
        /// <param name="useBomIfApplicable">if set to <c>true</c> [use bom if applicable].</param>
        public void ChangeTemplateEncodings(
            TemplateProject templateProject, 
            System.Text.Encoding newEncoding, 
            bool useBomIfApplicable)
        {
            // Only the top level of the templates folder is re-encoded; subfolders are left
            // unchanged.
            DirectoryInfo di = templateProject.Settings.TemplatesFolder;
            foreach (FileInfo file in di.GetFiles())
            {
                UnicodeString.ChangeHtmlFileEncoding(file, newEncoding, useBomIfApplicable);
            }
        }
        #endregion

        #region RemoveTemplate
        /// <summary>
        /// Removes the specified template from the loaded templates collection
        /// </summary>
        /// <param name="templateProject">Template to remove.</param>
        public void RemoveTemplate(TemplateProject templateProject)
        {
            lock (_cacheLock)
            {
                // A project that is not in the cache is ignored.
                _cacheForAllTemplateProjects.Remove(templateProject);
            }
        } 
        #endregion

        #region GetNextTemplateProjectInBubbleChain
        /// <summary>
        /// Gets the next template project in the bubble chain.
        /// </summary>
        /// <param name="templateProject">The template project.</param>
        public TemplateProject GetNextTemplateProjectInBubbleChain(TemplateProject templateProject)
        {
            // The smart objects template project ends the chain
            if (templateProject.IsSmartObjectTemplateProject)
            {
                // The chain runs from an ordinary project to the primary project, then to the
                // smart objects project, then ends.
                return null;
            }

            TemplateProject result;

            if (templateProject.IsPrimaryTemplateProject)
            {
                result = GetSmartObjectsTemplateProject();
            }
            else
            {
                result = GetPrimaryTemplateProject();
            }

            return result;
        }
        #endregion

        #region GetPrimaryTemplateProject
        /// <summary>
        /// Gets the primary template project of the web project.
        /// </summary>
        public TemplateProject GetPrimaryTemplateProject()
        {
            PrimaryTemplateLink primaryTemplateLink = WebProject.Settings.PrimaryTemplateLink;

            return primaryTemplateLink.GetTemplateProject();
        }
        #endregion

        #region TemplateProjects
        /// <summary>
        /// All template projects
        /// </summary>
        public TemplateProject[] TemplateProjects
        {
            // Returns a snapshot copy, so callers can enumerate it while the cache changes.
            get
            {
                lock (_cacheLock)
                {
                    return GetCacheForAllTemplateProjects().ToArray();
                }
            }
        }
        #endregion

        #region GetSmartObjectsTemplateProject
        /// <summary>
        /// Gets the smart objects template project, loaded from the active objects folder of the host.
        /// </summary>
        public TemplateProject GetSmartObjectsTemplateProject()
        {
            // This project is loaded lazily once and kept outside the cache list, so clearing the
            // cache never drops it. The check runs without the lock.
            if (_smartObjectsTemplateProject == null)
            {
                _smartObjectsTemplateProject = new TemplateProject(this);
                _smartObjectsTemplateProject.Load(new FileOrDirectoryInfo(WebProject.Host.ActiveObjectsFolder));
            }

            return _smartObjectsTemplateProject;
        }

        TemplateProject _smartObjectsTemplateProject;
        #endregion

        #region Caching infrastructure

        #region Active
        /// <summary>
        /// Gets or sets a value indicating whether caching is used.
        /// </summary>
        /// <value><c>true</c> if caching is used; otherwise, <c>false</c>.</value>
        bool IActivatableCache.IsCacheActive
        {
            // Caching is active only when both this flag and application-level caching are on.
            get { return _isCacheActive && WebProject.Host.AppCacheManager.UseApplicationLevelCaching; }
            set
            {
                // The flag is passed on only to the projects cached right now; projects loaded
                // later do not receive it.
                _isCacheActive = value;

                lock (_cacheLock)
                {
                    foreach (TemplateProject tp in GetCacheForAllTemplateProjects())
                    {
                        ((IActivatableCache) tp).IsCacheActive = value;
                    }
                }
            }
        }
        bool _isCacheActive = true;
        #endregion

        #region ClearCache
        /// <summary>
        /// Clears the cache.
        /// </summary>
        void IActivatableCache.ClearCache()
        {
            ClearCacheForAllTemplateProjects();
        }
        #endregion
        #region StatusInformation
        /// <summary>
        /// Gets the status information.
        /// </summary>
        /// <value>The status information.</value>
        DataCacheManagerStatusInformation IActivatableCache.StatusInformation
        {
            get
            {
                // No status information is provided.
                return null;
            }
        }
        #endregion

        #region (private) ClearCacheForAllTemplates
        /// <summary>
        /// Removes all loaded template projects from the cache.
        /// </summary>
        private void ClearCacheForAllTemplateProjects()
        {
            lock (_cacheLock)
            {
                _cacheForAllTemplateProjects.Clear();
            }
        }
        #endregion
        #region (private) GetCacheForAllTemplates
        /// <summary>
        /// Gets the cache for all templates.
        /// </summary>
        private List<TemplateProject> GetCacheForAllTemplateProjects()
        {
            return _cacheForAllTemplateProjects;
        }
        #endregion

        #region _cacheForAllTemplates, _cacheLock
        readonly List<TemplateProject> _cacheForAllTemplateProjects = new List<TemplateProject>();
        readonly object _cacheLock = new object();
        #endregion
        #region _scavengeCount, _lastScavengeTime, _scavengeDelta
        int _scavengeCount;
        DateTime _lastScavengeTime = DateTime.MinValue;
        static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);
        #endregion
        #endregion

        #region IDataCacheManagerNotification
        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // Scavenge notifications clear the cache at most once every two hours. The first
            // notification always clears because the last time starts at MinValue.
            if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
            {
                ((IActivatableCache) this).ClearCache();

                _lastScavengeTime = DateTime.Now;
                _scavengeCount++;
            }
        }
        #endregion
    }
}
