/*
 * Serves tag template lookups for a template project from an in-memory set. The set is filled on
 * first use from the project's template/tags XML plus the tag templates of the smart object
 * template project. Reads go through a private read provider that holds the manager's cache lock
 * while it fills and searches the set, matching names and types case-insensitively. Setting
 * IsCacheActive to either value, ClearCache, or a scavenge at most every two hours empties the set
 * for ordinary projects, so the next read reloads it. The manager registers with the host's
 * application cache manager and unregisters on disposal.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Template.Base;
using NorvoFen.RuntimeBusinessLogic.Template.Entities;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Template.Managers
{
	public class TagTemplateManager : TemplateManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		/// <summary>
		/// Answers reads from the shared set while holding the manager's cache lock, filling the
		/// set first when it is empty.
		/// </summary>
		private sealed class ReadFromMemoryProvider : IReadProvider
		{
			private readonly TagTemplateManager _manager;

			public ReadFromMemoryProvider(TagTemplateManager manager)
			{
				_manager = manager;
			}

			public TagTemplate GetTagTemplateByName(string name)
			{
				lock (_manager._cacheLock)
				{
					Set<TagTemplate> allTagTemplates = _manager.getCacheForAllTagTemplates();

					return allTagTemplates.Find(delegate(TagTemplate item)
					{
						// Names match case-insensitively, and the first matching template in the
						// set is returned.
						return String.Compare(item.Name, name, true) == 0;
					}
					);
				}
			}


			public string[] GetTagTemplateNamesByType(string type)
			{
				// Names are collected under the lock, and the array is built after the lock is
				// released.
				Set<string> items = new Set<string>();
				lock (_manager._cacheLock)
				{
					Set<TagTemplate> allTagTemplates = _manager.getCacheForAllTagTemplates();

					foreach (TagTemplate tagTemplate in allTagTemplates)
					{
						if (String.Compare(tagTemplate.Type, type, true) == 0)
						{
							items.Add(tagTemplate.Name);
						}
					}
				}

				return items.ToArray();
			}
		}

		private interface IReadProvider
		{
			TagTemplate GetTagTemplateByName(string name);
			string[] GetTagTemplateNamesByType(string type);
		}

		/// <summary>
		/// Replaced by the IsCacheActive setter; the memory provider is the only implementation, so
		/// every read goes through it.
		/// </summary>
		private IReadProvider _currentReadProvider;

		/// <summary>
		/// Read and filled only under _cacheLock.
		/// </summary>
		private readonly Set<TagTemplate> _cacheForAllTagTemplates = new Set<TagTemplate>();
		private readonly object _cacheLock = new object();
		private int _scavengeCount;
		private DateTime _lastScavengeTime = DateTime.MinValue;

		/// <summary>
		/// Minimum gap of two hours between scavenge-triggered clears.
		/// </summary>
		private readonly static TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);

		public TagTemplateManager(TemplateProject templateProject)
			: base(templateProject)
		{
			// The next statement assigns IsCacheActive its own value, which runs the setter; the
			// setter installs a new memory provider and empties the cache for ordinary projects.
			_currentReadProvider = new ReadFromMemoryProvider(this);
			((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;

			if (TemplateProject.TemplateProjectsManager != null)
			{
				// Registration happens only when a projects manager exists; doDispose makes the
				// same check before unregistering.
				TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager.RegisterCache(this);
			}
		}

		~TagTemplateManager()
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
			if (TemplateProject.TemplateProjectsManager != null)
			{
				RuntimeBaseHost.SafeUnregisterCache(TemplateProject.TemplateProjectsManager.WebProject.Host, this);
			}
		}


		public TagTemplate GetTagTemplateByName(string name)
		{
			return _currentReadProvider.GetTagTemplateByName(name);
		}

		public string[] GetTagTemplateNamesByType(string type)
		{
			return _currentReadProvider.GetTagTemplateNamesByType(type);
		}

		#region Retrieving form xml template project file

		private IEnumerable<TagTemplate> GetAll()
		{
			Set<TagTemplate> result = new Set<TagTemplate>();
			// Each child of template/tags becomes one TagTemplate loaded from that node; without a
			// tags node the result is empty.
			XmlNode node = TemplateProject.TemplateXmlDocument.SelectSingleNode("template/tags");
            if (node != null) 
            {
                foreach (XmlNode subNode in node)
                {
                    TagTemplate templateDefinitionPage = new TagTemplate(TemplateProject);
                    templateDefinitionPage.Load(subNode);
                    result.Add(templateDefinitionPage);
                }
            }
			return result;
		}

		#endregion


		#region IActivatableCache implementation

		bool IActivatableCache.IsCacheActive
		{
			get
			{
				// True only when the memory provider is installed, a projects manager exists and
				// the host uses application-level caching.
				return _currentReadProvider != null &&
					_currentReadProvider.GetType() == typeof(ReadFromMemoryProvider) &&
					TemplateProject.TemplateProjectsManager != null &&
					TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager.UseApplicationLevelCaching;
			}
			set
			{

				// Both values install the memory provider and clear the cache, but only for
				// ordinary projects.
				_currentReadProvider = new ReadFromMemoryProvider(this);
				if (!IsSmartObjectTemplateProject)
				{
					clearCacheForAllTagTemplates();
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			// Smart object template projects are left untouched here. Other projects rerun the
			// setter, which clears the set so the next read reloads it.
			if (!IsSmartObjectTemplateProject)
			{
				((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
			}
		}

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get { return null; }
		}

		#endregion

		private void clearCacheForAllTagTemplates()
		{
			lock (_cacheLock)
			{
				_cacheForAllTagTemplates.Clear();
			}
		}

		private Set<TagTemplate> getCacheForAllTagTemplates()
		{
			// The set loads only when empty, so a project without any tag templates reloads on
			// every read. Callers hold _cacheLock.
			if (_cacheForAllTagTemplates.Count <= 0)
			{
				_cacheForAllTagTemplates.AddRange(GetAll());
				if (TemplateProject.TemplateProjectsManager != null)
				{
					// The smart object template project's tags are read from its XML through its
					// manager's GetAll, not from that manager's cache.
					_cacheForAllTagTemplates.AddRange(GetSmartObjectTemplateProject().TagTemplateManager.GetAll());
				}
			}
			return _cacheForAllTagTemplates;
		}


		#region IDataCacheManagerNotification implementation

		/// <summary>
		/// Data invalidations leave this cache alone; only scavenges and explicit clears empty it.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Example: after a clear at hour zero, scavenges during the next two hours are
			// ignored.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}

		}

		#endregion
	}
}
