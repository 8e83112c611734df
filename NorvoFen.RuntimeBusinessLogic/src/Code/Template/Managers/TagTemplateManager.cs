/*
 * Answers lookups of tag templates by name and by type through a replaceable read provider. The
 * memory provider searches a lazily filled set that holds this project's templates together with
 * those of SmartObjectTemplateProject. The database provider queries the table and, when it finds
 * no match, continues to the next project in the bubble chain. The IsCacheActive setter chooses
 * the provider. The manager registers with the application cache manager when constructed and
 * unregisters on dispose or finalization, and scavenge notifications clear the cache at most once
 * every two hours.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Managers
{
	public class TagTemplateManager : TemplateManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		private IReadProvider _currentReadProvider;

		/// <summary>
		/// Filled on demand by GetCacheFor_AllTagTemplates and guarded by _cacheLock.
		/// </summary>
		private readonly Set<TagTemplate> _cacheFor_AllTagTemplates = new Set<TagTemplate>();

		private readonly object _cacheLock = new object();

		private int _scavengeCount;

		/// <summary>
		/// Starts at MinValue, so the first scavenge notification always clears the cache.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		/// <summary>
		/// Two hours: the minimum time between cache clears caused by scavenging.
		/// </summary>
		private static readonly TimeSpan _scavengeDelta = new TimeSpan(2, 0, 0);

		#region Construction

		public TagTemplateManager(TemplateProject templateProject) : base(templateProject)
		{
			// The memory provider is installed first so that the getter below reports a state.
			// Assigning the getter's result to the setter then switches the provider to suit the
			// current settings. For example, with application-level caching off and an Access
			// database, the getter returns false and the setter installs the database provider.
			_currentReadProvider = new ReadFromMemoryProvider(this);
			((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;

			Host.Current.ApplicationCacheManager.RegisterCache(this);
		}

		~TagTemplateManager()
		{
			DoDispose();
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			DoDispose();
			GC.SuppressFinalize(this);
		}

		private void DoDispose()
		{
			// Runs both from Dispose and from the finalizer, so the unregister call can happen
			// twice.
			NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
		}

		#endregion

		#region Public Methods

		public TagTemplate GetTagTemplateByName(string name)
		{
			return _currentReadProvider.GetTagTemplateByName(name);
		}

		public string[] GetTagTemplateNamesByType(string type)
		{
			return _currentReadProvider.GetTagTemplateNamesByType(type);
		}

		#endregion

        #region Caching helper for: GetAll

        private Set<TagTemplate> GetAll()
        {
            var result = new Set<TagTemplate>();
            // An Access database returns all rows ordered by name and then type. An XML file
            // contributes every child of template/tags. Any other container type throws. Empty
            // entries are not filtered out here.
            switch (TemplateProject.TemplateDataContainer)
            {
                case TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase:
                    DataTable table = TemplateProject.DataQuerier.ExecuteTable(
                        @"SELECT *
				                FROM [TagTemplate] 
				                ORDER BY [Name], [Type]", new DataCacheInformation("TagTemplate"));
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            var tagTemplate = new TagTemplate(TemplateProject);
                            tagTemplate.Load(row);
                            result.Add(tagTemplate);
                        }
                    }
                    break;
                case TemplateProject.TemplateDataContainerType.XmlFile:
                    XmlNode templateNode = TemplateProject.TemplateXml.SelectSingleNode("template/tags");
                    if (templateNode != null)
                    {
                        foreach (XmlNode node in templateNode)
                        {
                            var tagTemplate = new TagTemplate(TemplateProject);
                            tagTemplate.Load(node);
                            result.Add(tagTemplate);
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        #endregion
        #region IActivatableCache Members

        bool IActivatableCache.IsCacheActive
		{
			get
			{
				// True only when the memory provider is installed and application-level caching is
				// enabled.
				return _currentReadProvider != null && _currentReadProvider.GetType() == typeof (ReadFromMemoryProvider) && Host.Current.ApplicationCacheManager.UseApplicationLevelCaching;
			}
			set
			{
				if (value == true)
				{
					_currentReadProvider = new ReadFromMemoryProvider(this);
					if (!IsSmartObjectTemplateProject)
					{
						ClearCacheFor_AllTagTemplates();
					}
				}
				else
				{
					// XML templates are always read from memory, even when caching is turned off.
					// Only a database container switches to direct queries.
					if (TemplateProject.TemplateDataContainer == TemplateProject.TemplateDataContainerType.XmlFile)
					{
						_currentReadProvider = new ReadFromMemoryProvider(this);
						if (!IsSmartObjectTemplateProject)
						{
							ClearCacheFor_AllTagTemplates();
						}
					}
					else
					{
						_currentReadProvider = new ReadFromDatabaseProvider(this);
					}
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			// A smart object project does nothing here. Otherwise, for Access, the data cache
			// entries tagged "TagTemplate" are invalidated. Applying IsCacheActive again then
			// replaces the provider and empties the in-memory set.
			if (!IsSmartObjectTemplateProject)
			{
				switch (TemplateProject.TemplateDataContainer)
				{
					case TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase:
						TemplateProject.DataQuerier.InvalidateData(new DataCacheInformation("TagTemplate"));
						break;
					case TemplateProject.TemplateDataContainerType.XmlFile:
						break;
				}
				((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
			}
		}

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get { return null; }
		}

		private void ClearCacheFor_AllTagTemplates()
		{
			lock (_cacheLock)
			{
				_cacheFor_AllTagTemplates.Clear();
			}
		}

		private Set<TagTemplate> GetCacheFor_AllTagTemplates()
		{
			// The caller must hold _cacheLock, as both memory provider methods do. An empty set is
			// refilled from both projects on every call, so a project without tag templates
			// queries the data again for each lookup.
			if (_cacheFor_AllTagTemplates.Count <= 0)
			{
				_cacheFor_AllTagTemplates.AddRange(GetAll());
				_cacheFor_AllTagTemplates.AddRange(SmartObjectTemplateProject.TagTemplateManager.GetAll());
			}
			return _cacheFor_AllTagTemplates;
		}

		#endregion

		#region IDataCacheManagerNotification Members

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Example: after a clear at 10:00, a scavenge at 11:30 is ignored and one at 12:05
			// clears the cache.
			if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}

		#endregion

		#region Nested type: ReadProvider

		private interface IReadProvider
		{
			TagTemplate GetTagTemplateByName(string name);
			string[] GetTagTemplateNamesByType(string type);
		}

		#endregion

        #region Nested type: ReadFromDatabaseProvider

        private sealed class ReadFromDatabaseProvider : IReadProvider
        {
            private readonly TagTemplateManager _manager;

            public ReadFromDatabaseProvider(TagTemplateManager manager)
            {
                _manager = manager;
            }

            public TagTemplate GetTagTemplateByName(string name)
            {
                DataRow row = _manager.TemplateProject.DataQuerier.ExecuteRow(@"SELECT *
					FROM [TagTemplate] 
					WHERE [Name]=@Name", _manager.TemplateProject.DataQuerier.CreateParameterCollection(_manager.TemplateProject.DataQuerier.CreateParameter("@Name", name)), new DataCacheInformation("TagTemplate"));
                // On a miss, the lookup goes to the next project's manager, which uses its own
                // provider. The search stops with null when the chain ends.
                if (row == null)
                {
                    TemplateProject templateProject = _manager.TemplateProject.GetNextTemplateProjectInBubbleChain();
                    if (templateProject == null)
                    {
                        return null;
                    }
                    return templateProject.TagTemplateManager.GetTagTemplateByName(name);
                }
                var tagTemplate = new TagTemplate(_manager.TemplateProject);
                tagTemplate.Load(row);
                return tagTemplate;
            }

            public string[] GetTagTemplateNamesByType(string type)
            {
                // The names of this project come first, and the names from the rest of the bubble
                // chain are added to them.
                var result = new Set<string>(DBObjectBase.LoadSimpleArrayFromTable<string>(_manager.TemplateProject.DataQuerier.ExecuteTable(@"SELECT [Name]
							FROM [TagTemplate] 
							WHERE [Type]=@Type
							ORDER BY [Name]", _manager.TemplateProject.DataQuerier.CreateParameterCollection(_manager.TemplateProject.DataQuerier.CreateParameter("@Type", type)), new DataCacheInformation("TagTemplate"))));
                TemplateProject templateProject = _manager.TemplateProject.GetNextTemplateProjectInBubbleChain();
                if (templateProject != null)
                {
                    result.AddRange(templateProject.TagTemplateManager.GetTagTemplateNamesByType(type));
                }
                return result.ToArray();
            }
        }

        #endregion
		#region Nested type: ReadFromMemoryProvider

        private sealed class ReadFromMemoryProvider : IReadProvider
        {
            private readonly TagTemplateManager manager;

            public ReadFromMemoryProvider(TagTemplateManager manager)
            {
                this.manager = manager;
            }

            public TagTemplate GetTagTemplateByName(string name)
            {
                lock (manager._cacheLock)
                {
                    // The name is matched case-insensitively. Unlike the database provider, this
                    // one does not follow the bubble chain, but it covers the smart object
                    // project's templates.
                    return manager.GetCacheFor_AllTagTemplates().Find(item => string.Compare(item.Name, name, true) == 0);
                }
            }

            public string[] GetTagTemplateNamesByType(string type)
            {
                var result = new Set<string>();
                lock (manager._cacheLock)
                {
                    foreach (TagTemplate item in manager.GetCacheFor_AllTagTemplates())
                    {
                        // The type is compared case-insensitively and only names are collected.
                        if (string.Compare(item.Type, type, true) == 0)
                        {
                            result.Add(item.Name);
                        }
                    }
                }
                return result.ToArray();
            }
        }

		#endregion
	}
}
