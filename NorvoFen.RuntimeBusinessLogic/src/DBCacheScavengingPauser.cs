using System;
using System.Collections.Generic;
using System.Threading;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic
	{
	/// <summary>
	/// DB cache scavenging pauser. It disables scavenging
	/// and disables access to the cache when reloading the
	/// web project. Scavengung will be reenabled after
	/// object dispose.
	/// </summary>
	public class DBCacheScavengingPauser : IDisposable
		{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly DataCacheManager _cacheManager;
		private readonly WebProject _webProject;
		private readonly bool _idlePaused;
		private readonly bool _reloadFlag;
		private readonly bool _closeWebProject;

		private readonly List<SmartConnectionString> _connectionStringsToOpen;

		private readonly bool _active;

		/// <summary>
		/// The constructor disables the background scavenging. This is a
		/// thread safe method.
		/// </summary>
		/// <param name="host">this</param>
		/// <param name="cacheManager">The DB cache manager.</param>
		/// <param name="webProject">The web project. If this is 'null', nothing
		/// is reloaded. Otherwise the DB files are closed, the web project is reloaded and
		/// the DB files are reopened.</param>
		/// <param name="closeWebProject">Closes and reloads the webproject.</param>
		public DBCacheScavengingPauser(IRuntimeBusinessLogicHost host, DataCacheManager cacheManager,
			WebProject webProject, bool closeWebProject)
			{
			// The template lock is taken only when a project is given; dispose releases it under
			// the same condition, so the two must match.
			if (webProject != null)
				{
				Monitor.Enter(TemplateProject.TemplateSyncAccessLock);
				}

			_host = host;
			_cacheManager = cacheManager;
			_webProject = webProject;
			_closeWebProject = closeWebProject;
			// The earlier pause state is saved so nested pausers restore it instead of switching
			// idle work back on.
			_idlePaused = host.PauseAllIdleProcessing;
			host.PauseAllIdleProcessing = true;

			// Store if active and disable.
			_active = _cacheManager.IsActive;
			if (_active)
				{
				LogCentral.Current.LogInfo("Stoping scavenging.");
				_cacheManager.StopScavenge();
				LogCentral.Current.LogInfo(string.Format("Stopped scavenging. Is scavenge running = {0}.",
					_cacheManager.IsScavengeRunning));
				}
			else
				{
				LogCentral.Current.LogInfo("Not stoping scavenging because not active.");
				}

			// Reload the webproject if asked so.
			if (_webProject != null && _closeWebProject)
				{
				// Folder-path-change reloads are turned off while the database files are closed,
				// so no reload fires in that window.
				_reloadFlag = host.ReloadWebProjectOnFolderPathChange;
				host.ReloadWebProjectOnFolderPathChange = false;

				// Remember the connection strings we have to open again on dispose.
				_connectionStringsToOpen = new List<SmartConnectionString>();
				
				// Close the DB files.
				SmartConnectionString myConnectionString = _webProject.DatabaseInformation.ConnectionString;
				// All pooled connections to the project database are closed so the files can be
				// reloaded, and they are noted for reopening.
				ConnectionPoolGuardingAccessMdbConnection.CloseAllSimilar(myConnectionString);
				_connectionStringsToOpen.Add(myConnectionString);
				// A widget project has no separate widgets database to close.
				if (_webProject.IsWidgetWebProject == false)
					{
					WebProject myWidgetsWebProject = _webProject.WidgetsWebProject;
					if (myWidgetsWebProject != null)
						{
						myConnectionString = myWidgetsWebProject.DatabaseInformation.ConnectionString;
						ConnectionPoolGuardingAccessMdbConnection.CloseAllSimilar(myConnectionString);
						_connectionStringsToOpen.Add(myConnectionString);
						}
					}
				}
			}

		/// <summary>
		/// The finalizer runs the same restore, so a missed Dispose still restarts scavenging;
		/// the template lock is released only by the thread that holds it.
		/// </summary>
		~DBCacheScavengingPauser()
			{
			doDispose();
			}

		/// <summary>
		/// The dispose reanables the background scavenging. This is a
		/// thread safe method.
		/// </summary>
		void IDisposable.Dispose()
			{
			// Finalization is suppressed first so the restore cannot run twice.
			System.GC.SuppressFinalize(this);
			doDispose();
			}

		private void doDispose()
			{
			try
			{
			// Reload the web project.
			if (_webProject != null && _closeWebProject)
				{
				// Reopen all DB files.
				foreach (SmartConnectionString connectionString in _connectionStringsToOpen)
					{
					// Databases are reopened before the project reloads, because the reload reads
					// from them.
					ConnectionPoolGuardingAccessMdbConnection.OpenAllSimilar(connectionString);
					}
				_host.ReloadWebProjectOnFolderPathChange = _reloadFlag;
				_webProject.Load(new FileOrDirectoryInfo(_webProject.SettingsGeneral.BaseFolder));
				}

			// Reactivate scavenging if it was active.
			if (_active)
				{
				LogCentral.Current.LogInfo("Starting scavenging.");
				_cacheManager.StartScavenge();
				LogCentral.Current.LogInfo(string.Format("Started scavenging. Is scavenge running = {0}.",
					_cacheManager.IsScavengeRunning));
				}
			else
				{
				LogCentral.Current.LogInfo("Not starting scavenging because not active.");
				}
			}
			finally
			{

			// The pause state is restored only after the reload, so idle work stays paused during
			// it.
			_host.PauseAllIdleProcessing = _idlePaused;
			if (_webProject != null && Monitor.IsEntered(TemplateProject.TemplateSyncAccessLock))
				{
				Monitor.Exit(TemplateProject.TemplateSyncAccessLock);
				}
			}
			}
		}
	}
