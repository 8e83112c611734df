/*
 * Caches the text templates of one template project and answers lookups by name or by type, both
 * case-insensitive, from that cache. On the first lookup after the cache is emptied, it parses
 * every node under template/texts in the project's XML and adds the texts of the widgets template
 * project when a projects manager exists. All reads and clears go through _cacheLock. The instance
 * registers with the application cache manager when constructed and unregisters on Dispose or
 * finalization. A cache clear, a scavenge notification or a change of caching state empties the
 * set so that the next lookup rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Managers
{
	public class TextTemplateManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		#region Construction
		public TextTemplateManager(IRuntimeBusinessLogicHost host, TemplateProject templateProject)
		{
			_host = host;
			_templateProject = templateProject;

			// Init state
			((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;

			// Register at app-host to get notified about caching state
			AppCacheManager.SafeRegisterCache(host, this);
		}
		#endregion
	

		#region IActivatableCache implementation
		bool IActivatableCache.IsCacheActive
		{
			get
			{
				return (_host.AppCacheManager.UseApplicationLevelCaching);
			}
			set
			{
				// The assigned value is ignored; the only effect is the clear, and widgets
				// projects keep their cache.
				if (!_templateProject.IsWidgetsTemplateProject)
				{
					clearCacheForAllTextTemplates();
				}
			}
		}
		void IActivatableCache.ClearCache()
		{
			// Clears only for a loaded project that is not the widgets project; in any other case
			// the call does nothing.
			if ((_templateProject != null) && (_templateProject.IsLoaded)
				&& (!_templateProject.IsWidgetsTemplateProject))
			{
				// Touch this
				((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
			}
		}
		#endregion
	
		#region IDataCacheManagerNotification implementation
		void IDataCacheManagerNotification.OnInvalidatedData(object sender,
			Ralvenor.VoyagerLibrary.Data.Caching.InvalidatedDataEventArgs args)
		{
		}
		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Throttles clearing to once every ScavengeDelta. For example, after a clear at 10:00,
			// a scavenge at 11:30 is ignored and one at 12:01 clears again. The first scavenge
			// always qualifies because the start value is DateTime.MinValue. The time is recorded
			// even when ClearCache does nothing.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				((IActivatableCache)this).ClearCache();
				_lastScavengeTime = DateTime.Now;
			}
		}
		#endregion
	

		#region IDisposable implementation
		void IDisposable.Dispose()
		{
			doDispose();
			// The finalizer is suppressed so the unregistration does not run a second time.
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
	
		public TextTemplate GetTextTemplate(string name)
		{
			lock (_cacheLock)
			{
				return getCacheForAllTextTemplates().FirstOrDefault(item
					=> (String.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0));
			}
		}

		public IEnumerable<TextTemplate> GetTextTemplatesByType(string type)
		{
			lock (_cacheLock)
			{
				// ToArray runs inside the lock so that callers never enumerate the shared set
				// after the lock is released.
				return getCacheForAllTextTemplates().Where(item
					=> (String.Compare(item.TypeName, type, StringComparison.OrdinalIgnoreCase) == 0)).ToArray();
			}
		}

		/// <summary>
		/// Builds new TextTemplate objects on every call, without reading or filling the cache, and
		/// returns an empty set when the template/texts node is absent.
		/// </summary>
		internal IEnumerable<TextTemplate> GetAll()
		{
			HashSet<TextTemplate> res = new HashSet<TextTemplate>();

			XmlNode root = _templateProject.TemplateXmlDocument.SelectSingleNode("template/texts");
			if (root != null)
			{
				foreach (XmlNode item in root)
				{
					TextTemplate textTemplate = new TextTemplate(_templateProject);
					textTemplate.Load(item);
					res.Add(textTemplate);
				}
			}

			return (res);
		}

		private void clearCacheForAllTextTemplates()
		{
			lock (_cacheLock)
			{
				_cacheForAllTextTemplates.Clear();
			}
		}
		private IEnumerable<TextTemplate> getCacheForAllTextTemplates()
		{
			// An empty set means not yet built or just cleared. A project that has no texts
			// therefore reparses its XML on every lookup.
			if (_cacheForAllTextTemplates.Count <= 0)
			{
				_cacheForAllTextTemplates.UnionWith(GetAll());

				// Also obtain from the widget-templates
				if (_templateProject.TemplateProjectsManager != null)
				{
					// Merges the widgets project's texts into the set. Entries that TextTemplate
					// equality treats as duplicates are kept once.
					_cacheForAllTextTemplates.UnionWith(
						_templateProject.TemplateProjectsManager.GetWidgetsTemplateProject().
						TextTemplateManager.GetAll());
				}
			}
			return (_cacheForAllTextTemplates);
		}

		#region Private data
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly TemplateProject _templateProject;
		private readonly HashSet<TextTemplate> _cacheForAllTextTemplates = new HashSet<TextTemplate>();
		private readonly Object _cacheLock = new Object();
		private DateTime _lastScavengeTime = DateTime.MinValue;
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);
		#endregion
	}
}
