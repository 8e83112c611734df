/*
 * Serves text templates for a template project through one of two readers chosen by the cache
 * state. One is an in-memory set filled lazily from the project's Access database or XML file plus
 * the smart object project's templates; the other queries directly and falls through the bubble
 * chain of projects. The manager registers itself with the application cache manager on
 * construction and unregisters on Dispose or finalization. Cache clears and scavenge notifications
 * re-run the IsCacheActive setter, which picks the reader again and empties the in-memory set so
 * the next read reloads it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Managers
{
	public class TextTemplateManager : TemplateManagerBase, IActivatableCache, Ralvenor.EnterpriseLibrary.Data.Caching.IDataCacheManagerNotification, IDisposable
	{
		#region Declarations

		private static readonly TimeSpan _scavengeDelta = new TimeSpan(2, 00, 00);

		private IReadProvider _currentReadProvider;
		private int _scavengeCount;
		/// <summary>
		/// Filled on the first memory read and emptied by ClearCacheFor_AllTextTemplates; guarded
		/// by _cacheLock.
		/// </summary>
		private readonly Set<TextTemplate> _cacheFor_AllTextTemplates = new Set<TextTemplate>();
		private readonly object _cacheLock = new object();
		private DateTime _lastScavengeTime = DateTime.MinValue;

		#endregion

		#region IReadProvider

		private interface IReadProvider
		{
			TextTemplate GetTextTemplate(string name);

			TextTemplate[] GetAllTextTemplates();
		}

		#endregion

		#region ReadFromDatabaseProvider

		private sealed class ReadFromDatabaseProvider : IReadProvider
		{
			private readonly TextTemplateManager _manager;

			public ReadFromDatabaseProvider(TextTemplateManager manager)
			{
				_manager = manager;
			}

			public TextTemplate GetTextTemplate(string name)
			{
				var query = @"SELECT *
					FROM [TextTemplate] 
					WHERE [Name]=@Name";

				var parameters = _manager.TemplateProject.DataQuerier.CreateParameterCollection(
					_manager.TemplateProject.DataQuerier.CreateParameter("@Name", name));

				var dataRow = _manager.TemplateProject.DataQuerier.ExecuteRow(query, parameters,
					new DataCacheInformation("TextTemplate"));

				// A name missing here is passed to the next project's TextTemplateManager in the
				// bubble chain; null is returned directly only when there is no next project.
				if (dataRow == null)
				{
					TemplateProject templateProject = _manager.TemplateProject.GetNextTemplateProjectInBubbleChain();
					if (templateProject == null)
						return null;

					return templateProject.TextTemplateManager.GetTextTemplate(name);
				}

				var textTemplate = new TextTemplate(_manager.TemplateProject);
				textTemplate.Load(dataRow);

				return textTemplate;
			}

			public TextTemplate[] GetAllTextTemplates()
			{
				var allTextTemplates = new List<TextTemplate>();

				var query = @"SELECT *
					FROM [TextTemplate]";

				var parameters = _manager.TemplateProject.DataQuerier.CreateParameterCollection();

				var dataTable = _manager.TemplateProject.DataQuerier.ExecuteTable(query, parameters,
					new DataCacheInformation("TextTemplate"));

				if (dataTable != null)
				{
					foreach (DataRow dataRow in dataTable.Rows)
					{
						var textTemplate = new TextTemplate(_manager.TemplateProject);
						textTemplate.Load(dataRow);

						allTextTemplates.Add(textTemplate);
					}
				}


				// Templates of the next project in the bubble chain are appended after this
				// project's rows, without removing names that appear in both.
				TemplateProject templateProject = _manager.TemplateProject.GetNextTemplateProjectInBubbleChain();
				if (templateProject != null)
				{
					TextTemplate[] textTemplates = templateProject.TextTemplateManager.GetAllTextTemplates();
					if (textTemplates != null)
						allTextTemplates.AddRange(textTemplates);
				}

				return allTextTemplates.ToArray();
			}
		}

		#endregion

		#region ReadFromMemoryProvider

		private sealed class ReadFromMemoryProvider : IReadProvider
		{
			private readonly TextTemplateManager _manager;

			public ReadFromMemoryProvider(TextTemplateManager manager)
			{
				_manager = manager;
			}
			
			public TextTemplate GetTextTemplate(string name)
			{
				// Lookup matches names ignoring case and runs under _cacheLock, so a concurrent
				// clear cannot empty the set mid-search.
				lock (_manager._cacheLock)
				{
					Set<TextTemplate> textTemplates = _manager.GetCacheFor_AllTextTemplates();
					TextTemplate textTemplate = textTemplates.Find(
						(TextTemplate item) => { return string.Compare(item.Name, name, true) == 0; });
					return textTemplate;
				}
			}
			
			public TextTemplate[] GetAllTextTemplates()
			{
				lock (_manager._cacheLock)
					return _manager.GetCacheFor_AllTextTemplates().ToArray();
			}
		}

		#endregion

		#region Constructors (2)

		public TextTemplateManager(TemplateProject templateProject)
			: base(templateProject)
		{
			// The memory reader is set first so the getter below has a provider to inspect.
			// Reassigning IsCacheActive to itself runs the setter, which picks the final reader
			// from the application caching flag and the data container.
			_currentReadProvider = new ReadFromMemoryProvider(this);

			// first time to update cache when caching is enabled
			((IActivatableCache)this).IsCacheActive =
				((IActivatableCache)this).IsCacheActive;

			Host.Current.ApplicationCacheManager.RegisterCache(this);
		}

		/// <summary>
		/// Unregisters the cache if Dispose was never called.
		/// </summary>
		~TextTemplateManager()
		{
			DoDispose();
		}

		#endregion

		#region Methods (5)

		public void Dispose()
		{
			DoDispose();
			// The finalizer is suppressed because unregistering has already happened.
			GC.SuppressFinalize(this);
		}

		private void DoDispose()
		{
			NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
		}
		
		public TextTemplate GetTextTemplate(string name)
		{
			return _currentReadProvider.GetTextTemplate(name);
		}
		
		public TextTemplate[] GetAllTextTemplates()
		{
			return _currentReadProvider.GetAllTextTemplates();
		}
		
		private Set<TextTemplate> GetAll()
		{
			var textTemplates = new Set<TextTemplate>();

			// Access databases are read in Name then Type order; XML projects read every child of
			// template/texts; any other container type throws ArgumentOutOfRangeException.
			switch (TemplateProject.TemplateDataContainer)
			{
				case (TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase):
					var query = @"SELECT *
				                        FROM [TextTemplate] 
				                        ORDER BY [Name], [Type]";
					DataTable dataTable = TemplateProject.DataQuerier.ExecuteTable(query,
						new DataCacheInformation("TextTemplate"));
					if (dataTable != null)
					{
						foreach (DataRow dataRow in dataTable.Rows)
						{
							var textTemplate = new TextTemplate(TemplateProject);
							textTemplate.Load(dataRow);
							textTemplates.Add(textTemplate);
						}
					}
					break;

				case (TemplateProject.TemplateDataContainerType.XmlFile):
					XmlNode textTemplatesNode =
						TemplateProject.TemplateXml.SelectSingleNode("template/texts");
					if (textTemplatesNode != null)
					{
						foreach (XmlNode textTemplateNode in textTemplatesNode)
						{
							var textTemplate = new TextTemplate(TemplateProject);
							textTemplate.Load(textTemplateNode);
							textTemplates.Add(textTemplate);
						}
					}
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			return textTemplates;
		}

		#endregion

		#region IActivatableCache Members

		bool IActivatableCache.IsCacheActive
		{
			// True only while the memory reader is in use and application-level caching is on, so
			// an XML project with caching off still reports false.
			get { return _currentReadProvider != null &&
			             _currentReadProvider.GetType() == typeof(ReadFromMemoryProvider) &&
			             Host.Current.ApplicationCacheManager.UseApplicationLevelCaching; }
			set
			{
				// Example: with caching off, an Access project gets the database reader while an
				// XML project keeps the memory reader. Every branch that selects the memory reader
				// empties the set unless this is the smart object project.
				if (value)
				{
					_currentReadProvider = new ReadFromMemoryProvider(this);

					if (IsSmartObjectTemplateProject == false)
						ClearCacheFor_AllTextTemplates();
				}
				else
				{
					if (TemplateProject.TemplateDataContainer == TemplateProject.TemplateDataContainerType.XmlFile)
					{
						_currentReadProvider = new ReadFromMemoryProvider(this);
						if (IsSmartObjectTemplateProject == false)
							ClearCacheFor_AllTextTemplates();
					}
					else
						_currentReadProvider = new ReadFromDatabaseProvider(this);
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			// The smart object project's manager ignores clears. For Access projects the querier's
			// data is invalidated with the same TextTemplate key the queries use, before the
			// setter below empties the set.
			if (IsSmartObjectTemplateProject == false)
			{
				if (TemplateProject.TemplateDataContainer == TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase)
					TemplateProject.DataQuerier.InvalidateData(new DataCacheInformation("TextTemplate"));

				// will update cache if currentReadProvider has changed
				((NorvoFen.RuntimeBase.Code.Caching.IActivatableCache)this).IsCacheActive =
					((NorvoFen.RuntimeBase.Code.Caching.IActivatableCache)this).IsCacheActive;
			}
		}

		Ralvenor.EnterpriseLibrary.Data.Caching.DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get { return null; }
		}

		#endregion

		private void ClearCacheFor_AllTextTemplates()
		{
			lock (_cacheLock)
			{
				_cacheFor_AllTextTemplates.Clear();
			}
		}

		private Set<TextTemplate> GetCacheFor_AllTextTemplates()
		{
			// Callers must hold _cacheLock. A count of zero triggers a reload of this project's
			// templates followed by the smart object project's, so an empty load is retried on
			// every read.
			if (_cacheFor_AllTextTemplates.Count <= 0)
			{
				_cacheFor_AllTextTemplates.AddRange(GetAll());
				_cacheFor_AllTextTemplates.AddRange(SmartObjectTemplateProject.TextTemplateManager.GetAll());
			}

			return _cacheFor_AllTextTemplates;
		}

		#region IDataCacheManagerNotification Members

		void Ralvenor.EnterpriseLibrary.Data.Caching.IDataCacheManagerNotification.OnInvalidatedData(object sender, Ralvenor.EnterpriseLibrary.Data.Caching.InvalidatedDataEventArgs args)
		{
		}

		void Ralvenor.EnterpriseLibrary.Data.Caching.IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// do not clear this cache with every scavenging
			if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();

				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}

		#endregion
	}
}
