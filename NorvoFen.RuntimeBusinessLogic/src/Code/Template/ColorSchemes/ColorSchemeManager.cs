/*
 * Caches the color schemes, one per non-hidden subfolder of the host's color schemes folder, and
 * joins the application cache manager's life cycle. The constructor registers the instance with
 * Host.Current.ApplicationCacheManager, and Dispose or the finalizer unregisters it.
 * GetAllColorSchemes fills the cache on demand under _cacheLock. ClearCache and scavenge
 * notifications empty the cache, so the next call reads the folder again.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBase.Code.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.ColorSchemes
{
	public class ColorSchemeManager : IDisposable, IDataCacheManagerNotification, IActivatableCache
	{
		private static readonly TimeSpan _scavengeDelta = new TimeSpan(2, 0, 0); // 2 hours

		#region Private variables
		int _scavengeCount;
		private readonly object _cacheLock = new object();
		private readonly List<ColorScheme> _cacheFor_AllColorSchemes = new List<ColorScheme>();
		private bool _isCacheActive = true;
		private DateTime _lastScavengeTime = DateTime.MinValue;
		#endregion


		public ColorSchemeManager()
		{
			IActivatableCache cache = this;
			cache.IsCacheActive = cache.IsCacheActive;
			Host.Current.ApplicationCacheManager.RegisterCache(this);
		}

		~ColorSchemeManager()
		{
			this.DoDispose();
		}

		#region IDisposable members
		public void Dispose()
		{
			this.DoDispose();
			GC.SuppressFinalize(this);
		}

		private void DoDispose()
		{
			NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
		}
		#endregion


		public bool ExistsColorSchemeWithName(string name)
		{
			ColorScheme[] schemes = this.GetAllColorSchemes();
			if (schemes == null) {
				return false;
			}
			foreach (ColorScheme colorScheme in schemes) {
				// Compares names case-insensitively, so "Blue" matches "blue".
				if (string.Compare(name, colorScheme.Name, true) == 0) {
					return true;
				}
			}
			return false;
		}

		public ColorScheme[] GetAllColorSchemes()
		{
			lock (_cacheLock)
			{
				// An empty cache counts as unfilled, so a folder with no schemes is rescanned on
				// every call.
				if (_isCacheActive && _cacheFor_AllColorSchemes.Count > 0) {
					// Returns a copy, so callers cannot change the cached list.
					return _cacheFor_AllColorSchemes.ToArray();
				}

				DirectoryInfo[] directoriesCS = Host.Current.ColorSchemesFolder.GetDirectories();
				List<ColorScheme> retVal = new List<ColorScheme>(directoriesCS.Length);
				foreach (DirectoryInfo directoryCS in directoriesCS) {
					// Skip hidden folders.
					if ((directoryCS.Attributes & FileAttributes.Hidden) != 0) {
						continue;
					}
					ColorScheme colorScheme = new ColorScheme(directoryCS);
					retVal.Add(colorScheme);
				}
				if (_isCacheActive) {
					this._cacheFor_AllColorSchemes.Clear();
					this._cacheFor_AllColorSchemes.AddRange(retVal);
				}
				return retVal.ToArray();
			}
		}
		#region IDataCacheManagerNotification Members

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get { return null; }
		}

		bool IActivatableCache.IsCacheActive
		{
			get
			{
				return _isCacheActive;
			}
			set
			{
				// Turning the cache off does not empty the list, so entries filled earlier are
				// returned again once it is turned back on.
				if (value != _isCacheActive) 
				{
					lock (_cacheLock)
					{
						_isCacheActive = value;
					}
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			lock (_cacheLock)
			{
				_cacheFor_AllColorSchemes.Clear();
			}
		}

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Clears at most once per two hours, and the first notification always clears because
			// the last time starts at DateTime.MinValue. After a clear at 10:00, a scavenge at
			// 11:30 is ignored and one at 12:05 clears.
			if (_lastScavengeTime + _scavengeDelta < DateTime.Now) 
			{
				((IActivatableCache)this).ClearCache();
				this._lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}
		#endregion
	}
}
