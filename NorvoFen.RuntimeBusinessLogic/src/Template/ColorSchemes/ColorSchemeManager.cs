using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Template.ColorSchemes
	{
	/// <summary>
	/// Color scheme manager.
	/// </summary>
	public class ColorSchemeManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
		{
		private readonly IAppCacheManagerHolder _host;

		/// <summary>
		/// New constructor.
		/// </summary>
		/// <param name="host">The host.</param>
		public ColorSchemeManager(IAppCacheManagerHolder host)
			{
			_host = host;

			((IActivatableCache) this).IsCacheActive = ((IActivatableCache) this).IsCacheActive;
			// Registration lets the app cache manager activate, clear and notify this cache.
			AppCacheManager.SafeRegisterCache(host, this);
			}

		#region IDisposable Members

		~ColorSchemeManager()
			{
			doDispose();
			}

		void IDisposable.Dispose()
			{
			doDispose();
			GC.SuppressFinalize(this);
			}

		private void doDispose()
			{
			// Dispose and the finalizer both unregister, so unregistering must tolerate repeated
			// calls.
			AppCacheManager.SafeUnregisterCache(_host, this);
			}
		#endregion

		#region Cache

		private readonly object _cacheLock = new object();

		// Cached data: is active.
		private bool _isCacheActive = true;

		// Cached data: color schemes.
		private readonly List<ColorScheme> _cacheForAllColorSchemes = new List<ColorScheme>();

		#endregion

		#region IActivatableCache Members

		/// <summary>
		/// Activate the cache.
		/// </summary>
		bool IActivatableCache.IsCacheActive
			{
			get { return _isCacheActive; }
			set
				{
				// The flag is written under the lock only when it changes, and read without the
				// lock.
				if (value != _isCacheActive)
					{
					lock (_cacheLock)
						{
						_isCacheActive = value;
						}
					}
				}
			}

		/// <summary>
		/// Resets the cache.
		/// </summary>
		void IActivatableCache.ClearCache()
			{
			lock (_cacheLock)
				{
				// Remove all cached color schemes.
				_cacheForAllColorSchemes.Clear();
				}
			}

		#endregion

		#region IDataCacheManagerNotification Members

		void Ralvenor.VoyagerLibrary.Data.Caching.IDataCacheManagerNotification.OnInvalidatedData(object sender,
			InvalidatedDataEventArgs args)
			{
			}

		/// <summary>
		/// When the Caching Block scavenged the DB cache,
		/// clear the cached color schemes, at most once
		/// every two hours.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args">The event arguments.</param>
		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
			{
			// Starting from DateTime.MinValue, the first scavenge always clears; later ones clear
			// only after two hours have passed.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
				{
				((IActivatableCache) this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				}
			}

		private DateTime _lastScavengeTime = DateTime.MinValue;
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);
		#endregion
		}
	}
