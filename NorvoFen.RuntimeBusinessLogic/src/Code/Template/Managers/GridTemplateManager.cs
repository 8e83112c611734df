/*
 * Serves a template project's grid templates either from an in-memory set or straight from the
 * project's database, depending on which read provider is current. The memory provider fills one
 * shared set on first use with this project's templates, read from the Access table or from the
 * XML "template/grids" node, plus those of the smart-object template project. It then searches
 * that set under a lock. The database provider queries the GridTemplate table and, for a name it
 * does not find, passes the lookup along the project's bubble chain. The cache manager's switches
 * swap providers and clear the set, and scavenging clears it at most every two hours.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Managers
{
	public class GridTemplateManager : TemplateManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		#region Ctor&Dtor

		public GridTemplateManager(TemplateProject templateProject)
			: base(templateProject)
		{
			// The memory provider is set first because the IsCacheActive getter on the next line
			// checks which provider is current.
			_currentReadProvider = new ReadFromMemoryProvider(this);
			((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;	//we set into cache for optimization support if exists
			Host.Current.ApplicationCacheManager.RegisterCache(this);
		}

		~GridTemplateManager()
		{
			DoDispose();
		}

		public void Dispose()
		{
			DoDispose();
			GC.SuppressFinalize(this);
		}

		private void DoDispose()
		{
			Host.SafeUnregisterCache(this);
		}

		#endregion

		#region Interaction Methods

		/// <summary>
		/// Both public lookup methods delegate to whichever provider is current.
		/// </summary>
		private interface IReadProvider
		{
			GridTemplate GetGridTemplateByName(string name, GridTemplate.GridTemplateType type);
			string[] GetAllFormGridTemplateNames();
		}

		private sealed class ReadFromDatabaseProvider : IReadProvider
		{
			private readonly GridTemplateManager _manager;

			public ReadFromDatabaseProvider(GridTemplateManager manager)
			{
				_manager = manager;
			}

			#region IElementTemplateReadProvider Members

			public GridTemplate GetGridTemplateByName(string name, GridTemplate.GridTemplateType type)
			{
				// The query is tagged with the cache name "GridTemplate", the same name ClearCache
				// invalidates for Access projects.
				DataRow row = _manager.TemplateProject.DataQuerier.ExecuteRow(
					"SELECT *\r\n\t\t\t\t\tFROM [GridTemplate] \r\n\t\t\t\t\tWHERE [Name]=@Name AND [Type]=@Type",
					_manager.TemplateProject.DataQuerier.CreateParameterCollection(
						_manager.TemplateProject.DataQuerier.CreateParameter("@Name", name),
						_manager.TemplateProject.DataQuerier.CreateParameter("@Type", TemplateHelper.GetStringByGridTemplateType(type))),
					new DataCacheInformation("GridTemplate"));

				// When the template is missing here, the next project in the bubble chain is asked
				// through its own manager, which may use a different provider. At the end of the
				// chain the result is null.
				if (row == null)
				{
					TemplateProject nextTemplateProject = _manager.TemplateProject.GetNextTemplateProjectInBubbleChain();
					if (nextTemplateProject == null) return null;

					return nextTemplateProject.GridTemplateManager.GetGridTemplateByName(name, type);
				}

				GridTemplate template = new GridTemplate(_manager.TemplateProject);
				template.Load(row);

				return template;
			}

			public string[] GetAllFormGridTemplateNames()
			{
				DataTable table = _manager.TemplateProject.DataQuerier.ExecuteTable(
					"SELECT DISTINCT [Name] \r\n\t\t\t\t\tFROM [GridTemplate] \r\n\t\t\t\t\tWHERE [Type]=@Type\r\n\t\t\t\t\tORDER BY [Name]",
					_manager.TemplateProject.DataQuerier.CreateParameterCollection(
					_manager.TemplateProject.DataQuerier.CreateParameter("@Type", TemplateHelper.GetStringByGridTemplateType(GridTemplate.GridTemplateType.Form))),
					new DataCacheInformation("GridTemplate"));

				// A null table gives null, not an empty array.
				if (table == null) return null;

				List<string> names = new List<string>();
				string name;
				foreach (DataRow row in table.Rows)
				{
					DBHelper.ReadField(out name, row["Name"]);
					names.Add(name);
				}

				return names.ToArray();
			}

			#endregion
		}

		private sealed class ReadFromMemoryProvider : IReadProvider
		{
			#region Fields

			private readonly GridTemplateManager _manager;

			#endregion

			#region Ctor

			public ReadFromMemoryProvider(GridTemplateManager manager)
			{
				_manager = manager;
			}

			#endregion

			#region IElementTemplateReadProvider Members

			public GridTemplate GetGridTemplateByName(string name, GridTemplate.GridTemplateType type)
			{
				GridTemplate template;
				// The manager's lock is held while the set is filled and searched, so
				// ClearCacheFor_AllGridTemplates cannot empty it part-way through.
				lock (_manager._cacheLock)
				{
					Set<GridTemplate> all = _manager.GetCacheFor_AllGridTemplates();
					template = all.Find(delegate(GridTemplate item)
					{
						// The type must match exactly, while the name is compared without regard
						// to case.
						return item.Type == type && string.Compare(item.Name, name, true) == 0;
					});
				}

				return template;
			}

			public string[] GetAllFormGridTemplateNames()
			{
				Set<string> names = new Set<string>();
				lock (_manager._cacheLock)
				{
					foreach (GridTemplate template in _manager.GetCacheFor_AllGridTemplates())
					{
						if (template.Type == GridTemplate.GridTemplateType.Form)
						{
							names.Add(template.Name);
						}
					}
				}
				return names.ToArray();
			}

			#endregion
		}

		#endregion

		#region Prive Methods

		/// <summary>
		/// Reads only this project's own templates from its storage, building a new template from
		/// each row or XML node. Any other storage kind throws ArgumentOutOfRangeException.
		/// </summary>
		Set<GridTemplate> GetAll()
		{
			Set<GridTemplate> templates = new Set<GridTemplate>();

			switch (TemplateProject.TemplateDataContainer)
			{
				case TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase:
					{
						DataTable table = TemplateProject.DataQuerier.ExecuteTable(
							"SELECT *\r\n\t\t\t\t        FROM [GridTemplate] \r\n\t\t\t\t        ORDER BY [Name], [Type]",
							new DataCacheInformation(typeof (GridTemplate).Name));
						if (table != null)
						{
							foreach (DataRow row in table.Rows)
							{
								GridTemplate template = new GridTemplate(TemplateProject);
								template.Load(row);

								templates.Add(template);
							}
						}
					}
					break;

				case TemplateProject.TemplateDataContainerType.XmlFile:
					{
						// A missing "template/grids" node yields an empty set.
						XmlNode root = TemplateProject.TemplateXml.SelectSingleNode(@"template/grids");
						if (root != null)
						{
							foreach (XmlNode node in root)
							{
								GridTemplate template = new GridTemplate(TemplateProject);
								template.Load(node);

								templates.Add(template);
							}
						}

					}
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			return templates;
		}

		#endregion

		#region Public Methods

		public GridTemplate GetGridTemplateByName(string name, GridTemplate.GridTemplateType type)
		{
			return _currentReadProvider.GetGridTemplateByName(name, type);
		}

		public string[] GetAllFormGridTemplateNames()
		{
			return _currentReadProvider.GetAllFormGridTemplateNames();
		}

		#endregion

		#region IActivatableCache Members

		private IReadProvider _currentReadProvider;
		private readonly Set<GridTemplate> _cacheFor_AllGridTemplates = new Set<GridTemplate>();
		private readonly object _cacheLock = new object();
		private int _scavengeCount;

		bool IActivatableCache.IsCacheActive
		{
			get
			{
				// The getter can report false even while the memory provider is in use, because it
				// also requires application-level caching to be on.
				return _currentReadProvider != null &&
					   _currentReadProvider.GetType() == typeof(ReadFromMemoryProvider) &&
					   Host.Current.ApplicationCacheManager.UseApplicationLevelCaching;
			}
			set
			{
				if (value)
				{
					_currentReadProvider = new ReadFromMemoryProvider(this);
                    // For the smart-object project the set is not emptied.
                    if (!IsSmartObjectTemplateProject)
                        ClearCacheFor_AllGridTemplates();
				}
				else
				{
					// XML projects have no database to query, so they stay on the memory provider
					// even when caching is off.
					if (TemplateProject.TemplateDataContainer == TemplateProject.TemplateDataContainerType.XmlFile)
					{
						_currentReadProvider = new ReadFromMemoryProvider(this);
						if (!IsSmartObjectTemplateProject)
							ClearCacheFor_AllGridTemplates();
					}
					else
					{
						// Access projects read directly from the database while caching is off,
						// and the in-memory set is left as it was.
						_currentReadProvider = new ReadFromDatabaseProvider(this);
					}
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			// Nothing happens for the smart-object project. For other projects, Access data cached
			// in the querier is invalidated, and then writing IsCacheActive back either installs a
			// fresh memory provider with an emptied set or the database provider.
			if (!IsSmartObjectTemplateProject)
            {
                if (TemplateProject.TemplateDataContainer == TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase)
                {
                    TemplateProject.DataQuerier.InvalidateData(new DataCacheInformation(typeof (GridTemplate).Name));
                }
                ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            }
		}

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get { return null; }
		}

		private Set<GridTemplate> GetCacheFor_AllGridTemplates()
		{
			// The set is refilled only when it is empty, and callers hold _cacheLock. This
			// project's templates are added first, then those of the smart-object template
			// project.
			if (_cacheFor_AllGridTemplates.Count <= 0)
			{
				_cacheFor_AllGridTemplates.AddRange(GetAll());
				_cacheFor_AllGridTemplates.AddRange(SmartObjectTemplateProject.GridTemplateManager.GetAll());
			}
			return _cacheFor_AllGridTemplates;
		}

		private void ClearCacheFor_AllGridTemplates()
		{
			// Uses the same lock as the memory provider's reads.
			lock (_cacheLock)
			{
				_cacheFor_AllGridTemplates.Clear();
			}
		}

		#endregion

		#region IDataCacheManagerNotification Members

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// This uses the same two-hour limit as the layout cache: the first scavenge clears the
			// cache, and later ones clear it only once two hours have passed since the last clear.
			if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				++_scavengeCount;
			}
		}

		private static readonly TimeSpan _scavengeDelta = new TimeSpan(2, 0, 0);
		private DateTime _lastScavengeTime = DateTime.MinValue;

		#endregion
	}
}
