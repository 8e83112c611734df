/*
 * Keeps an in-memory set of tag templates built from the project's template XML and, when a
 * projects manager is present, from the widgets project's XML as well. The set is filled lazily by
 * the first lookup that finds it empty, and both lookups read it under one lock and compare
 * case-insensitively. The only way to empty it is the IsCacheActive setter, which the constructor
 * and ClearCache trigger by assigning the getter's value back to it. The widgets project never
 * empties its set, and scavenge notifications clear it at most once every two hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Managers
{
    /// <summary>
    /// Creates TagTemplates.
    /// </summary>
    public class TagTemplateManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
    {
        /// <summary>
        /// Two hours: the minimum gap between scavenge-triggered clears.
        /// </summary>
        static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);

        readonly IRuntimeBusinessLogicHost _host;
        readonly TemplateProject _templateProject;
        readonly HashSet<TagTemplate> _cacheForAllTagTemplates = new HashSet<TagTemplate>();
        readonly object _cacheLock = new object();
        /// <summary>
        /// Starting at MinValue makes the first scavenge notification always pass the time check.
        /// </summary>
        DateTime _lastScavengeTime = DateTime.MinValue;

        /// <summary>
        /// Creates a new TagTemplate-Manager.
        /// </summary>
        /// <param name="host">The host providing the actual data.</param>
        /// <param name="templateProject">The TemplateProject.</param>
        public TagTemplateManager(IRuntimeBusinessLogicHost host, TemplateProject templateProject)
        {
            _host = host;
            _templateProject = templateProject;

            ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            // Paired with SafeUnregisterCache in doDispose, which runs from Dispose or the
            // finalizer.
            AppCacheManager.SafeRegisterCache(host, this);
        }

        #region IActivatableCache Members

        bool IActivatableCache.IsCacheActive
        {
            get { return _host.AppCacheManager.UseApplicationLevelCaching; }
            // The assigned value is ignored, and any assignment on a non-widgets project clears
            // the set. The next lookup then reloads it.
            set
            {
                // The list is kept in memory either way, so both values clear it; the widgets
                // project keeps its entries because other projects merge them in.
                // ensure caching for widgets
                if (!_templateProject.IsWidgetsTemplateProject)
                    clearCacheForAllTagTemplates();
            }
        }

        void IActivatableCache.ClearCache()
        {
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
            // Example: if the last clear was at 10:00, a scavenge at 11:30 does nothing, while one
            // at 12:01 clears and records 12:01. The time is recorded even when ClearCache skips
            // the clear.
            if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
            {
                ((IActivatableCache)this).ClearCache();

                _lastScavengeTime = DateTime.Now;
            }
        } 

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            doDispose();
            // Once Dispose has unregistered, the finalizer is skipped so the unregister does not
            // run a second time.
            GC.SuppressFinalize(this);
        }

        ~TagTemplateManager()
        {
            doDispose();
        }

        void doDispose()
        {
            AppCacheManager.SafeUnregisterCache(_host, this);
        } 

        #endregion

        /// <summary>
        /// Gets the TagTemplate for a given name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>Returns the specified TagTemplate.</returns>
        public TagTemplate GetTagTemplateByName(string name)
        {
            lock (_cacheLock)
            {
                // Returns null when no name matches. If several entries share a name, HashSet
                // enumeration order decides which one is returned.
                TagTemplate retVal = getCacheForAllTagTemplates().FirstOrDefault(
                    item => String.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
                return retVal;
            }
        }

        /// <summary>
        /// Returns the distinct names whose Type matches case-insensitively, or an empty array if
        /// there are none.
        /// </summary>
        public string[] GetTagTemplateNamesByType(string type)
        {
            // need a unique list, because the widgets can contain tags from the base template (duplicated tags)
            var namesUnique = new HashSet<string>();

            lock (_cacheLock)
            {
                foreach (TagTemplate tagTempl in getCacheForAllTagTemplates())
                {
                    // only take tags of specific type
                    if (String.Compare(tagTempl.Type, type, StringComparison.OrdinalIgnoreCase) == 0)
                        namesUnique.Add(tagTempl.Name);
                }
            }

            // make .ToArray() lock-free
            return namesUnique.ToArray();
        }

        /// <summary>
        /// Builds a fresh set on each call, with one TagTemplate loaded from each child of
        /// template/tags. If that node is missing, the set is empty. It neither reads nor writes
        /// the cache.
        /// </summary>
        IEnumerable<TagTemplate> getAll()
        {
            var retVal = new HashSet<TagTemplate>();
            XmlNode node = _templateProject.TemplateXmlDocument.SelectSingleNode(@"template/tags");
            if (node != null)
            {
                foreach (XmlNode childNode in node)
                {
                    var item = new TagTemplate(_templateProject);
                    item.Load(childNode);
                    retVal.Add(item);
                }
            }
            return retVal;
        }

        void clearCacheForAllTagTemplates()
        {
            lock (_cacheLock)
                _cacheForAllTagTemplates.Clear();
        }

        HashSet<TagTemplate> getCacheForAllTagTemplates()
        {
            // Callers hold _cacheLock. A template with no tags leaves the set empty, so every
            // lookup parses the XML again.
            if (_cacheForAllTagTemplates.Count <= 0)
            {
                _cacheForAllTagTemplates.UnionWith(getAll());
                // This calls the widgets manager's getAll directly rather than its cache, so the
                // widgets XML is parsed again on every refill.
                if (_templateProject.TemplateProjectsManager != null)
                    _cacheForAllTagTemplates.UnionWith(_templateProject.TemplateProjectsManager.GetWidgetsTemplateProject().TagTemplateManager.getAll());
            }
            return _cacheForAllTagTemplates;
        }
    }
}
