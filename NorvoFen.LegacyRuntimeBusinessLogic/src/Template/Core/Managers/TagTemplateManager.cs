/*
 * Keeps a lazily filled, lock-guarded set of tag templates read from the template project's XML
 * under template/tags plus those of the widgets template project, and answers lookups by name and
 * by type. It registers with the host's application cache manager when built and unregisters on
 * dispose or finalization. The IsCacheActive setter empties the set and is reached from ClearCache
 * and from scavenge notifications spaced at least two hours apart; the next lookup rebuilds it,
 * and widgets-project instances keep theirs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Managers {
  public class TagTemplateManager : IActivatableCache, IDataCacheManagerNotification, IDisposable {
    #region Construction
    public TagTemplateManager(IRuntimeBusinessLogicHost host, TemplateProject templateProject) {
      _host = host;
      _templateProject = templateProject;
      ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;

      AppCacheManager.SafeRegisterCache(host, this);
    }

    /// <summary>
    /// Setting clears the list except in the widgets project; the getter mirrors the host
    /// setting.
    /// </summary>
    bool IActivatableCache.IsCacheActive {
      get {
        return _host.AppCacheManager.UseApplicationLevelCaching;
      }
      set {
        if (!_templateProject.IsWidgetsTemplateProject) {
          clearCacheForAllTagTemplates();
        }
      }
    }

    void IActivatableCache.ClearCache() {
      // Only a non-null, loaded, non-widgets project is cleared, via the setter.
      if (!((_templateProject == null) || (!_templateProject.IsLoaded) || (_templateProject.IsWidgetsTemplateProject))) {
        ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
      }
    }
    #endregion // Construction

    #region IDataCacheManagerNotification Members

    void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) {
    }

    void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args) {
      // With the last clear at 08:00, a scavenge at 09:59 does nothing and one at 10:01 clears;
      // the timestamp updates even if the guard in ClearCache skipped clearing.
      if (_lastScavengeTime + ScavengeDelta < DateTime.Now) {
        ((IActivatableCache)this).ClearCache();
        _lastScavengeTime = DateTime.Now;
      }
    }
    #endregion // IDataCacheManagerNotification Members

    #region IDisposable Members
    void IDisposable.Dispose() {
      doDispose();

      // Unregistering already happened, so the finalizer is not needed.
      GC.SuppressFinalize(this);
    }

    ~TagTemplateManager() {
      doDispose();
    }

    private void doDispose() {
      AppCacheManager.SafeUnregisterCache(_host, this);
    }
    #endregion

    #region Public Methods
    public TagTemplate GetTagTemplateByName(string name) {
      lock (_cacheLock) {
        // Case-insensitive ordinal match; null when no tag has the name.
        return getCacheForAllTagTemplates().FirstOrDefault(item =>  (string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0));
      }
    }

    public string[] GetTagTemplateNamesByType(string type) {
      // Type matching ignores case, but the name set uses the default case-sensitive comparer, so
      // names differing only in case are both returned.
      var result = new HashSet<string>();
      lock (_cacheLock) {
        foreach (var item in getCacheForAllTagTemplates()) {
          if (string.Compare(item.Type, type, StringComparison.OrdinalIgnoreCase) == 0) {
            result.Add(item.Name);
          }
        }
      }
      return result.ToArray();
    }
    #endregion Public Methods

    #region Private Methods
    private IEnumerable<TagTemplate> getAll() {
      var result = new HashSet<TagTemplate>();

      // Each child of template/tags becomes one TagTemplate; without that node the result is
      // empty.
      var itemsNode = _templateProject.TemplateXmlDocument.SelectSingleNode("template/tags");
      if (itemsNode != null) {
        foreach (XmlNode node in itemsNode) {
          var tagTemplate = new TagTemplate(_templateProject);
          tagTemplate.Load(node);

          result.Add(tagTemplate);
        }
      }

      return result;
    }

    private void clearCacheForAllTagTemplates() {
      lock (_cacheLock) {
        _cacheForAllTagTemplates.Clear();
      }
    }

    private HashSet<TagTemplate> getCacheForAllTagTemplates() {
      // Only reached under _cacheLock. An empty set is taken as unloaded, so a project and widgets
      // project with no tags re-read the XML on each lookup.
      if (_cacheForAllTagTemplates.Count <= 0) {
        _cacheForAllTagTemplates.UnionWith(getAll());
        if (_templateProject.TemplateProjectsManager != null) {
          // The widgets project's tags come from a fresh getAll read, not from its cached set.
          _cacheForAllTagTemplates.UnionWith(_templateProject.TemplateProjectsManager.GetWidgetsTemplateProject().TagTemplateManager.getAll());
        }
      }
      return _cacheForAllTagTemplates;
    }
    #endregion // Private Methods

    #region Private Fields
    private readonly IRuntimeBusinessLogicHost _host;
    private readonly TemplateProject _templateProject;
    private readonly HashSet<TagTemplate> _cacheForAllTagTemplates = new HashSet<TagTemplate>();
    private readonly object _cacheLock = new object();
    private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);
    /// <summary>
    /// Starting at MinValue lets the first scavenge clear at once.
    /// </summary>
    private DateTime _lastScavengeTime = DateTime.MinValue;
    #endregion // Private Fields
  }
}
