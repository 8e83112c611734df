/*
 * Pauses background database cache scavenging and host idle processing for the lifetime of an
 * instance, so it is meant to wrap an operation in a using block. When enabled, the constructor
 * takes the template sync lock if a web project is given, saves and overrides host flags, and
 * stops scavenging if the cache manager is active. It can also close pooled connections that match
 * the web project's database and its widgets project's database. Disposal or finalization runs the
 * reverse: it reopens those connections, restores the reload flag, reloads the project, restarts
 * scavenging, restores idle processing and releases the lock.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Helper
{
    /// <summary>
    ///     A <see langword="class" /> that helps temporarily pause background database cache scavenging while a certain
    ///     operation is performed.
    /// </summary>
    public class DBCacheScavengingPauser : IDisposable
    {
        /// <summary>
        /// Whether the cache manager was active at construction. It decides both whether scavenging
        /// is stopped now and whether it is restarted on disposal, so a cache that was inactive is
        /// never started here.
        /// </summary>
        private readonly bool _active;
        private readonly DataCacheManager _cacheManager;
        private readonly bool _closeWebProject;
        /// <summary>
        /// Connection strings closed by the constructor: the project's own, plus the widgets
        /// project's for a non-widget project that has one, so one or two entries.
        /// </summary>
        private readonly List<Ralvenor.VoyagerLibrary.Data.SmartConnectionString> _connectionStringsToOpen;
        /// <summary>
        /// When false, every other field keeps its default and disposal does nothing, including no
        /// lock release.
        /// </summary>
        private readonly bool _enable;
        private readonly IRuntimeBusinessLogicHost _host;
        /// <summary>
        /// The host's PauseAllIdleProcessing value before construction. It is written back rather
        /// than cleared, so a nested pauser leaves the outer one's pause in place.
        /// </summary>
        private readonly bool _idlePaused;
        /// <summary>
        /// Previous ReloadWebProjectOnFolderPathChange value. It is captured and restored only on
        /// the path that closes connections.
        /// </summary>
        private readonly bool _reloadFlag;
        private readonly WebProject _webProject;

        /// <summary>
        ///     Initialize a new instance of class <see cref="DBCacheScavengingPauser" />, if parameter
        ///     <paramref name="enable" /> is <see langword="true" />.
        /// </summary>
        /// <param name="enable">
        ///     <see langword="true" /> if this instance of class
        ///     <see cref="DBCacheScavengingPauser" /> should do its job.
        /// </param>
        /// <param name="host">
        ///     The <see cref="IRuntimeBusinessLogicHost" />.
        /// </param>
        /// <param name="cacheManager">
        ///     The database cache.
        /// </param>
        /// <param name="webProject">
        ///     The web project.
        /// </param>
        /// <param name="closeWebProject">
        ///     Whether or not to close the db connection on the web project
        ///     before proceeding.
        /// </param>
        public DBCacheScavengingPauser(bool enable, IRuntimeBusinessLogicHost host, DataCacheManager cacheManager, WebProject webProject, bool closeWebProject)
        {
            if (enable && webProject != null)
            {
                // Taken before any state changes and held until disposal on the same thread.
                // Monitor locks are re-entrant for the owning thread, so nested pausers on one
                // thread do not block each other.
                System.Threading.Monitor.Enter(TemplateProject.TemplateSyncAccessLock);
            }

            _enable = enable;
            
            if (_enable)
            {
                _host = host;
                _cacheManager = cacheManager;
                _webProject = webProject;
                _closeWebProject = closeWebProject;

                // Save the current value first so disposal can restore it, then pause idle
                // processing for the duration.
                _idlePaused = host.PauseAllIdleProcessing;
                host.PauseAllIdleProcessing = true;

                _active = _cacheManager.IsActive;

                if (_active)
                {
                    LogCentral.Current.LogInfo("Stoping scavenging.");
                    _cacheManager.StopScavenge();
                    LogCentral.Current.LogInfo(string.Format("Stopped scavenging. Is scavenge running = {0}.", _cacheManager.IsScavengeRunning));
                }
                else
                {
                    LogCentral.Current.LogInfo("Not stoping scavenging because not active.");
                }
                
                if (_webProject != null && _closeWebProject)
                {
                    // Reloading on folder-path changes is switched off while the connections are
                    // closed. Disposal restores the flag and then reloads the project explicitly.
                    _reloadFlag = _host.ReloadWebProjectOnFolderPathChange;
                    _host.ReloadWebProjectOnFolderPathChange = false;
                    _connectionStringsToOpen = new List<Ralvenor.VoyagerLibrary.Data.SmartConnectionString>();

                    Ralvenor.VoyagerLibrary.Data.SmartConnectionString connString = _webProject.DatabaseInformation.ConnectionString;
                    ConnectionPoolGuardingAccessMdbConnection.CloseAllSimilar(connString);
                    _connectionStringsToOpen.Add(connString);

                    // A widget project has no widgets project of its own, so only a regular
                    // project also closes its widgets project's connections.
                    if (!_webProject.IsWidgetWebProject)
                    {
                        WebProject widgetProject = _webProject.WidgetsWebProject;
                        if (widgetProject != null)
                        {
                            connString = widgetProject.DatabaseInformation.ConnectionString;
                            ConnectionPoolGuardingAccessMdbConnection.CloseAllSimilar(connString);
                            _connectionStringsToOpen.Add(connString);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Explicit implementation, so Dispose is reachable only through IDisposable, for example a
        /// using statement. The finalizer is suppressed first so it does not repeat the cleanup
        /// after an explicit dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
            doDispose();
        }

        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~DBCacheScavengingPauser()
        {
            doDispose();
        }

        private void doDispose()
        {
            if (_enable)
            {
                try
                {
                    // Connections are reopened and the reload flag is restored before the project
                    // is reloaded from its base folder.
                    if (_webProject != null && _closeWebProject)
                    {
                        foreach (Ralvenor.VoyagerLibrary.Data.SmartConnectionString connString in _connectionStringsToOpen)
                        {
                            ConnectionPoolGuardingAccessMdbConnection.OpenAllSimilar(connString);
                        }
                        _host.ReloadWebProjectOnFolderPathChange = _reloadFlag;
                        _webProject.Load(new ZlpFileOrDirectoryInfo(_webProject.SettingsGeneral.BaseFolder));
                    }

                    if (_active)
                    {
                        LogCentral.Current.LogInfo("Starting scavenging.");
                        _cacheManager.StartScavenge();
                        LogCentral.Current.LogInfo(string.Format("Started scavenging. Is scavenge running = {0}.", _cacheManager.IsScavengeRunning));
                    }
                    else
                    {
                        LogCentral.Current.LogInfo("Not starting scavenging because not active.");
                    }
                }
                finally
                {
                    // Runs in finally so idle processing and the lock are restored even if
                    // reopening, reloading or restarting scavenging throws.
                    _host.PauseAllIdleProcessing = _idlePaused;

                    // Only the thread that holds the lock can release it, which the finalizer thread does not.
                    if (_webProject != null && System.Threading.Monitor.IsEntered(TemplateProject.TemplateSyncAccessLock))
                    {
                        System.Threading.Monitor.Exit(TemplateProject.TemplateSyncAccessLock);
                    }
                }
            }
        }
    }
}
