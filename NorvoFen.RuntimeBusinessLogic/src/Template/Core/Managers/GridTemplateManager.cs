using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;


namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Managers
{
    #region GridTemplateManager

    /// <summary>
    /// Represents a grid template manager.
    /// </summary>
    public class GridTemplateManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
    {
        /// <summary>
        /// Whether caching is active comes from the host's AppCacheManager, not from a field of
        /// this class.
        /// </summary>
        private readonly IRuntimeBusinessLogicHost _host;

        private readonly TemplateProject _templateProject;


        /// <summary>
        /// Holds this project's grid templates together with those of the widgets project. It is
        /// filled lazily on the first lookup after a clear.
        /// </summary>
        private readonly HashSet<GridTemplate> _cacheForAllGridTemplates = new HashSet<GridTemplate>();

        private readonly object _cacheLock = new object();

        private DateTime _lastScavengeTime = DateTime.MinValue;

        // Time interval (two hours) in which the scavenger is executed
        private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);


        /// <summary>
        /// Creates an instance of the GridTemplateManager class.
        /// </summary>
        /// <param name="host">The IRuntimeBusinessLogicHost used.</param>
        /// <param name="templateProject">The template project owning the grid
        /// templates</param>
        public GridTemplateManager(IRuntimeBusinessLogicHost host,
            TemplateProject templateProject)
        {
            _host = host;
            _templateProject = templateProject;

            #region Update cache

            (this as IActivatableCache).IsCacheActive = (this as IActivatableCache).IsCacheActive;

            #endregion

            // Register cache at app cache manager
            AppCacheManager.SafeRegisterCache(host, this);
        }


        /// <summary>
        /// Gets or sets a value indicating whether caching is activated or not.
        /// </summary>
        bool IActivatableCache.IsCacheActive
        {
            get
            {
                return _host.AppCacheManager.UseApplicationLevelCaching;
            }
            // Setting it clears the cache, which is kept in memory either way, except for the
            // widgets project.
            set
            {
                if (!_templateProject.IsWidgetsTemplateProject)
                {
                    clearCacheForAllGridTemplates();
                }
            }
        }

        /// <summary>
        /// Clears the in-memory cache.
        /// </summary>
        void IActivatableCache.ClearCache()
        {
            // Clears by re-assigning IsCacheActive, which empties the cache. The widgets project
            // and any project that is not loaded are skipped.
            if (_templateProject != null && _templateProject.IsLoaded &&
                !_templateProject.IsWidgetsTemplateProject)
            {
                (this as IActivatableCache).IsCacheActive = (this as IActivatableCache).
                    IsCacheActive;
            }
        }

        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
            // Do nothing here
        }

        /// <summary>
        /// Gets triggered if the surrounding data cache manager gets scavenged.
        /// </summary>
        /// <param name="sender">Reference to the sender of the event.</param>
        /// <param name="args">Event arguments being passed with the event.</param>
        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // Clear data cache manager only once per scavenge interval
            if ((_lastScavengeTime + ScavengeDelta) < DateTime.Now)
            {
                // Trigger an in-memory cache refresh if any exist in memory
                (this as IActivatableCache).ClearCache();

                // Update last scavenge time
                _lastScavengeTime = DateTime.Now;
            }
        }


        void IDisposable.Dispose()
        {
            doDispose();
            GC.SuppressFinalize(this);
        }

        ~GridTemplateManager()
        {
            doDispose();
        }

        private void doDispose()
        {
            // Unregister cache from app cache manager
            AppCacheManager.SafeUnregisterCache(_host, this);
        }


        #region Public methods

        /// <summary>
        /// Gets the <see cref="GridTemplate"/> instance having the specified
        /// name/type tuple or <b>null</b> if no such instance exists.
        /// </summary>
        /// <param name="name">The name of the grid template to lookup.</param>
        /// <param name="type">Type of GridTemplateType</param>
        /// <returns>The <see cref="GridTemplate"/> instance.</returns>
        public GridTemplate GetGridTemplateByName(string name, GridTemplate.GridTemplateType type)
        {
            lock (_cacheLock)
            {
                // The first entry matching both type and name, ignoring case, is returned. HashSet
                // order is not defined, so if several entries match, which one is returned is not
                // fixed.
                GridTemplate template = getCacheForAllGridTemplates().
                    FirstOrDefault(delegate(GridTemplate item)
                        {
                            return item.Type == type && string.Compare(item.Name, name,
                                StringComparison.OrdinalIgnoreCase) == 0;
                        });

                return template;
            }
        }

        /// <summary>
        /// Gets all forms grid template names.
        /// </summary>
        /// <returns>An array containing all forms grid template names.</returns>
        public string[] GetAllFormGridTemplateNames()
        {
            // A HashSet removes exact duplicate names. Names that differ only in case are both
            // kept.
            HashSet<string> names = new HashSet<string>();

            lock (_cacheLock)
            {
                foreach (GridTemplate template in getCacheForAllGridTemplates())
                {
                    if (template.Type == GridTemplate.GridTemplateType.Form)
                    {
                        names.Add(template.Name);
                    }
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// Gets all grid templates from the document.
        /// </summary>
        /// <returns>List of grid templates</returns>
        private IEnumerable<GridTemplate> getAll()
        {
            // Every child node under template/grids becomes a template, whatever its element name.
            HashSet<GridTemplate> result = new HashSet<GridTemplate>();

            // Look-up grid templates
            XmlNode gridTemplatesRootNode = _templateProject.TemplateXmlDocument.SelectSingleNode("template/grids");

            if (gridTemplatesRootNode != null)
            {
                // Load all entries
                foreach (XmlNode gridTemplateNode in gridTemplatesRootNode)
                {
                    GridTemplate gridTemplate = new GridTemplate(_templateProject);
                    gridTemplate.Load(gridTemplateNode);

                    result.Add(gridTemplate);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the cache <see cref="HashSet{GridTemplate}"/> that
        /// contains all grid templates in the template document.
        /// </summary>
        /// <returns>Cache <see cref="HashSet{GridTemplate}"/> with grid
        /// templates.</returns>
        private IEnumerable<GridTemplate> getCacheForAllGridTemplates()
        {
            // An empty set counts as not loaded. A project without grid templates is therefore
            // read again on every call.
            if (_cacheForAllGridTemplates.Count <= 0)
            {
                _cacheForAllGridTemplates.UnionWith(getAll());

                if (_templateProject.TemplateProjectsManager != null)
                {
                    // Also loads the widgets project's templates. This assumes
                    // GetWidgetsTemplateProject returns a project with a GridTemplateManager.
                    _cacheForAllGridTemplates.UnionWith(_templateProject.TemplateProjectsManager.
                        GetWidgetsTemplateProject().GridTemplateManager.getAll());
                }
            }

            return _cacheForAllGridTemplates;
        }

        /// <summary>
        /// Clears the cache that contains all grid templates from the
        /// template document.
        /// </summary>
        private void clearCacheForAllGridTemplates()
        {
            lock (_cacheLock)
            {
                _cacheForAllGridTemplates.Clear();
            }
        }
        #endregion
    }

    #endregion
}
