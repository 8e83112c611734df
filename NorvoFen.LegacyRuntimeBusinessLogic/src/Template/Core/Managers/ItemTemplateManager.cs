/*
 * Keeps a lazily filled, lock-guarded set of item templates read from the template project's XML
 * under template/items, together with those of the widgets template project, and answers lookups
 * by name, type and article style against it. The instance registers with the host's application
 * cache manager when built and unregisters on dispose or finalization. Clearing goes through the
 * IsCacheActive setter, which ClearCache and scavenge notifications (at most once every two hours)
 * reach; the next lookup then rebuilds the set from the XML. Widgets-project instances never clear
 * their set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Managers {
  public class ItemTemplateManager : IActivatableCache, IDataCacheManagerNotification, IDisposable {
    #region Construction
    public ItemTemplateManager(IRuntimeBusinessLogicHost host, TemplateProject templateProject) {
      _host = host;
      _templateProject = templateProject;
      ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;

      // Paired with SafeUnregisterCache in doDispose.
      AppCacheManager.SafeRegisterCache(host, this);
    }

    /// <summary>
    /// The getter only reports the host's caching setting; setting it clears the list,
    /// except in the widgets project.
    /// </summary>
    bool IActivatableCache.IsCacheActive {
      get {
        return _host.AppCacheManager.UseApplicationLevelCaching;
      }
      set {
        if (!_templateProject.IsWidgetsTemplateProject) {
          clearCacheForAllItemTemplates();
        }
      }
    }

    void IActivatableCache.ClearCache() {
      // Acts only on a non-null, loaded, non-widgets project; re-assigning the property routes
      // through the setter to empty the set, and the next lookup reloads it.
      if (!((_templateProject == null) || (!_templateProject.IsLoaded) || (_templateProject.IsWidgetsTemplateProject))) {
        ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
      }
    }
    #endregion Construction

    #region IDataCacheManagerNotification Members

    void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) {
    }

    void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args) {
      // Throttles clearing to once per ScavengeDelta: with the last clear at 10:00, a scavenge at
      // 11:30 is ignored and one at 12:01 clears. The timestamp moves on even when ClearCache's
      // guard skipped the clear.
      if (_lastScavengeTime + ScavengeDelta < DateTime.Now) {
        ((IActivatableCache)this).ClearCache();
        _lastScavengeTime = DateTime.Now;
      }
    }
    #endregion // IDataCacheManagerNotification Members

    #region IDisposable Members
    void IDisposable.Dispose() {
      doDispose();

      // The finalizer would only unregister again, so it is suppressed after an explicit dispose.
      GC.SuppressFinalize(this);
    }

    ~ItemTemplateManager() {
      doDispose();
    }

    private void doDispose() {
      AppCacheManager.SafeUnregisterCache(_host, this);
    }
    #endregion

    #region Public Methods
    public ItemTemplate GetItemTemplate(string name, ItemTemplateType type) {
      // WebArticleStyle.None is passed as the article style name, so only templates stored with
      // that style match.
      return GetItemTemplate(name, type, WebArticleStyle.None);
    }

    public ItemTemplate GetItemTemplate(string name, ItemTemplateType type, string articleStyleName) {
      lock (_cacheLock) {
        // Names and styles compare ordinally ignoring case; the result is null when nothing
        // matches, and with several matches the one returned follows the set's enumeration order.
        return getCacheForAllItemTemplates().FirstOrDefault(item => 
          ((item.Type == type) && (string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0) && (string.Compare(item.ArticleStyleName, articleStyleName, StringComparison.OrdinalIgnoreCase) == 0)));
      }
    }

    public ItemTemplate GetItemTemplate(string name, string articleStyleName) {
      lock (_cacheLock) {
        return getCacheForAllItemTemplates().FirstOrDefault(item => 
          ((string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0) && (string.Compare(item.ArticleStyleName, articleStyleName, StringComparison.OrdinalIgnoreCase) == 0)));
      }
    }

    internal string[] GetItemTemplateNames(string articleStyleName) {
      // Names are deduplicated with the default case-sensitive string comparer, so names differing
      // only in case both appear, while the style filter itself ignores case.
      var result = new HashSet<string>();
      lock (_cacheLock) {
        foreach(var item in getCacheForAllItemTemplates()) {
          if (string.Compare(item.ArticleStyleName, articleStyleName, StringComparison.OrdinalIgnoreCase) == 0) {
            result.Add(item.Name);
          }
        }
      }
      return result.ToArray();
    }

    public ItemTemplate GetItemTemplate(string articleStyleName) {
      lock (_cacheLock) {
        // Returns the first template with the style, whatever its name or type.
        return getCacheForAllItemTemplates().FirstOrDefault(item => 
            (string.Compare(item.ArticleStyleName, articleStyleName, StringComparison.OrdinalIgnoreCase) == 0));
      }
    }
    #endregion Public Methods

    #region Private Methods
    private IEnumerable<ItemTemplate> getAll() {
      var result = new HashSet<ItemTemplate>();

      // Each child node of template/items becomes one ItemTemplate; a missing node yields an empty
      // set.
      var itemsNode = _templateProject.TemplateXmlDocument.SelectSingleNode("template/items");
      if (itemsNode != null) {
        foreach (System.Xml.XmlNode node in itemsNode) {
          var itemTemplate = new ItemTemplate(_templateProject);
          itemTemplate.Load(node);

          result.Add(itemTemplate);
        }
      }

      return result;
    }

    private IEnumerable<ItemTemplate> getCacheForAllItemTemplates() {
      // Called by the lookups only while they hold _cacheLock. An empty set counts as not loaded,
      // so a project with no item templates at all reads the XML again on every lookup.
      if (_cacheForAllItemTemplates.Count <= 0) {
        _cacheForAllItemTemplates.UnionWith(getAll());
        if (_templateProject.TemplateProjectsManager != null) {
          // Widget templates are read fresh through the widgets manager's getAll, not its cached
          // set, so keeping that set does not hold back what this project loads.
          _cacheForAllItemTemplates.UnionWith(_templateProject.TemplateProjectsManager.GetWidgetsTemplateProject().ItemTemplateManager.getAll());
        }
      }
      return _cacheForAllItemTemplates;
    }

    private void clearCacheForAllItemTemplates() {
      lock (_cacheLock) {
        _cacheForAllItemTemplates.Clear();
      }
    }
    #endregion // Private Methods

    #region Private Fields
    private readonly IRuntimeBusinessLogicHost _host;
    private readonly TemplateProject _templateProject;
    private readonly HashSet<ItemTemplate> _cacheForAllItemTemplates = new HashSet<ItemTemplate>();
    private readonly object _cacheLock = new object();
    /// <summary>
    /// Two hours between scavenge-triggered clears.
    /// </summary>
    private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);
    /// <summary>
    /// MinValue makes the first scavenge always clear.
    /// </summary>
    private DateTime _lastScavengeTime = DateTime.MinValue;
    #endregion // Private Fields
  }
}
