/*
 * Finds the layouts stored as subfolders of the host's layout folders and keeps the full list in
 * memory. The application cache manager can switch that list off, clear it, or scavenge it.
 * GetAllLayouts fills the list, and lookup by name or ID goes through it, while lookup by folder
 * name reads the disk each time. The instance registers with the cache manager when built and
 * unregisters on Dispose or finalization. Requests to resolve editor types are passed on to
 * subscribers of ResolveEditorType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Layouts
{
    public class LayoutManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		#region Members

		private EventHandler<ResolveEditorTypeEventArgs> _resolveEditorType;
		/// <summary>
		/// Counts only the scavenges that actually cleared the cache. Nothing here reads it.
		/// </summary>
		private int _scavengeCount;

		#endregion

		#region Dtor&Ctor

		public LayoutManager()
		{
			((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive; //we set the cache if the existed bring benefit
			Host.Current.ApplicationCacheManager.RegisterCache(this);
		}

		~LayoutManager()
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

		#region Caching Block 1

		private readonly object _cacheLock = new object();
		private readonly List<Layout> _cacheFor_AllLayouts = new List<Layout>();
		/// <summary>
		/// When false, GetAllLayouts neither reads nor refills the list, so every call rescans the
		/// disk.
		/// </summary>
		private bool _isCacheActive = true;

		#endregion

		#region Interaction Methods

		public bool ExistsLayoutWithName(string name)
		{
			Layout[] layouts = GetAllLayouts();
			if (layouts == null) return false;
			foreach (Layout l in layouts)
			{
				// The name comparison ignores case and uses the name from each layout's
				// configuration, not its folder name.
				if (String.Compare(name, l.Configuration.LayoutName, true) == 0)
				{
					return true;
				}
			}
			return false;
		}

		public Layout GetLayoutByFolderName(string layoutFolderName)
		{
			if (string.IsNullOrEmpty(layoutFolderName)) return null;
			// Folders are tried in the host's order, and the first one that has the named
			// subfolder wins. A new Layout is built on every call instead of being taken from the
			// cache.
			foreach (DirectoryInfo diNode in Host.Current.LayoutsFolders)
			{
				DirectoryInfo di = new DirectoryInfo(PathHelper.Combine(diNode.FullName, layoutFolderName));
				if (di.Exists)
				{
					Layout l = new Layout(di);
					return l;
				}
			}
			return null;
		}

		public Layout GetLayoutByID(int id)
		{
			Layout[] layouts = GetAllLayouts();
			// An ID of zero or below returns null, but only after the list has been loaded.
			if (id <= 0 || layouts == null || layouts.Length <= 0)
			{
				return null;
			}

			foreach (Layout l in layouts)
			{
				if (l.Configuration.ID == id)
				{
					return l;
				}
			}
			return null;
		}

		public event EventHandler<ResolveEditorTypeEventArgs> ResolveEditorType
		{
			// Synchronized accessors lock on the instance, so adding and removing handlers from
			// several threads cannot lose a subscription.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _resolveEditorType += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _resolveEditorType -= value; }
		}

		internal void DoResolveEditorType(ResolveEditorTypeEventArgs args)
		{
			// At least one handler must be subscribed before this is called, or every call throws.
			if (_resolveEditorType == null) throw new NullReferenceException("ResolveEditorType");
			_resolveEditorType(this, args);
		}

		public Layout[] GetAllLayouts()
		{
			List<Layout> lstReturn;

			lock (_cacheLock)
			{
				// An empty list counts as not loaded, so if there are no layouts at all the disk
				// is scanned on every call.
				if (_isCacheActive && _cacheFor_AllLayouts.Count > 0)
				{
					return _cacheFor_AllLayouts.ToArray();
				}
				lstReturn = new List<Layout>();

				List<string> lstUsed = new List<string>();

				foreach (DirectoryInfo diLayouts in Host.Current.LayoutsFolders)
				{
					DirectoryInfo[] subDirs = diLayouts.GetDirectories();
					foreach (DirectoryInfo di in subDirs)
					{
						// Hidden folders are left out of the list.
						if ((di.Attributes & FileAttributes.Hidden) != 0) continue; //we discard the hidden layouts

						Layout layout = new Layout(di);

						// Folder names are compared in lower case across all layout folders, and
						// the first one seen wins. For example, "Blue" in the first folder hides
						// "blue" in the second.
						if (lstUsed.Contains(layout.FolderName.ToLowerInvariant())) continue;

						lstReturn.Add(layout);
						lstUsed.Add(layout.FolderName.ToLowerInvariant());
					}

					// The cache is replaced after each layout folder with everything gathered so
					// far, so once the loop ends it holds the complete list.
					if (_isCacheActive)
					{
						_cacheFor_AllLayouts.Clear();
						_cacheFor_AllLayouts.AddRange(lstReturn);
					}
				}
			}
			// Callers get a new array, so changes to it do not touch the cache.
			return lstReturn.ToArray();
		}

		public ColorSchemes.ColorScheme[] GetAllLayoutsColorSchemes()
		{
			List<ColorSchemes.ColorScheme> schemes = new List<ColorSchemes.ColorScheme>();
			Layout[] layouts = GetAllLayouts();
			foreach (Layout layout in layouts)
			{
				schemes.Add(layout.ColorSchemeOfAllUsedColors);
			}
			return schemes.ToArray();
		}

		#endregion

		#region IActivatableCache Members

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get
			{
				return null;
			}
		}

		bool IActivatableCache.IsCacheActive
		{
			get { return _isCacheActive; }
			set
			{
				if (value == _isCacheActive) return; //no change
				lock (_cacheLock)
				{
					// Turning the cache off does not empty the list. GetAllLayouts simply ignores
					// it and stops updating it until the cache is turned back on.
					_isCacheActive = value;
				}
			}
		}

		void IActivatableCache.ClearCache()
		{
			lock (_cacheLock)
			{
				_cacheFor_AllLayouts.Clear();
			}
		}

		#endregion

		#region IDataCacheManagerNotification Members

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// The cache is cleared at most once every two hours. The first scavenge always clears
			// it because the last time starts at MinValue. For example, scavenges at 10:00, 11:00
			// and 12:01 clear at 10:00 and 12:01 only.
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
