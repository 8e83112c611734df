using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
    /// <summary>
    /// Theme manager.
    /// </summary>
    public class ThemeManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
    {
        #region Fields

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly object _cacheLock = new object();
        private readonly ThemeCollection _cacheForAllThemes = new ThemeCollection();
        private bool _isCacheActive = true;

        /// <summary>
        /// Scavenge notifications clear the theme cache at most once every two hours.
        /// </summary>
        private static readonly TimeSpan ScavengeDelta = new TimeSpan(0, 2, 0, 0);
        private DateTime _lastScavengeTime = DateTime.MinValue;
        private int _scavengeCount;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ThemeManager"/> class.
        /// </summary>
        /// <param name="host">The host.</param>
        public ThemeManager(IRuntimeBusinessLogicHost host)
        {
            _host = host;

            // Registers this instance with the application cache manager. It must be unregistered
            // on dispose or finalization.
            var me = (IActivatableCache) this;
            me.IsCacheActive = me.IsCacheActive;
            _host.AppCacheManager.RegisterCache(me);
        }

        ~ThemeManager()
        {
            // The finalizer only unregisters the cache. Dispose suppresses it after doing the same
            // work.
            doDispose();
        }

        #endregion Constructor

        #region Publlic methods

        /// <summary>
        /// Determines whether a theme with a given name exists.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="layout">The contextual layout in which search should begin. <c>Null</c> if searched should be perform from host context.</param>
        /// <returns>
        /// 	<c>true</c> if a theme with a given name exists; otherwise, <c>false</c>.
        /// </returns>
        public bool ExistsThemeWithName(string name, Layout layout)
        {
            ThemeCollection themes = GetAllThemes(layout);
            if (themes == null)
            {
                return false;
            }
            foreach (Theme theme in themes)
            {
                // Matches the configured theme name, not the folder name, and ignores case.
                if (string.Compare(name, theme.Configuration.ThemeName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets all themes.
        /// </summary>
        /// <param name="contextLayout">The contextual layout in which search should begin. <c>Null</c> if searched should be perform from host context.</param>
        /// <returns></returns>
        public ThemeCollection GetAllThemes(Layout contextLayout)
        {
            // The scan and the cache update run under the same lock as ClearCache and
            // IsCacheActive.
            lock (_cacheLock)
            {
                // A non-empty cache is returned as the shared instance when no contextLayout is
                // passed. An empty cache always causes a rescan of the folders.
                if (_isCacheActive && contextLayout == null && _cacheForAllThemes.Count > 0)
                {
                    return _cacheForAllThemes;
                }

                ThemeCollection themes = new ThemeCollection();
                List<string> themeNames = new List<string>();

                List<DirectoryInfo> themesFolders = new List<DirectoryInfo>(_host.ThemesFolders);
                if (contextLayout != null)
                {
                    // The layout's local folder goes first, so its themes win over host themes
                    // with the same folder name.
                    themesFolders.Insert(0, contextLayout.LocalThemesFolder);
                }

                foreach (DirectoryInfo themesFolder in themesFolders)
                {
                    if (themesFolder.Exists)
                    {
                        DirectoryInfo[] themesDirectories = themesFolder.GetDirectories();
                        foreach (DirectoryInfo themeDirectory in themesDirectories)
                        {
                            // Hidden theme directories are skipped.
                            if ((themeDirectory.Attributes & FileAttributes.Hidden) == 0)
                            {
                                Theme theme = new Theme(_host, themeDirectory);
                                // Duplicates are detected by folder name without regard to case.
                                // The first folder in search order keeps the theme.
                                if (!themeNames.Contains(theme.FolderName.ToLowerInvariant()))
                                {
                                    themes.Add(theme);
                                    themeNames.Add(theme.FolderName.ToLowerInvariant());
                                }
                            }
                        }
                    }

                    // Sorted by configured theme name with culture-sensitive comparison.
                    themes.Sort(delegate(Theme x, Theme y) { return x.Configuration.ThemeName.CompareTo(y.Configuration.ThemeName); });
                    if (_isCacheActive && contextLayout == null)
                    {
                        _cacheForAllThemes.Clear();
                        _cacheForAllThemes.AddRange(themes);
                    }
                }

                return themes;
            }
        }

        /// <summary>
        /// Gets the theme by folder name. If a theme cannot be resolved a <c>null</c>
        /// reference will be returned.
        /// </summary>
        /// <param name="themeFolderName">Name of the theme folder.</param>
        /// <param name="contextLayout">The contextual layout in which search should begin. <c>Null</c> if searched should be perform from host context.</param>
        /// <returns>The theme or <c>null</c> if not found.</returns>
        public Theme GetThemeByFolderName(string themeFolderName, Layout contextLayout)
        {
            // A null or empty name returns null without touching the file system.
            if (string.IsNullOrEmpty(themeFolderName))
            {
                return null;
            }

            List<DirectoryInfo> themesFolders = new List<DirectoryInfo>(_host.ThemesFolders);
            if (contextLayout != null)
            {
                themesFolders.Insert(0, contextLayout.LocalThemesFolder);
            }

            // This lookup bypasses the cache. The first search folder that contains the named
            // subfolder wins, with the layout folder searched first.
            foreach (DirectoryInfo tmpFolder in themesFolders)
            {
                DirectoryInfo themeFolder = new DirectoryInfo(PathHelper.Combine(tmpFolder.FullName, themeFolderName));
                if (themeFolder.Exists)
                {
                    Theme theme = new Theme(_host, themeFolder);
                    return theme;
                }
            }
            return null;
        }

        #endregion Public methods

        #region IActivatableCache implementation

        DataCacheManagerStatusInformation StatusInformation
        {
            get { return null; }
        }

        bool IActivatableCache.IsCacheActive
        {
            get { return _isCacheActive; }
            // The lock is taken only on an actual change of value.
            set
            {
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
                _cacheForAllThemes.Clear();
            }
        }

        #endregion IActivatableCache implementation

        #region IDataCacheManagerNotification implementation

        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // On the first notification _lastScavengeTime is MinValue, so the cache is always
            // cleared then. For example, with the last clear at 10:00, a notification at 11:30
            // does nothing and one at 12:05 clears the cache.
            DateTime scavenged = _lastScavengeTime + ScavengeDelta;
            DateTime now = DateTime.Now;
            if (scavenged < now)
            {
                ((IActivatableCache) this).ClearCache();
                _lastScavengeTime = now;
                _scavengeCount++;
            }
        }
        #endregion IDataCacheManagerNotification implementation

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            doDispose();
            GC.SuppressFinalize(this);
        }

        private void doDispose()
        {
            AppCacheManager.SafeUnregisterCache(_host, this);
        }

        #endregion IDisposable Members
    }
}
