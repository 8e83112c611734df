/*
 * Serves grid template lookups from an in-memory set that is filled lazily from the project's
 * "template/grids" XML, plus the smart-object project's grids when a projects manager exists. All
 * reads go through a provider object under one lock. Resetting the cache means creating a new
 * provider and clearing the set, which is done by assigning IsCacheActive. The manager registers
 * itself with the host's application cache manager so that ClearCache and scavenge notifications
 * can reset it; Dispose or the finalizer unregisters it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Base;
using NorvoFen.RuntimeBusinessLogic.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Template.Managers
{
	public class GridTemplateManager : TemplateManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		private readonly Set<GridTemplate> _cacheForAllGridTemplates = new Set<GridTemplate>();
		private readonly object _cacheLock = new object();
	    private IReadProvider _currentReadProvider;
	    private DateTime _lastScavengeTime = DateTime.MinValue;
		private int _scavengeCount;
		/// <summary>
		/// The minimum interval between two scavenge-triggered cache clears.
		/// </summary>
		private readonly static TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);

	    public GridTemplateManager(TemplateProject templateProject)
			: base(templateProject)
		{
			_currentReadProvider = new ReadFromMemoryProvider(this);
		    // The IsCacheActive setter ignores the value it is given. It always installs a fresh
		    // provider and, outside the smart-object project, empties the cache, so this line is a
		    // reset.
		    var me = (IActivatableCache)this;
		    me.IsCacheActive = me.IsCacheActive;

			if (base.TemplateProject.TemplateProjectsManager != null)
            {
                var applicationCacheManager = TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager;
                applicationCacheManager.RegisterCache(this);
			}
		}

		/// <summary>
		/// The finalizer unregisters in case Dispose is never called. Dispose suppresses the
		/// finalizer so that unregistration does not run a second time.
		/// </summary>
		~GridTemplateManager()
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
			if (base.TemplateProject.TemplateProjectsManager != null)
			{
			    RuntimeBaseHost.SafeUnregisterCache(TemplateProject.TemplateProjectsManager.WebProject.Host, this);
			}
		}

		public GridTemplate GetGridTemplateByName(string name, GridTemplate.GridTemplateType type)
		{
			return _currentReadProvider.GetGridTemplateByName(name, type);
		}

		public string[] GetAllFormGridTemplateNames()
		{
			return _currentReadProvider.GetAllFormGridTemplateNames();
		}

		/// <summary>
		/// Builds one GridTemplate for each child node of "template/grids" and returns an empty set
		/// when that node is absent. It reads this project's XML only.
		/// </summary>
		private IEnumerable<GridTemplate> GetAll()
		{
			Set<GridTemplate> result = new Set<GridTemplate>();

			XmlNode gridsNode = TemplateProject.TemplateXmlDocument.SelectSingleNode("template/grids");
			if (gridsNode != null)
			{
				foreach (XmlNode node in gridsNode)
				{
					GridTemplate gridTemplate = new GridTemplate(TemplateProject);
					gridTemplate.Load(node);
					result.Add(gridTemplate);
				}
			}

			return result;
		}

		#region Read from memory

		/// <summary>
		/// This method is not locked itself; both providers call it while holding _cacheLock. An
		/// empty set triggers a reload, so if no grids exist the XML is re-read on every call.
		/// </summary>
		private Set<GridTemplate> getCacheForAllGridTemplates()
		{
			if (_cacheForAllGridTemplates.Count > 0)
			{
				return _cacheForAllGridTemplates;
			}
			_cacheForAllGridTemplates.AddRange(GetAll());
			if (base.TemplateProject.TemplateProjectsManager != null)
			{
				_cacheForAllGridTemplates.AddRange(GetSmartObjectTemplateProject().GridTemplateManager.GetAll());
			}
			return _cacheForAllGridTemplates;
		}

		private void clearCacheForAllGridTemplates()
		{
			lock (_cacheLock)
			{
				_cacheForAllGridTemplates.Clear();
			}
		}

        private sealed class ReadFromMemoryProvider : IReadProvider
        {
            private readonly GridTemplateManager _manager;

            public ReadFromMemoryProvider(GridTemplateManager manager)
            {
                _manager = manager;
            }

            public GridTemplate GetGridTemplateByName(string name, GridTemplate.GridTemplateType type)
            {
                GridTemplate result;

                lock (_manager._cacheLock)
                {
                    Set<GridTemplate> all = _manager.getCacheForAllGridTemplates();
                    // The type must match exactly, while the name is compared ignoring case. For
                    // example, "Orders" finds a template named "ORDERS" of the same type.
                    result = all.Find(item => (item.Type == type && string.Compare(item.Name, name, true) == 0));
                }

                return result;
            }

            public string[] GetAllFormGridTemplateNames()
            {
                Set<string> result = new Set<string>();

                lock (_manager._cacheLock)
                {
                    Set<GridTemplate> all = _manager.getCacheForAllGridTemplates();

                    foreach (GridTemplate gt in all)
                    {
                        // Only templates of type Form contribute names. The array is built after
                        // the lock has been released.
                        if (gt.Type == GridTemplate.GridTemplateType.Form)
                        {
                            result.Add(gt.Name);
                        }
                    }
                }

                return result.ToArray();
            }
        }

		private interface IReadProvider
		{
			GridTemplate GetGridTemplateByName(string name, GridTemplate.GridTemplateType type);
			string[] GetAllFormGridTemplateNames();
		}

		#endregion

		#region IActivatableCache Member

		bool IActivatableCache.IsCacheActive
		{
			get
			{
				// This is true only for the in-memory provider, with a projects manager present
				// and application-level caching switched on in the host.
				return _currentReadProvider != null && _currentReadProvider.GetType() == typeof(ReadFromMemoryProvider) && TemplateProject.TemplateProjectsManager != null && TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager.UseApplicationLevelCaching;
			}
			set
			{
				// Both values read from memory and clear the cache; the smart-object project's
				// cache is never cleared through this path.
				_currentReadProvider = new ReadFromMemoryProvider(this);
				if (!IsSmartObjectTemplateProject)
				{
					// Cache initialisieren
                    clearCacheForAllGridTemplates();
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			// For the smart-object project, ClearCache does nothing at all.
			if (!IsSmartObjectTemplateProject)
			{
			    var me = (IActivatableCache)this;
                me.IsCacheActive = me.IsCacheActive;
			}
		}

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get
			{
				// No status information is reported for this cache.
				return null;
			}
		}

		#endregion

	    /// <summary>
	    /// Invalidation notices are ignored; only ClearCache and scavenging reset this cache.
	    /// </summary>
	    void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Throttles clears to at most one per two hours. The initial MinValue lets the first
			// scavenge clear. For example, after a clear at 10:00, a scavenge at 11:30 is ignored
			// and one at 12:01 clears again.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
            {
                var me = (IActivatableCache)this;
                me.ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}
	}
}
