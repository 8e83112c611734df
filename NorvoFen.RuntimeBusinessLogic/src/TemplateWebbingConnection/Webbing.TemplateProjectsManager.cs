/*
 * Keeps one shared list of loaded template projects per host, looked up by folder path, plus a
 * widgets project held on its own. GetTemplateProjectByFolder is the only method here that adds to
 * the list. It loads a project the first time a folder is requested and returns the cached one
 * afterwards. The query methods call EnsureTemplatesLoaded on the web project and then read the
 * list under _cacheLock. Each read goes through getCacheForAllTemplateProjects, which first drops
 * projects that are no longer loaded. The instance registers with AppCacheManager when
 * constructed, unregisters on dispose or finalization, and handles scavenge notifications at most
 * once every two hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection {
    public class TemplateProjectsManager : IActivatableCache, IDataCacheManagerNotification, IDisposable {
        /// <summary>
        /// Minimum gap between two handled scavenge notifications; a notification that arrives
        /// within two hours of the last handled one is ignored.
        /// </summary>
        private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);
        private readonly IRuntimeBusinessLogicHost _host;
        /// <summary>
        /// Projects returned by GetTemplateProjectByFolder; read and changed only while _cacheLock
        /// is held, and pruned of unloaded entries by getCacheForAllTemplateProjects.
        /// </summary>
        private readonly List<TemplateProject> _cacheForAllTemplateProjects = new List<TemplateProject>();
        private readonly object _cacheLock = new Object();
        private readonly List<string> _templateFolders = new List<string>();
        /// <summary>
        /// Loaded lazily by GetWidgetsTemplateProject and kept outside
        /// _cacheForAllTemplateProjects, so pruning, the list queries and the IsCacheActive
        /// propagation do not reach it.
        /// </summary>
        private TemplateProject _widgetsTemplateProject;
        private bool _isCacheActive = true;
        /// <summary>
        /// Starts at MinValue so the first scavenge notification is always handled.
        /// </summary>
        private DateTime _lastScavengeTime = DateTime.MinValue;

        public TemplateProjectsManager(IRuntimeBusinessLogicHost host) {
            _host = host;
            // Registration lets this instance receive cache notifications such as OnScavenged;
            // doDispose undoes it.
            AppCacheManager.SafeRegisterCache(host, this);
        }

        public IRuntimeBusinessLogicHost Host {
            get {
                return _host;
            }
        }

        #region IActivatableCache Members

        bool IActivatableCache.IsCacheActive {
            // Active only when both this manager's own flag and the host's application-level
            // caching switch are on; the setter changes only the own flag.
            get { return this._isCacheActive && this._host.AppCacheManager.UseApplicationLevelCaching; }
            set {
                _isCacheActive = value;
                // The new value is pushed to each project still in the list; the lock stops the
                // list from changing during the loop.
                lock (_cacheLock)
                {
                    foreach (TemplateProject templateProject in getCacheForAllTemplateProjects())
                    {
                        if (templateProject != null && templateProject.IsLoaded) {
                            ((IActivatableCache) templateProject).IsCacheActive = value;
                        }
                    }
                }
            }
        }

        void IActivatableCache.ClearCache() {
        }

        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) {
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args) {
            // Example: if the last handled notification was at 10:00, one at 11:30 is skipped,
            // while one at 12:01 clears the cache and moves the mark to 12:01.
            if (_lastScavengeTime + ScavengeDelta < DateTime.Now) {
                ((IActivatableCache) this).ClearCache();
                _lastScavengeTime = DateTime.Now;
            }
        }

        #endregion

        void IDisposable.Dispose() {
            doDispose();
            // The finalizer would only repeat the unregistration, so it is suppressed once Dispose
            // has run.
            GC.SuppressFinalize(this);
        }

        ~TemplateProjectsManager() {
            doDispose();
        }

        private void doDispose() {
            AppCacheManager.SafeUnregisterCache(Host, this);
        }

        public TemplateProject GetTemplateProjectByFolder(string templateFolder) {
            // Trailing backslashes are stripped so the path can be compared with the stored base
            // folders, which are trimmed the same way below.
            var templateFolderInfo = new ZlpFileOrDirectoryInfo(templateFolder.TrimEnd(new[] {'\\'}));
            // A missing folder throws before the lock is taken and before anything is cached.
            if (!templateFolderInfo.Directory.Exists) {
                throw new Exception(string.Format(WebProjectImportResources.TemplateProjectFolderDoesNotExist, templateFolderInfo.Directory));
            }
            // Search and insert run under one lock, so two callers asking for the same folder get
            // the same instance instead of loading it twice.
            lock(_cacheLock){
                List<TemplateProject> list = getCacheForAllTemplateProjects();
                foreach(TemplateProject project in list){
                    // Case-insensitive ordinal match; for example C:\Tpl\Shop\ and c:\tpl\shop
                    // both find the project whose base folder is C:\Tpl\Shop.
                    bool stringEquals = string.Compare(templateFolderInfo.FullName, project.Settings.BaseFolder.FullName.TrimEnd(new[] {'\\'}), StringComparison.OrdinalIgnoreCase) == 0;
                    if (stringEquals) {
                        return project;
                    }
                }
                // When no match is found, a new project is loaded from the untrimmed path and
                // appended, so the next call for this folder returns it.
                var templateProject = new TemplateProject(_host, this);
                templateProject.Load(new ZlpFileOrDirectoryInfo(templateFolder));
                _templateFolders.Add(templateFolder);
                _cacheForAllTemplateProjects.Add(templateProject);
                return templateProject;
            }
        }

        public string[] GetIntersectTemplatesFileNames(WebProject webProject, bool omitExtension = true) {
            // Called before _cacheLock is taken; the list read below holds whatever projects exist
            // after this call.
            webProject.EnsureTemplatesLoaded();
            lock (_cacheLock) {
                List<TemplateProject> allTemplateProjects = getCacheForAllTemplateProjects();
                // Returns null, not an empty array, when no template projects are cached.
                if (allTemplateProjects.Count <= 0) {
                    return null;
                }
                // The set merges the file names of all cached projects, so a name found in any
                // project appears once, in no fixed order. Names that differ only in case are kept
                // apart.
                var hashSet = new HashSet<string>();
                foreach (TemplateProject project in getCacheForAllTemplateProjects()) {
                    hashSet.UnionWith(project.TemplateFileManager.GetFileNames(omitExtension));
                }
                return hashSet.ToArray();
            }
        }

        public string[] GetIntersectItemTemplatesNames(WebProject webProject, WebArticle article) {
            return getIntersectItemTemplatesNames(webProject, article.StyleName);
        }

        /// <summary>
        /// Returns the item template names for the given article style that every cached project
        /// offers, or null when there are none.
        /// </summary>
        private string[] getIntersectItemTemplatesNames(WebProject webProject, string articleStyle) {
            webProject.EnsureTemplatesLoaded();
            lock (_cacheLock) {
                List<TemplateProject> allTemplateProjects = getCacheForAllTemplateProjects();
                if (allTemplateProjects.Count <= 0) {
                    return null;
                }
                List<string[]> templateNamesArray = allTemplateProjects.Select(templateProject => templateProject.ItemTemplateManager.GetItemTemplateNames(articleStyle)).ToList();
                // If the first project has no names, none can be common to all projects, so null
                // is returned at once.
                if (templateNamesArray.Count <= 0 || templateNamesArray[0].Length <= 0) {
                    return null;
                }
                // With one project its array is returned as it is, without the case-insensitive
                // matching below.
                if (templateNamesArray.Count == 1) {
                    return templateNamesArray[0];
                }
                var list = new List<string>();
                string[] first = templateNamesArray[0];
                for (int firstIndex = 0; firstIndex < first.Length; ++firstIndex) {
                    string itemTemplateName = first[firstIndex];
                    // The counter starts at 1 for the first project itself, and a name is kept
                    // only if every other project also has it. Example: [A, B], [b, C], [B] gives
                    // B a count of 3, so B is kept with the first project's casing; A stays at 1
                    // and is dropped.
                    int counter = 1;
                    for (int secondIndex = 1; secondIndex < templateNamesArray.Count; ++secondIndex) {
                        string[] second = templateNamesArray[secondIndex];
                        if (second.Any(checkInfo => string.Compare(checkInfo, itemTemplateName, StringComparison.OrdinalIgnoreCase) == 0)) {
                            ++counter;
                        }
                    }
                    if (counter == templateNamesArray.Count) {
                        list.Add(itemTemplateName);
                    }
                }
                // Finding no common name also returns null rather than an empty array.
                return list.Count <= 0 ? null : list.ToArray();
            }
        }

        public TemplateProject GetPrimaryTemplateProject(WebProject webProject) {
            if (webProject == null) {
                throw new ArgumentNullException("webProject");
            }
            // Unlike HasPrimaryTemplateProject, a missing primary link is an error here; the
            // project folder path is stored in the exception's Data.
            WebSettingsTemplateLink templateLink = webProject.SettingsTemplateLink.PrimaryTemplateLink;
            if (templateLink == null) {
                var ex = new Exception(Resources.PrimaryTemplateLinkNotFound);
                ex.Data["Project base folder path"] = webProject.ProjectFolderPath.FullName;
                throw ex;
            }
            TemplateProject templateProject = templateLink.GetTemplateProject();
            return templateProject;
        }


        public bool HasPrimaryTemplateProject(WebProject webProject) {
            if (webProject == null) {
                throw new ArgumentNullException("webProject");
            }
            WebSettingsTemplateLink templateLink = webProject.SettingsTemplateLink.PrimaryTemplateLink;
            if (templateLink == null) {
                // A missing link and a link that yields no project both count as having no primary
                // template project.
                return false;
            }
            TemplateProject templateProject = templateLink.GetTemplateProject();
            return templateProject != null;
        }

        public IEnumerable<TemplateProject> GetTemplateProjects(WebProject webProject) {
            lock (_cacheLock) {
                // Here EnsureTemplatesLoaded runs inside the lock, and the result is an array
                // copy, so callers can enumerate it while the list changes.
                webProject.EnsureTemplatesLoaded();
                return getCacheForAllTemplateProjects().ToArray();
            }
        }

        public TemplateProject GetWidgetsTemplateProject() {
            // Loaded once from the host's widgets folder on the first call and reused after that.
            if (_widgetsTemplateProject == null) {
                _widgetsTemplateProject = new TemplateProject(_host, this);
                _widgetsTemplateProject.Load(new ZlpFileOrDirectoryInfo(_host.WidgetsFolder));
            }
            return _widgetsTemplateProject;
        }


        public WebSettingsTemplateLink CreateNewTemplateLinkInstance(WebProject webProject) {
            return new WebSettingsTemplateLink(webProject);
        }

        private List<TemplateProject> getCacheForAllTemplateProjects() {
            // Every caller shown holds _cacheLock. Entries whose IsLoaded is false are removed in
            // place, so the returned live list holds only loaded projects.
            if (_cacheForAllTemplateProjects.Count > 0) {
                _cacheForAllTemplateProjects.RemoveAll(x => !x.IsLoaded);
            }
            return _cacheForAllTemplateProjects;
        }
    }
}
