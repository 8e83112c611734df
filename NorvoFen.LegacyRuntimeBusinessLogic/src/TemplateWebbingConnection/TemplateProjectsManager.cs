/*
 * Caches template projects in one shared list and answers template questions for web projects from
 * it. GetTemplateProjectByFolder is the way projects enter the list: it reuses a cached project
 * whose base folder matches, or loads and appends a new one. Every public reader takes _cacheLock
 * and goes through getCacheForAllTemplateProjects, which first drops projects that are no longer
 * loaded, so even reads change the list. The manager registers with the host's cache manager when
 * it is constructed and unregisters on Dispose or finalization. The cache-active flag it receives
 * is passed on to each loaded cached project, while the widgets project is held apart from the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection
{
    public class TemplateProjectsManager : 
        IActivatableCache, IDataCacheManagerNotification, IDisposable
    {
        #region Fields
        /// <summary>
        /// Minimum gap of two hours between cleanups triggered from OnScavenged.
        /// </summary>
        private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);

        /// <summary>
        /// Guarded by _cacheLock; read it through getCacheForAllTemplateProjects so that unloaded
        /// entries are purged first.
        /// </summary>
        private readonly List<TemplateProject> _cacheForAllTemplateProjects = new List<TemplateProject>();
        private readonly object _cacheLock = new object();
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly List<string> _templateFolders = new List<string>();
        /// <summary>
        /// Local switch only; the effective state reported by IsCacheActive also needs host
        /// application-level caching.
        /// </summary>
        private bool _isCacheActive = true;
        /// <summary>
        /// MinValue makes the first OnScavenged call always pass the two-hour check.
        /// </summary>
        private DateTime _lastScavengeTime = DateTime.MinValue;
        /// <summary>
        /// Loaded lazily by GetWidgetsTemplateProject and never added to the cached list, so it is
        /// neither purged nor reached by IsCacheActive changes.
        /// </summary>
        private TemplateProject _widgetsTemplateProject;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TemplateProjectsManager"/> class.
        /// </summary>
        /// <param name="host">The host.</param>
        public TemplateProjectsManager(IRuntimeBusinessLogicHost host)
        {
            _host = host;
            // This registration is undone only in doDispose, which is reached from Dispose or the
            // finalizer.
            AppCacheManager.SafeRegisterCache(host, this);
        }

        #endregion Fields 

        #region Properties
        public IRuntimeBusinessLogicHost Host
        {
            get
            {
                return _host;
            }
        }

        #endregion Properties 

        #region Interface Implementations

        #region IActivatableCache

        bool IActivatableCache.IsCacheActive
        {
            get
            {
                // Caching counts as active only when both this instance's flag and the host's
                // application-level caching are on, so this can read false right after true was
                // set.
                return _isCacheActive && _host.AppCacheManager.UseApplicationLevelCaching;
            }
            set
            {
                _isCacheActive = value;

                // Locked because getCacheForAllTemplateProjects changes the shared list; only
                // loaded projects receive the new value.
                lock (_cacheLock)
                {
                    foreach (TemplateProject templateProject in getCacheForAllTemplateProjects())
                    {
                        if (templateProject != null && templateProject.IsLoaded)
                        {
                            // update all template projects
                            ((IActivatableCache) templateProject).IsCacheActive = value;
                        }
                    }
                }
            }
        }

        void IActivatableCache.ClearCache()
        {
        }

        #endregion

        #region IDataCacheManagerNotification

        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        /// <summary>
        /// Called when the cached entities have been scavenged by the Cache Manager.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The instance containing the event data.</param>
        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // check whether a true "cache clean up" is needed
            if (_lastScavengeTime + ScavengeDelta >= DateTime.Now)
            {
                // Example: with the last cleanup at 10:00 and now 11:30, 12:00 >= 11:30 and
                // nothing happens; at 12:01 the cleanup runs.
                return;
            }
            ((IActivatableCache) this).ClearCache();
            // Stamped after ClearCache, so the next two-hour window starts from this cleanup.
            _lastScavengeTime = DateTime.Now;
        }

        #endregion

        #region IDisposable

        void IDisposable.Dispose()
        {
            doDispose();
            // Unregistration has already run, so the finalizer is skipped and doDispose does not
            // run a second time.
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion Interface Implementations 

        #region Destructor

        /// <summary>
        /// Finalizes an instance of the <see cref="TemplateProjectsManager"/> class.
        /// </summary>
        ~TemplateProjectsManager()
        {
            // Reached only when Dispose was not called; it still unregisters from the cache
            // manager.
            doDispose();
        }

        #endregion

        #region Private Methods

        private void doDispose()
        {
           AppCacheManager.SafeUnregisterCache(Host, this);
        }

        /// <summary>
        /// Gets the template project.
        /// </summary>
        /// <param name="templateFolder">The template folder.</param>
        /// <returns>The template project that was loaded from the specified folder.</returns>
        public TemplateProject GetTemplateProjectByFolder(string templateFolder)
        {
            // Trailing backslashes are trimmed so that a path given as 'C:\T\Blue\' or 'C:\T\Blue'
            // compares equal to cached base folders, which are trimmed the same way below.
            var zlpFolderInfo = new ZetaLongPaths.ZlpFileOrDirectoryInfo(templateFolder.TrimEnd(new char[] { '\\' }));
            if (zlpFolderInfo.Directory.Exists == false)
            {
                throw new Exception(
                    string.Format(WebProjectImportResources.TemplateProjectFolderDoesNotExist, zlpFolderInfo.Directory));
            }

            lock (_cacheLock)
            {
                List<TemplateProject> allTemplateProjects = getCacheForAllTemplateProjects();
                foreach (TemplateProject templateProject in allTemplateProjects)
                {
                    // Matching is ordinal and ignores case, so 'C:\T\Blue' finds a project whose
                    // base folder is 'c:\t\blue\'; the first match is returned without reloading.
                    if (string.Compare(
                        zlpFolderInfo.FullName,
                        templateProject.Settings.BaseFolder.FullName.TrimEnd(new char[] { '\\' }),
                        StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return templateProject;
                    }
                }

                // On no match the project is loaded before it is cached, so a Load that throws
                // leaves the list unchanged; Load receives the untrimmed folder string.
                var newTemplateProject = new TemplateProject(_host, this);
                newTemplateProject.Load(new ZetaLongPaths.ZlpFileOrDirectoryInfo(templateFolder));
                
                _templateFolders.Add(templateFolder);
                // The add happens under the same lock as the search, so two callers asking for the
                // same folder cannot both miss it and load it twice.
                _cacheForAllTemplateProjects.Add(newTemplateProject);

                return newTemplateProject;
            }
        }

        /// <summary>
        /// Gets an array of the file names of all intersect templates - that meant all templates of all
        /// template links that the current project has.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        /// <param name="omitExtension">If set to <c>true</c> omit the extension.</param>
        /// <returns>An array of file names.</returns>
        public string[] GetIntersectTemplatesFileNames(WebProject webProject, bool omitExtension = true)
        {
            // The web project is used only to ensure its templates are loaded; the file names then
            // come from every cached template project.
            webProject.EnsureTemplatesLoaded();

            lock (_cacheLock)
            {
                // An empty cache yields null rather than an empty array.
                if (getCacheForAllTemplateProjects().Count <= 0)
                {
                    return null;
                }

                var templatesFileNames = new HashSet<string>();

                foreach (TemplateProject templateProject in getCacheForAllTemplateProjects())
                {
                    // This is a union: a name present in any cached project appears once, and the
                    // default case-sensitive HashSet keeps 'Page' and 'page' as two entries.
                    templatesFileNames.UnionWith(templateProject.TemplateFileManager.GetFileNames(omitExtension));
                }

                return templatesFileNames.ToArray();
            }
        }

        /// <summary>
        /// Gets an array of all intersect item templates names.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        /// <param name="article">The article.</param>
        /// <returns>Null or an array of item template names.</returns>
        public string[] GetIntersectItemTemplatesNames(WebProject webProject, WebArticle article)
        {
            return getIntersectItemTemplatesNames(webProject, article.StyleName);
        }

        /// <summary>
        /// Returns the item template names for articleStyle that every cached project offers,
        /// keeping the spelling and order of the first project's array.
        /// </summary>
        private string[] getIntersectItemTemplatesNames(WebProject webProject, string articleStyle)
        {
            webProject.EnsureTemplatesLoaded();

            lock (_cacheLock)
            {
                if (getCacheForAllTemplateProjects().Count <= 0)
                {
                    return null;
                }

                // One name array per cached project, in list order; the first array drives the
                // intersection below.
                var templateLinksItemTemplateNames =
                    getCacheForAllTemplateProjects().Select(
                        templateProject => templateProject.ItemTemplateManager.GetItemTemplateNames(articleStyle))
                        .ToList();

                // If the first project offers no names, no name can be common, so null is returned
                // at once.
                if (templateLinksItemTemplateNames.Count <= 0 ||
                    templateLinksItemTemplateNames[0].Length <= 0)
                {
                    return null;
                }

                // optimization
                if (templateLinksItemTemplateNames.Count == 1)
                {
                    // With a single project, its array is returned as is, without copying or
                    // filtering.
                    return templateLinksItemTemplateNames[0];
                }

                // have at least two links
                var validNames = new List<string>();
                foreach (string itemTemplateName in templateLinksItemTemplateNames[0])
                {
                    // cnt starts at 1 for the first project, which holds the name by construction,
                    // and rises at most once per other project because Any stops at the first
                    // match.
                    int cnt = 1;
                    for (int i = 1; i < templateLinksItemTemplateNames.Count; i++)
                    {
                        string[] names = templateLinksItemTemplateNames[i];

                        if (names.Any(checkInfo => string.Compare(checkInfo, itemTemplateName, StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            cnt++;
                        }
                    }

                    // Example: A has {List, Grid} and B has {grid, Card}. List ends at cnt 1 of 2
                    // and is dropped; Grid matches 'grid' ignoring case, reaches 2 and is kept as
                    // 'Grid'.
                    if (cnt == templateLinksItemTemplateNames.Count)
                    {
                        validNames.Add(itemTemplateName);
                    }
                }

                // No common name gives null, the same result as an empty cache.
                return validNames.Count <= 0 ? null : validNames.ToArray();
            }
        }

        /// <summary>
        /// Gets the primary template project.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        /// <returns>Null or the primary template project.</returns>
        public TemplateProject GetPrimaryTemplateProject(WebProject webProject)
        {
            if (webProject == null)
            {
                throw new ArgumentNullException("webProject");
            }

            WebProjectSettingsTemplateLink templateLink = webProject.SettingsTemplateLink;

            // A missing primary link throws here, while HasPrimaryTemplateProject returns false
            // for the same case.
            if (templateLink.PrimaryTemplateLink == null)
            {
                var ex = new Exception(Properties.Resources.PrimaryTemplateLinkNotFound);
                // The project folder path is attached to the exception's Data for diagnosis.
                ex.Data["Project base folder path"] = webProject.ProjectFolderPath.FullName;
                throw ex;
            }

            TemplateProject templateProject = templateLink.PrimaryTemplateLink.GetTemplateProject();
            return templateProject;
        }

        public bool HasPrimaryTemplateProject(WebProject webProject)
        {
            if (webProject == null)
            {
                throw new ArgumentNullException("webProject");
            }

            WebProjectSettingsTemplateLink templateLink = webProject.SettingsTemplateLink;

            if (templateLink.PrimaryTemplateLink == null)
            {
                return false;
            }

            TemplateProject templateProject = templateLink.PrimaryTemplateLink.GetTemplateProject();
            // True only when a primary link exists and it resolves to a non-null project.
            return templateProject != null;
        }

        /// <summary>
        /// Gets all template projects.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        /// <returns>Returns all templates projects.</returns>
        public IEnumerable<TemplateProject> GetTemplateProjects(WebProject webProject)
        {
            lock (_cacheLock)
            {
                webProject.EnsureTemplatesLoaded();
                // ToArray hands out a copy, so callers can enumerate it while the shared list is
                // later purged or extended.
                return getCacheForAllTemplateProjects().ToArray();
            }
        }

        /// <summary>
        /// Gets the widgets template project.
        /// </summary>
        /// <returns>The widgets template project.</returns>
        public TemplateProject GetWidgetsTemplateProject()
        {
            if (_widgetsTemplateProject == null)
            {
                _widgetsTemplateProject = new TemplateProject(_host, this);

                // Loaded straight from Host.WidgetsFolder rather than through
                // GetTemplateProjectByFolder.
                _widgetsTemplateProject.Load(new ZetaLongPaths.ZlpFileOrDirectoryInfo(Host.WidgetsFolder));
            }
            return _widgetsTemplateProject;
        }

        /// <summary>
        /// Creates the new template link instance.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        /// <returns>A new instance.</returns>
        public WebSettingsTemplateLink CreateNewTemplateLinkInstance(WebProject webProject)
        {
            return new WebSettingsTemplateLink(webProject);
        }

        /// <summary>
        /// Callers hold _cacheLock, because this returns the shared list itself after removing
        /// projects whose IsLoaded is false, keeping the rest in order.
        /// </summary>
        private List<TemplateProject> getCacheForAllTemplateProjects()
        {
            if (_cacheForAllTemplateProjects.Count > 0)
            {
                _cacheForAllTemplateProjects.RemoveAll(x => x.IsLoaded == false);
            }

            return _cacheForAllTemplateProjects;
        }

        #endregion Private Methods
    }
}
