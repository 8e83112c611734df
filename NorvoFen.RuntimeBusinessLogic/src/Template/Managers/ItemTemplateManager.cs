/*
 * Loads the item templates listed under the "template/items" node of the template project's XML
 * document and finds them by name, type and article style, comparing text case-insensitively.
 * Lookups go through one set that fills lazily on first use. When a projects manager exists, the
 * set also takes the smart object template project's items, and the instance registers with the
 * host's app cache manager. Every read and every clear of the set happens under _cacheLock.
 * Clearing only happens through the IsCacheActive setter, which ClearCache reaches and which
 * scavenge notifications reach at most once per two hours.
 */
#region

using System;
using System.Collections.Generic;
using System.Xml;
using Ralvenor.EnterpriseLibrary;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Template.Base;
using NorvoFen.RuntimeBusinessLogic.Template.Entities;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Template.Managers
{


	public class ItemTemplateManager : TemplateManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{


			/// <summary>
			/// Assigning IsCacheActive to itself runs the setter, which empties the cache when
			/// application-level caching is on and this is not the smart object project.
			/// </summary>
			public ItemTemplateManager(TemplateProject templateProject)
				: base(templateProject)
			{
				((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
				// Without a projects manager there is no host to register with, so the manager
				// works as a plain lazy cache.
				if (TemplateProject.TemplateProjectsManager != null)
				{
					TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager.RegisterCache((IActivatableCache)this);
				}
			}


			/// <summary>
			/// Runs only when Dispose was not called, because Dispose suppresses finalization, so
			/// unregistering happens once.
			/// </summary>
			~ItemTemplateManager()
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
					RuntimeBase.AppHost.RuntimeBaseHost.SafeUnregisterCache(TemplateProject.TemplateProjectsManager.WebProject.Host, (IActivatableCache)this);
				}
			}


			public ItemTemplate GetItemTemplate(String name, ItemTemplateType type)
			{
				// WebArticleStyle.None is used as the article style name, so only templates whose
				// style matches it are found.
				return GetItemTemplate(name, type, NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles.WebArticleStyle.None);

			}



			public ItemTemplate GetItemTemplate(String name, ItemTemplateType type, String articleStyleName)
			{
				lock (_cacheLock)
				{
					// The type must be equal, while name and article style compare ignoring case,
					// so "Teaser" matches "teaser".
					return getCacheForAllItemTemplates().Find(item => (item.Type == type) && (String.Compare(item.Name, name, true) == 0) && (String.Compare(item.ArticleStyleName, articleStyleName, true) == 0));
				}
			}



			public ItemTemplate GetItemTemplate(String name, String articleStyleName)
			{
				lock (_cacheLock)
				{
					// Type is ignored, so when one name and style exist for several types, the
					// set's order decides which template comes back.
					return getCacheForAllItemTemplates().Find(item => (String.Compare(item.Name, name, true) == 0) && (String.Compare(item.ArticleStyleName, articleStyleName, true) == 0));
				}
			}


			/// <summary>
			/// Names go into a Set so a name shared by several template types appears once.
			/// </summary>
			internal String[] GetItemTemplateNames(String articleStyleName)
			{
				Set<String> result = new Set<String>();
				lock (_cacheLock)
				{
					foreach (ItemTemplate item in getCacheForAllItemTemplates())
					{
						if (String.Compare(item.ArticleStyleName, articleStyleName, true) == 0)
						{
							result.Add(item.Name);
						}
					}
				}
				// The array is built after the lock is released, from the local set only.
				return result.ToArray();
			}


			public ItemTemplate GetItemTemplate(String articleStyleName)
			{
				lock (_cacheLock)
				{
					return getCacheForAllItemTemplates().Find(item => String.Compare(item.ArticleStyleName, articleStyleName, true) == 0);
				}
			}



			/// <summary>
			/// Each child of the items node becomes a new ItemTemplate, whatever its node type; a
			/// missing node yields an empty set.
			/// </summary>
			private IEnumerable<ItemTemplate> getAll()
			{
				Set<ItemTemplate> info = new Set<ItemTemplate>();
				XmlNode itemsRoot = TemplateProject.TemplateXmlDocument.SelectSingleNode("template/items");
				if (itemsRoot != null)
				{
					foreach (XmlNode itemNode in itemsRoot)
					{
						ItemTemplate newItemTemplate = new ItemTemplate(TemplateProject);
						newItemTemplate.Load(itemNode);
						info.Add(newItemTemplate);
					}
				}
				return info;
			}



			/// <summary>
			/// Minimum interval between two scavenge-triggered cache clears.
			/// </summary>
			private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);

			Boolean IActivatableCache.IsCacheActive
			{
				get
				{
					return TemplateProject.TemplateProjectsManager != null && TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager.UseApplicationLevelCaching;

				}
				set
				{
					// Assigning false does nothing, and the smart object project's cache is never
					// cleared here.
					if (value && !IsSmartObjectTemplateProject)
					{
						clearCacheForAllItemTemplates();
					}
				}
			}



			/// <summary>
			/// Reassigning the current value means the cache is emptied only while caching is
			/// active.
			/// </summary>
			void IActivatableCache.ClearCache()
			{
				if (!IsSmartObjectTemplateProject)
				{
					((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
				}
			}



			DataCacheManagerStatusInformation IActivatableCache.StatusInformation
			{
				get
				{
					return null;
				}
			}





			private Set<ItemTemplate> getCacheForAllItemTemplates()
			{
				// The caller must hold _cacheLock. A project with no items leaves the set empty,
				// so the XML is read again on every lookup.
				if (_cacheForAllItemTemplates.Count <= 0)
				{
					_cacheForAllItemTemplates.AddRange(getAll());
					if (TemplateProject.TemplateProjectsManager != null)
					{
						// Takes fresh objects from the smart object project's getAll, not that
						// manager's cached set.
						_cacheForAllItemTemplates.AddRange(GetSmartObjectTemplateProject().ItemTemplateManager.getAll());
					}
				}
				return _cacheForAllItemTemplates;
			}



			private void clearCacheForAllItemTemplates()
			{
				lock (_cacheLock)
				{
					_cacheForAllItemTemplates.Clear();
				}
			}



			private readonly Set<ItemTemplate> _cacheForAllItemTemplates = new Set<ItemTemplate>();
			private readonly Object _cacheLock = new Object();

			private int _scavengeCount;

			void IDataCacheManagerNotification.OnInvalidatedData(Object sender, InvalidatedDataEventArgs args)
			{
			}



			void IDataCacheManagerNotification.OnScavenged(Object sender, EventArgs args)
			{
				// _lastScavengeTime starts at DateTime.MinValue, so the first scavenge always
				// clears. After a clear at 10:00, a scavenge at 11:30 is ignored and one at 12:01
				// clears.
				if (!(_lastScavengeTime + ScavengeDelta < DateTime.Now))
				{
					return;
				}
				((IActivatableCache)this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount += 1;
			}



			private DateTime _lastScavengeTime = DateTime.MinValue;

	} // End of the class


} // End of the namespace
