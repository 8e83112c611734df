/*
 * Pauses background work for the lifetime of an instance, used with a using block. When enabled,
 * the constructor takes the template sync lock if a project is given, pauses host idle processing,
 * stops cache scavenging if the cache manager is active, and, if closeWebProject is set, closes
 * pooled connections similar to the project's database and its widgets project's database.
 * doDispose undoes these steps: it reopens the closed connections, restores the reload flag,
 * reloads the project from its base folder, restarts scavenging, restores the idle flag and
 * releases the lock. A failing constructor runs doDispose itself before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Helper
{
	public class DBCacheScavengingPauser : IDisposable
	{
		#region Fields

			/// <summary>
			/// IsActive read at construction; scavenging is stopped here and restarted in doDispose
			/// only when this is true.
			/// </summary>
			private readonly bool _active;
			private readonly DataCacheManager _cacheManager;
			private readonly bool _closeWebProject;
			private readonly List<SmartConnectionString> _connectionStringsToOpen;
			private readonly bool _enable;
			private readonly IRuntimeBusinessLogicHost _host;
			/// <summary>
			/// Host's previous PauseAllIdleProcessing value, restored on dispose so an outer pause
			/// is kept when instances are nested.
			/// </summary>
			private readonly bool _idlePaused;
			private readonly bool _reloadFlag;
			private readonly WebProject _webProject;

		#endregion Fields 

		#region Constructors 

			public DBCacheScavengingPauser(bool enable, IRuntimeBusinessLogicHost host, DataCacheManager cacheManager, WebProject webProject, bool closeWebProject)
			{
				// The lock is taken under the same condition doDispose uses to release it, because
				// _webProject is assigned only when enabled.
				if (enable && webProject != null) {
					Monitor.Enter(TemplateProject.TemplateSyncAccessLock);
				}
				try {
				_enable	=enable;
				if (_enable) {
					_host			= host;
					_cacheManager	= cacheManager;
					_webProject		= webProject;
					_closeWebProject= closeWebProject;

					_idlePaused			= host.PauseAllIdleProcessing;
					host.PauseAllIdleProcessing	= true;

					_active	= _cacheManager.IsActive;
					if (_active) {
						LogCentral.Current.LogInfo("Stoping scavenging.");
						_cacheManager.StopScavenge();
						LogCentral.Current.LogInfo(string.Format("Stopped scavenging. Is scavenge running = {0}.", _cacheManager.IsScavengeRunning));
					} else {
						LogCentral.Current.LogInfo("Not stoping scavenging because not active.");
					}

					// Folder-path reloads are turned off while connections are closed; the old
					// value is put back in doDispose.
					if ((_webProject!= null) && _closeWebProject) {
						_reloadFlag	= _host.ReloadWebProjectOnFolderPathChange;
						_host.ReloadWebProjectOnFolderPathChange = false;
						// Records each closed connection string so doDispose reopens exactly
						// these.
						_connectionStringsToOpen = new List<SmartConnectionString>();
						var sc	= _webProject.DatabaseInformation.ConnectionString;
						ConnectionPoolGuardingAccessMdbConnection.CloseAllSimilar(sc);
						_connectionStringsToOpen.Add(sc);
						// A widget project gets no widgets-project lookup; for other projects the
						// widgets project's database is closed too, if one exists.
						if (!_webProject.IsWidgetWebProject) {
							var wwp = _webProject.WidgetsWebProject;
							if (wwp != null) {
								sc	= wwp.DatabaseInformation.ConnectionString;
								ConnectionPoolGuardingAccessMdbConnection.CloseAllSimilar(sc);
								_connectionStringsToOpen.Add(sc);
							}
						}
					}
				}
				} catch {
					// A failing step undoes the ones before it and releases the lock on this thread.
					GC.SuppressFinalize(this);
					doDispose();
					throw;
				}
			}

		#endregion Constructors 

		#region Methods 

			void IDisposable.Dispose()
			{
				GC.SuppressFinalize(this);
				doDispose();
			}

			~DBCacheScavengingPauser()
			{
				doDispose();
			}

			private void doDispose()
			{
				if (_enable) {
					try {
						// The null check covers a constructor that failed before the list was
						// created, so nothing is reopened then.
						if ((_webProject != null) && _closeWebProject && (_connectionStringsToOpen != null)) {
							foreach (var sc in _connectionStringsToOpen) {
								ConnectionPoolGuardingAccessMdbConnection.OpenAllSimilar(sc);
							}
							_host.ReloadWebProjectOnFolderPathChange = _reloadFlag;
							// Reload happens after the connections are reopened and the reload
							// flag is restored.
							_webProject.Load(new ZetaLongPaths.ZlpFileOrDirectoryInfo(_webProject.SettingsGeneral.BaseFolder));
						}
						if (_active) {
							LogCentral.Current.LogInfo("Starting scavenging.");
							_cacheManager.StartScavenge();
							LogCentral.Current.LogInfo(string.Format("Started scavenging. Is scavenge running = {0}.", _cacheManager.IsScavengeRunning));
						} else {
							LogCentral.Current.LogInfo("Not starting scavenging because not active.");
						}
					} finally {
						// Runs even if reopening, reloading or restarting scavenging throws, so
						// idle processing and the lock are still handled.
						_host.PauseAllIdleProcessing = _idlePaused;
						// Only the thread that holds the lock can release it, which the finalizer thread does not.
						if (_webProject != null && Monitor.IsEntered(TemplateProject.TemplateSyncAccessLock)) {
							Monitor.Exit(TemplateProject.TemplateSyncAccessLock);
						}
					}
				}
			}

		#endregion Methods 

	}
}
