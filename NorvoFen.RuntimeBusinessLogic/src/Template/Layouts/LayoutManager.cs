using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Data.Caching;


namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
    #region LayoutManager
    /// <summary>
    /// Keeps an in-memory layout cache that the host's app cache manager can switch on or off and
    /// clear. The instance registers itself on construction and unregisters on dispose or
    /// finalization.
    /// </summary>
    public class LayoutManager : IActivatableCache, IDataCacheManagerNotification, IDisposable
    {
        // Host
        private readonly IRuntimeBusinessLogicHost _host;


        #region Cache members variables

        /// <summary>
        /// Guarded by _cacheLock. ClearCache empties it, and nothing shown here ever adds to it.
        /// </summary>
        private readonly List<Layout> _cacheForAllLayouts = new List<Layout>();

        private readonly object _cacheLock = new object();
        
        /// <summary>
        /// Starts out true. The IsCacheActive setter changes it only when the new value differs.
        /// </summary>
        private bool _isCacheActive = true;

        /// <summary>
        /// MinValue means the first OnScavenged call always clears the cache.
        /// </summary>
        private DateTime _lastScavengeTime = DateTime.MinValue;

        // Time interval (two hours) in which the scavenger is executed
        private static readonly TimeSpan ScavengeDelta = new TimeSpan(2, 0, 0);

        #endregion


        #region Constructors

        /// <summary>
        /// Creates an instance of the layout manager class.
        /// </summary>
        /// <param name="host">The layout manager caches layouts in memory and requires
        /// the application host to register to the AppCacheManager. For this registration
        /// we need the host object</param>
        public LayoutManager(IRuntimeBusinessLogicHost host)
        {
            // Must be set before registration, because SafeRegisterCache and SafeUnregisterCache
            // both receive _host.
            _host = host;
            
            #region Update cache

            (this as IActivatableCache).IsCacheActive = (this as IActivatableCache).IsCacheActive;

            #endregion

            // Register cache at app cache manager
            AppCacheManager.SafeRegisterCache(_host, this);
        }

        #endregion


        #region Events

        public event EventHandler<ResolveEditorTypeEventArgs> ResolveEditorType;

        /// <summary>
        /// Raises ResolveEditorType and throws if no handler is attached. Callers must subscribe
        /// before anything asks for an editor type.
        /// </summary>
        internal void DoResolveEditorType(ResolveEditorTypeEventArgs args)
        {
            if (ResolveEditorType == null)
                throw new NullReferenceException("ResolveEditorType");

            ResolveEditorType(this, args);
        }
        
        #endregion


        #region IActivatableCache

        /// <summary>
        /// Gets or sets a value indicating whether caching is activated or not.
        /// </summary>
        bool IActivatableCache.IsCacheActive
        {
            get
            {
                return _isCacheActive;
            }
            set
            {
                // Takes the lock only when the value actually changes. Assigning the current
                // value, as the constructor does, does nothing.
                if (value != _isCacheActive)
                {
                    lock (_cacheLock)
                    {
                        // Activate/deactivate caching
                        _isCacheActive = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// Clears the in-memory cache.
        /// </summary>
        void IActivatableCache.ClearCache()
        {
            lock (_cacheLock)
            {
                _cacheForAllLayouts.Clear();
            }
        }

        #endregion


        #region IDataCacheManagerNotification

        /// <summary>
        /// Invalidation is ignored. The cache is emptied only by ClearCache and by OnScavenged.
        /// </summary>
        void IDataCacheManagerNotification.OnInvalidatedData(object sender,
            InvalidatedDataEventArgs args)
        {
            // Do nothing here
        }

        /// <summary>
        /// Scavenges more than two hours apart clear the cache. Example: after a clear at 10:00, a
        /// scavenge at 11:30 is skipped and one at 12:01 clears again. _lastScavengeTime is read
        /// and written outside _cacheLock.
        /// </summary>
        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // Clear data cache manager only once per scavenge interval
            if ((_lastScavengeTime + ScavengeDelta) < DateTime.Now)
            {
                // Trigger an in-memory cache refresh if any exist in memory
                (this as IActivatableCache).ClearCache();

                // Update last scavenge time
                _lastScavengeTime = DateTime.Now;
            }
        }

        #endregion


        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // Finalization is suppressed after unregistering, so the unregistration does not run a
            // second time from the finalizer.
            doDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Fallback for instances that are never disposed. It unregisters the cache when the object
        /// is collected.
        /// </summary>
        ~LayoutManager()
        {
            doDispose();
        }

        private void doDispose()
        {
            // Unregister cache from app cache manager
            AppCacheManager.SafeUnregisterCache(_host, this);
        }

        #endregion




        #region Public methods

        /// <summary>
        /// Gets a value indicating whether a layout already exists in this layout manager.
        /// </summary>
        /// <param name="name">The name of the layout to lookup.</param>
        /// <returns>True if the layout already exists, else false.</returns>
        public bool ExistsLayoutWithName(string name)
        {
            // Reads every layout header fresh on each call instead of using _cacheForAllLayouts.
            var layouts = new LayoutHeaderInformationController(_host).
                GetAllLayoutHeaders();

            if (layouts == null)
            {
                // No layouts found at all
                return false;
            }

            // A name matches if it equals either the display name or the folder name, ignoring
            // case. Example: "Blue" matches a layout whose folder is "blue".
            return layouts.
                Cast<ILayout>().Any(layout => 
                    (string.Compare(name, layout.LayoutName,
                    StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(name, layout.LayoutFolderName,
                    StringComparison.OrdinalIgnoreCase) == 0)
                );
        }

        /// <summary>
        /// Gets the <see cref="Layout"/> instance having the specified layout folder name.
        /// </summary>
        /// <param name="layoutFolderName">The folder name of the instance to
        /// retrieve.</param>
        /// <param name="additionalFoldersPath">If not <b>null</b> then the folder being set
        /// with this parameter gets searched during lookup BEFORE the typical layout containers
        /// are checked/lookup. I.e. layouts from this folder are given higher priority 
        /// (checked first).</param>
        /// <param name="throwIfNotFound">If set to <b>true</b> and the requested instance
        /// has not been found, a <see cref="LayoutNotFoundException"/> exception is raised.
        /// I.e. if the instance does not exist.</param>
        /// <exception cref="LayoutNotFoundException">Exception raised if the requested
        /// instance has not been found and the <paramref name="throwIfNotFound"/> parameter
        /// is set to <b>true</b>.</exception>
        /// <returns>The associated <see cref="Layout"/> instance.</returns>
        public Layout GetLayoutByFolderName(string layoutFolderName,
            ZlpDirectoryInfo additionalFoldersPath, bool throwIfNotFound = true)
        {
            // A null or empty name is treated as not found. When throwing, the exception carries
            // an empty name.
            if (string.IsNullOrEmpty(layoutFolderName))
            {
                if (throwIfNotFound)
                {
                    throw new LayoutNotFoundException(string.Empty);
                }
                else
                {
                    return null;
                }
            }

            // Add layouts folder
            var checkPaths = new List<ZlpDirectoryInfo> { _host.LayoutsFolder };

            // Add additional folder if specified
            if (additionalFoldersPath != null)
            {
                // Search this folder first before checking the layouts folders
                checkPaths.Insert(0, additionalFoldersPath);
            }

            // Walk paths
            foreach (var checkPath in checkPaths)
            {
                // Each candidate is the search root joined with the folder name. The first root
                // that contains an existing folder wins, so the additional folder takes precedence
                // over the host's LayoutsFolder.
                var layoutFolder = new ZlpDirectoryInfo(
                    ZlpPathHelper.Combine(checkPath.FullName, layoutFolderName));

                if (layoutFolder.Exists)
                {
                    // A new Layout is built on every call. Nothing is cached.
                    Layout layout = new Layout(_host, layoutFolder);

                    return layout;
                }
            }

            // Exception or return null
            if (throwIfNotFound)
            {
                throw new LayoutNotFoundException(layoutFolderName);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Layout"/> instance having 
        /// the specified layout folder name exists or not.
        /// </summary>
        /// <param name="layoutFolderName">The folder name of the instance to
        /// check.</param>
        /// <param name="additionalFoldersPath">If not <b>null</b> then the folder being set
        /// with this parameter gets searched during lookup BEFORE the typical layout containers
        /// are checked/lookup. I.e. layouts from this folder are given higher priority 
        /// (checked first).</param>
        /// <returns>True if the requested layout exists, else false.</returns>
        public bool ExistsLayoutByFolderName(string layoutFolderName,
            ZlpDirectoryInfo additionalFoldersPath)
        {
             // Uses the same search order as GetLayoutByFolderName, so the two always agree on
             // whether a layout exists.
             if (string.IsNullOrEmpty(layoutFolderName)) return false;

            // Add layouts folder
            var checkPaths = new List<ZlpDirectoryInfo>
            {
                _host.LayoutsFolder
            };

            // Add additional folder if specified
            if (additionalFoldersPath != null)
            {
                // Search this folder first before checking the layouts folders
                checkPaths.Insert(0, additionalFoldersPath);
            }

            // Walk paths
            return checkPaths.Select(
                layoutsFolder => new ZlpDirectoryInfo(
                    ZlpPathHelper.Combine(layoutsFolder.FullName, layoutFolderName))).
                Any(layoutFolderPath => layoutFolderPath.Exists);
        }

        /// <summary>
        /// Gets the physical folder path of the <see cref="Layout"/> instance having 
        /// the specified layout folder name, if it exists.
        /// </summary>
        /// <seealso cref="GetLayoutByFolderName"/>
        /// <param name="layoutFolderName">The folder name of the instance to
        /// check.</param>
        /// <param name="additionalFoldersPath">If not <b>null</b> then the folder being set
        /// with this parameter gets searched during lookup BEFORE the typical layout containers
        /// are checked/lookup. I.e. layouts from this folder are given higher priority 
        /// (checked first).</param>
        /// <returns>The full path of the layout folder, or <b>null</b> if the requested
        /// layout does not exist.</returns>
        public string GetLayoutFolderPathByFolderName(string layoutFolderName,
            ZlpDirectoryInfo additionalFoldersPath)
        {
            // Returns the folder's full path without building a Layout. The search order matches
            // GetLayoutByFolderName.
            if (string.IsNullOrEmpty(layoutFolderName)) return null;

            // Add layouts folder
            var checkPaths = new List<ZlpDirectoryInfo>
            {
                _host.LayoutsFolder
            };

            // Add additional folder if specified
            if (additionalFoldersPath != null)
            {
                // Search this folder first before checking the layouts folders
                checkPaths.Insert(0, additionalFoldersPath);
            }

            // Walk paths
            foreach (ZlpDirectoryInfo checkPath in checkPaths)
            {
                var layoutFolder = new ZlpDirectoryInfo(
                    ZlpPathHelper.Combine(checkPath.FullName, layoutFolderName));

                if (layoutFolder.Exists)
                {
                    string path = layoutFolder.FullName;

                    return path;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the input array unchanged. maxCount is not used.
        /// </summary>
        internal static ILayout[] MarkIfSelectable(ILayout[] layouts, int maxCount)
        {
            return layouts;
        }

        #endregion
    }

    #endregion
}
