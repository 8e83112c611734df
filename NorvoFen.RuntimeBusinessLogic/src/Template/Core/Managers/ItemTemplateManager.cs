using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Managers
{
    /// <summary>
    /// Creates ItemTemplates.
    /// </summary>
    public class ItemTemplateManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
    {
        /// <summary>
        /// Minimum gap between two clears triggered by scavenge notifications; with MinValue as the
        /// start time, the first notification always clears.
        /// </summary>
        static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);

        readonly IRuntimeBusinessLogicHost _host;
        readonly TemplateProject _templateProject;
        /// <summary>
        /// Built lazily on first lookup and refilled whenever it is empty; all reads and writes go
        /// through _cacheLock.
        /// </summary>
        readonly HashSet<ItemTemplate> _cacheForAllItemTemplates = new HashSet<ItemTemplate>();
        readonly object _cacheLock = new object();
        DateTime _lastScavengeTime = DateTime.MinValue;

        /// <summary>
        /// Creates a new ItemTemplate-Manager.
        /// </summary>
        /// <param name="host">The host providing the actual data.</param>
        /// <param name="templateProject">The TemplateProject.</param>
        public ItemTemplateManager(IRuntimeBusinessLogicHost host, TemplateProject templateProject)
        {
            _host = host;
            _templateProject = templateProject;

            ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            // Registration lets the cache manager call ClearCache and the scavenge notifications
            // below.
            AppCacheManager.SafeRegisterCache(host, this);
        }

        #region IActivatableCache Members

        bool IActivatableCache.IsCacheActive
        {
            get { return _host.AppCacheManager.UseApplicationLevelCaching; }
            set
            {
                // The list is kept in memory either way, so both values clear it.
                // ensure caching for widgets
                if (!_templateProject.IsWidgetsTemplateProject)
                    clearCacheForAllItemTemplates();
            }
        }

        void IActivatableCache.ClearCache()
        {
            // A null or not yet loaded project is skipped, so nothing is cleared before templates
            // can be read.
            if (_templateProject != null && _templateProject.IsLoaded)
            {
                // ensure caching for widgets
                if (!_templateProject.IsWidgetsTemplateProject)
                    ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            }
        } 

        #endregion

        #region IDataCacheManagerNotification Members

        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
            // nothing on purpose
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // With a delta of two hours, a scavenge at 10:00 clears and the next clear happens at
            // the first scavenge after 12:00.
            if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
            {
                ((IActivatableCache)this).ClearCache();

                // Set only after a clear, so notifications that are skipped do not push the next
                // clear back.
                _lastScavengeTime = DateTime.Now;
            }
        } 

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Finalizer and Dispose both unregister; SuppressFinalize keeps an explicit Dispose from
        /// unregistering a second time.
        /// </summary>
        void IDisposable.Dispose()
        {
            doDispose();
            GC.SuppressFinalize(this);
        }

        ~ItemTemplateManager()
        {
            doDispose();
        }

        void doDispose()
        {
            AppCacheManager.SafeUnregisterCache(_host, this);
        } 

        #endregion

        /// <summary>
        /// Retrieves the specified ItemTemplate.
        /// </summary>
        /// <param name="name">The name of the ItemTemplate.</param>
        /// <param name="type">The type of the ItemTemplate.</param>
        /// <returns>Returns an ItemTemplate with the specified name.</returns>
        public ItemTemplate GetItemTemplate(string name, ItemTemplateType type)
        {
            return GetItemTemplate(name, type, WebArticleStyle.None);
        }

        /// <summary>
        /// Retrieves the specified ItemTemplate.
        /// </summary>
        /// <param name="name">The name of the ItemTemplate.</param>
        /// <param name="type">The type of the ItemTemplate.</param>
        /// <param name="articleStyleName">Name of the article style.</param>
        /// <returns>Returns an ItemTemplate with the specified name.</returns>
        public ItemTemplate GetItemTemplate(string name, ItemTemplateType type, string articleStyleName)
        {
            // The lock also guards the refill inside getCacheForAllItemTemplates, so two callers
            // never fill the set together.
            lock (_cacheLock)
            {
                // Returns the first match in HashSet order, so when several entries share a name,
                // type and style, which one comes back is not fixed; returns null when none
                // matches.
                ItemTemplate retVal = getCacheForAllItemTemplates().FirstOrDefault(
                    item => (item.Type == type) &&
                            (String.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0) &&
                            (String.Compare(item.ArticleStyleName, articleStyleName, StringComparison.OrdinalIgnoreCase) == 0));
                return retVal;
            }
        }

        /// <summary>
        /// Retrieves the specified ItemTemplate.
        /// </summary>
        /// <param name="name">The name of the ItemTemplate.</param>
        /// <param name="articleStyleName">Name of the article style.</param>
        /// <returns>Returns an ItemTemplate with the specified name.</returns>
        public ItemTemplate GetItemTemplate(string name, string articleStyleName)
        {
            lock (_cacheLock)
            {
                // Ignores the type, so entries of different types with the same name and style can
                // answer this lookup.
                ItemTemplate retVal = getCacheForAllItemTemplates().FirstOrDefault(
                    item => (String.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0) &&
                            (String.Compare(item.ArticleStyleName, articleStyleName, StringComparison.OrdinalIgnoreCase) == 0));
                return retVal;
            }
        }

        /// <summary>
        /// Gets all item template names of a given article style.
        /// </summary>
        /// <param name="articleStyleName">Name of the article style.</param>
        /// <returns>Array of ItemTemplate names.</returns>
        internal string[] GetItemTemplateNames(string articleStyleName)
        {
            // Names can repeat across types and across the merged widgets entries, so the set
            // keeps each name once.
            var namesUnique = new HashSet<string>();

            lock (_cacheLock)
            {
                foreach (ItemTemplate iTempl in getCacheForAllItemTemplates())
                {
                    if (String.Compare(iTempl.ArticleStyleName, articleStyleName, StringComparison.OrdinalIgnoreCase) == 0)
                        namesUnique.Add(iTempl.Name);
                }
            }

            // make .ToArray() lock-free
            return namesUnique.ToArray();
        }

        /// <summary>
        /// Retrieves the ItemTemplate for a given article style.
        /// </summary>
        /// <param name="articleStyleName">Name of the article style.</param>
        /// <returns>The ItemTemplate if one exists for the specified article style, else null.</returns>
        public ItemTemplate GetItemTemplate(string articleStyleName)
        {
            lock (_cacheLock)
            {
                // Returns an arbitrary entry of the style, or null when the style has no entries.
                ItemTemplate retVal = getCacheForAllItemTemplates().FirstOrDefault(
                    item => String.Compare(item.ArticleStyleName, articleStyleName, StringComparison.OrdinalIgnoreCase) == 0);
                return retVal;
            }
        }

        IEnumerable<ItemTemplate> getAll()
        {
            var retVal = new HashSet<ItemTemplate>();
            // A document without a template/items node yields an empty set rather than an error.
            XmlNode node = _templateProject.TemplateXmlDocument.SelectSingleNode(@"template/items");
            if (node != null)
            {
                foreach (XmlNode childNode in node)
                {
                    var item = new ItemTemplate(_templateProject);
                    item.Load(childNode);
                    retVal.Add(item);
                }
            }
            return retVal;
        }

        IEnumerable<ItemTemplate> getCacheForAllItemTemplates()
        {
            // An empty template list can never stay cached, so a project with no items reparses
            // the XML on every lookup.
            if (_cacheForAllItemTemplates.Count <= 0)
            {
                _cacheForAllItemTemplates.UnionWith(getAll());
                // Without a projects manager only this project's own items are cached, with no
                // widget entries merged in.
                if (_templateProject.TemplateProjectsManager != null)
                    _cacheForAllItemTemplates.UnionWith(_templateProject.TemplateProjectsManager.GetWidgetsTemplateProject().ItemTemplateManager.getAll());
            }
            return _cacheForAllItemTemplates;
        }

        void clearCacheForAllItemTemplates()
        {
            // Locks on its own because the IsCacheActive setter calls it outside any lookup lock.
            lock (_cacheLock)
                _cacheForAllItemTemplates.Clear();
        }
    }
}
