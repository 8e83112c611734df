/*
 * Keeps an in-memory set of text templates, read from the project's XML node "template/texts"
 * together with those of the widgets template project, and answers case-insensitive lookups by
 * name or by type. The set is filled lazily by the first lookup after it is found empty, always
 * under _cacheLock. The constructor registers the manager with the application cache manager, and
 * Dispose or the finalizer unregisters it. The set is emptied through the IsCacheActive setter or
 * ClearCache, and scavenge notifications call ClearCache at most once per two hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Managers
{
    public class TextTemplateManager
        : IActivatableCache,
          IDataCacheManagerNotification,
          IDisposable
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly TemplateProject _templateProject;

        /// <summary>
        /// An empty set counts as not yet filled, so a project with no text templates is read from
        /// XML again on every lookup.
        /// </summary>
        private readonly HashSet<TextTemplate> _cacheForAllTextTemplates =
            new HashSet<TextTemplate>();

        /// <summary>
        /// Guards every read, fill and clear of the set; getCacheForAllTextTemplates takes no lock
        /// itself and relies on its callers holding this one.
        /// </summary>
        private readonly object _cacheLock = new object();
        private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);
        /// <summary>
        /// Starting at MinValue makes the first scavenge notification always pass the two-hour
        /// check.
        /// </summary>
        private DateTime _lastScavengeTime = DateTime.MinValue;

        public TextTemplateManager(IRuntimeBusinessLogicHost host, TemplateProject templateProject)
        {
            _host = host;
            _templateProject = templateProject;

            {
                // Reassigning the current value runs the setter, so the cache starts out empty.
                var me = (IActivatableCache) this;
                me.IsCacheActive = me.IsCacheActive;
            }

            // Registration lets the manager receive the cache notifications handled below;
            // doDispose undoes it.
            AppCacheManager.SafeRegisterCache(host, this);
        }

        #region IActivatableCache Members

        bool IActivatableCache.IsCacheActive
        {
            // The active state is read from the host each time and never stored here; the setter
            // ignores the value it is given.
            get { return _host.AppCacheManager.UseApplicationLevelCaching; }
            set
            {
                // Either value clears the cache, which is kept in memory either way. A widgets
                // template project never clears its own cache here.
                if (!_templateProject.IsWidgetsTemplateProject)
                {
                    clearCacheForAllTextTemplates();
                }
            }
        }

        void IActivatableCache.ClearCache()
        {
            // Clears only once the project is loaded and is not the widgets template project.
            if (_templateProject != null && _templateProject.IsLoaded && !_templateProject.IsWidgetsTemplateProject)
            {
                var me = (IActivatableCache) this;
                me.IsCacheActive = me.IsCacheActive;
            }
        }

        #endregion

        #region IDataCacheManagerNotification Members

        /// <summary>
        /// Invalidation is ignored; only scavenging and explicit clears empty the set.
        /// </summary>
        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // Uses local time, e.g. with the last clear at 10:00 a notification at 11:30 does
            // nothing, while one at 12:01 clears the set and moves the mark to 12:01.
            if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
            {
                ((IActivatableCache) this).ClearCache();

                _lastScavengeTime = DateTime.Now;
            }
        }

        #endregion

        #region Dispose

        void IDisposable.Dispose()
        {
            doDispose();

            // Unregistration is done, so the finalizer does not need to repeat it.
            GC.SuppressFinalize(this);
        }

        ~TextTemplateManager()
        {
            doDispose();
        }

        private void doDispose()
        {
            AppCacheManager.SafeUnregisterCache(_host, this);
        }

        #endregion

        #region GetTextTemplate

        /// <summary>
        /// Returns null when no name matches; HashSet order is not defined, so with two templates
        /// of the same name either one may be returned.
        /// </summary>
        public TextTemplate GetTextTemplate(string name)
        {
            TextTemplate retVal;

            lock (_cacheLock)
            {
                retVal =
                    getCacheForAllTextTemplates().FirstOrDefault(
                        (item) => String.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
            }

            return retVal;
        }

        #endregion

        #region GetTextTemplatesByType

        public IEnumerable<TextTemplate> GetTextTemplatesByType(string type)
        {
            IEnumerable<TextTemplate> retVal;

            lock (_cacheLock)
            {
                // ToArray runs inside the lock, so callers get a snapshot that later clears cannot
                // change under them.
                retVal =
                    getCacheForAllTextTemplates().Where(
                        (item) => String.Compare(item.TypeName, type, StringComparison.OrdinalIgnoreCase) == 0).ToArray
                        ();
            }

            return retVal;
        }

        #endregion

        #region GetAll

        /// <summary>
        /// Builds new TextTemplate objects straight from the XML each call without touching the
        /// cache, and returns an empty set when the texts node is missing.
        /// </summary>
        internal IEnumerable<TextTemplate> GetAll()
        {
            var retVal = new HashSet<TextTemplate>();

            var textsNode = _templateProject.TemplateXmlDocument.SelectSingleNode("template/texts");

            if (textsNode != null)
            {
                foreach (XmlNode textNode in textsNode)
                {
                    var textTemplate = new TextTemplate(_templateProject);
                    textTemplate.Load(textNode);
                    retVal.Add(textTemplate);
                }
            }

            return retVal;
        }

        #endregion

        #region Cache handling

        private void clearCacheForAllTextTemplates()
        {
            lock (_cacheLock)
            {
                _cacheForAllTextTemplates.Clear();
            }
        }

        private IEnumerable<TextTemplate> getCacheForAllTextTemplates()
        {
            if (_cacheForAllTextTemplates.Count <= 0)
            {
                _cacheForAllTextTemplates.UnionWith(GetAll());

                if (_templateProject.TemplateProjectsManager != null)
                {
                    // The widgets project's XML is read directly through its GetAll, not through
                    // that manager's own cache.
                    _cacheForAllTextTemplates.UnionWith(
                        _templateProject.TemplateProjectsManager.GetWidgetsTemplateProject().TextTemplateManager.
                            GetAll());
                }
            }

            return _cacheForAllTextTemplates;
        }

        #endregion
    }
}
