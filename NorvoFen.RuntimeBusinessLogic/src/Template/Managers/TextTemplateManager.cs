/*
 * Loads a template project's text templates from its XML into one set the first time they are
 * read, and answers lookups by name or type name, ignoring case, through a read provider. When the
 * project has a projects manager, the set also holds the smart object template project's texts.
 * Running the IsCacheActive setter, ClearCache, or a scavenge notification empties the set, so the
 * next read loads it again. The constructor registers the manager with the application cache
 * manager, and Dispose or the finalizer unregisters it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Template.Base;
using NorvoFen.RuntimeBusinessLogic.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Template.Managers {
	/// <summary>
	/// A manager for all the texts in the template project.
	/// </summary>
	public class TextTemplateManager : TemplateManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		#region Privates

		/// <summary>
		/// ReadFromMemoryProvider is the only implementation in this class.
		/// </summary>
		private interface IReadProvider
		{
			TextTemplate GetTextTemplate(string name);

			IEnumerable<TextTemplate> GetTextTemplatesByType(string type);
		}

		private sealed class ReadFromMemoryProvider : IReadProvider {
			private readonly TextTemplateManager _manager;
			public ReadFromMemoryProvider(TextTemplateManager manager) {
				_manager = manager;
			}

			#region IReadProvider Members

			public TextTemplate GetTextTemplate(string name) {
				Set<TextTemplate> cacheForAllTextTemplates;
				TextTemplate ret;
				// The lock is held while the set is filled and searched, so a concurrent clear
				// cannot empty it partway through either step.
				lock (_manager._cacheLock) {
					cacheForAllTextTemplates = _manager.getCacheForAllTextTemplates();
					ret = cacheForAllTextTemplates.Find(item => string.Compare(item.Name, name, true) == 0);
				}
				return ret;
			}

			public IEnumerable<TextTemplate> GetTextTemplatesByType(string type) {
				Set<TextTemplate> cacheForAllTextTemplates;
				IEnumerable<TextTemplate> ret;
				lock (_manager._cacheLock) {
					cacheForAllTextTemplates = _manager.getCacheForAllTextTemplates();
					// ToArray copies the matches inside the lock, so callers enumerate a snapshot
					// rather than the shared set another thread may clear.
					ret = cacheForAllTextTemplates.FindAll(item => string.Compare(item.TypeName, type, true) == 0).ToArray();
				}
				return ret;
			}

			#endregion
		}

		#endregion

		static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);
		private readonly Set<TextTemplate> _cacheForAllTextTemplates = new Set<TextTemplate>();
		private readonly object _cacheLock = new object();
		/// <summary>
		/// MinValue plus two hours is always earlier than now, so the first scavenge notification
		/// always clears.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;
		IReadProvider _currentReadProvider;
		private int _scavengeCount;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextTemplateManager"/> class.
		/// </summary>
		/// <param name="templateProject">The template project.</param>
		public TextTemplateManager(TemplateProject templateProject)
			: base(templateProject) {
			// The self-assignment runs the setter, which ignores the value, installs a fresh
			// provider and, for non-smart-object projects, empties the set.
			_currentReadProvider = new ReadFromMemoryProvider(this);
			((IActivatableCache) this).IsCacheActive = ((IActivatableCache) this).IsCacheActive;

			// Registration here, and unregistration in doDispose, happen only when the project has
			// a projects manager.
			if (TemplateProject.TemplateProjectsManager != null) {
				TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager.RegisterCache(this);
			}
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="TextTemplateManager"/> is reclaimed by garbage collection.
		/// </summary>
		~TextTemplateManager() {
			doDispose();
		}

		/// <summary>
		/// Unregisters this manager from the application cache manager.
		/// </summary>
		public void Dispose() {
			doDispose();
			// Suppressing finalization stops the finalizer from unregistering a second time.
			GC.SuppressFinalize(this);
		}

		private void doDispose() {
			if (TemplateProject.TemplateProjectsManager != null) {
				RuntimeBaseHost.SafeUnregisterCache(TemplateProject.TemplateProjectsManager.WebProject.Host, this);
			}
		}

		#region Public methods

		/// <summary>
		/// Gets the text template.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public TextTemplate GetTextTemplate(string name) {
			return _currentReadProvider.GetTextTemplate(name);
		}


		/// <summary>
		/// Gets the type of the text templates by.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		public IEnumerable<TextTemplate> GetTextTemplatesByType(string type) {
			return _currentReadProvider.GetTextTemplatesByType(type);
		}

		#endregion

		#region Privates

		IEnumerable<TextTemplate> getAll() {
			Set<TextTemplate> result = new Set<TextTemplate>();
			// A missing texts node yields an empty result, and each child of it is loaded as one
			// TextTemplate.
			XmlNode tempTemplates = TemplateProject.TemplateXmlDocument.SelectSingleNode("template/texts");
			if (tempTemplates != null) {
				foreach (XmlNode node in tempTemplates) {
					TextTemplate template = new TextTemplate(TemplateProject);
					template.Load(node);
					result.Add(template);
				}
			}
			return result;
		}

		#endregion

		#region IActivatableCache Members

		bool IActivatableCache.IsCacheActive {
			get {
				// With a projects manager, the cache also counts as active only when
				// application-level caching is turned on.
				return TemplateProject.TemplateProjectsManager == null ? 
					_currentReadProvider != null && _currentReadProvider.GetType() == typeof(ReadFromMemoryProvider) : 
					_currentReadProvider != null && _currentReadProvider.GetType() == typeof (ReadFromMemoryProvider) && TemplateProject.TemplateProjectsManager.WebProject.Host.AppCacheManager.UseApplicationLevelCaching;
			}
			set {
				// Both values read from memory and clear the cache.
				_currentReadProvider = new ReadFromMemoryProvider(this);

				// The smart object project's set is left intact here.
				if (!IsSmartObjectTemplateProject)
				{
					clearCacheForAllTextTemplates();
				}
			}
		}

		void IActivatableCache.ClearCache() {
			// For the smart object project this does nothing, and otherwise it reruns the setter.
			if (!IsSmartObjectTemplateProject) {
				((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
			}
		}

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation {
			get { return null; }
		}

		void clearCacheForAllTextTemplates() {
			lock (_cacheLock) {
				_cacheForAllTextTemplates.Clear();
			}
		}

		Set<TextTemplate> getCacheForAllTextTemplates() {
			//get cache
			if (_cacheForAllTextTemplates.Count <= 0) {
				_cacheForAllTextTemplates.AddRange(getAll());
				if (TemplateProject.TemplateProjectsManager != null) {
					_cacheForAllTextTemplates.AddRange(GetSmartObjectTemplateProject().TextTemplateManager.getAll());
				}
			}
			return _cacheForAllTextTemplates;
		}

		#endregion

		#region IDataCacheManagerNotification Members

		/// <summary>
		/// Invalidation is ignored, and only scavenging clears the set.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) {
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args) {
			//request scavenge at a maximum of once per 2 hours
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now) {
				((IActivatableCache) this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}

		#endregion
	}
}
