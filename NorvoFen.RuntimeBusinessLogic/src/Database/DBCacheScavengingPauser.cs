/*
 * Pauses cache scavenging for the lifetime of a using block and restores it on disposal. The
 * constructor stops scavenging if the cache manager is active. If asked, it also closes pooled
 * connections similar to the project's connection string. Disposal reopens those connections,
 * reloads the project from its base folder, then restarts scavenging. When enable is false,
 * neither the constructor nor disposal does anything.
 */
using System;
using System.Collections.Generic;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Database
{
	public class DBCacheScavengingPauser : IDisposable
	{
		private readonly bool _active;
		private readonly DataCacheManager _cacheManager;
		private readonly bool _closeWebProject;
		private readonly List<SmartConnectionString> _connectionStringsToOpen;
		private readonly bool _enable;
		private readonly WebProject _project;

		public DBCacheScavengingPauser(
			bool enable,
			DataCacheManager cacheManager,
			WebProject project,
			bool closeWebProject = false)
		{
			_enable = enable;

			if (_enable)
			{
				_cacheManager = cacheManager;
				_project = project;
				_closeWebProject = closeWebProject;

				// Captured once, so disposal restarts scavenging only when this instance stopped
				// it; a null manager counts as inactive.
				_active = cacheManager?.IsActive ?? false;

				if (_cacheManager != null && _active)
				{
					LogAndTraceHelper.LogInfo("Stoping scavenging.");
					_cacheManager.StopScavenge();
					LogAndTraceHelper.LogInfo($"Stopped scavenging. Is scavenge running = {_cacheManager.IsScavengeRunning}.");
				}
				else
				{
					LogAndTraceHelper.LogInfo("Not stoping scavenging because not active.");
				}

				if (_project != null && closeWebProject)
				{
					_connectionStringsToOpen = new List<SmartConnectionString>();

					SmartConnectionString conString = _project.DatabaseInformation?.ConnectionString;

					ConnectionPoolGuardingSqlCeConnection.CloseAllSimilar(conString);

					// Kept so that disposal reopens exactly the connections closed here.
					_connectionStringsToOpen.Add(conString);
				}
			}
		}

		void IDisposable.Dispose()
		{
			// Finalization is suppressed so doDispose runs only once after an explicit Dispose;
			// without that call the finalizer runs it instead.
			GC.SuppressFinalize(this);

			doDispose();
		}

		~DBCacheScavengingPauser()
		{
			doDispose();
		}

		private void doDispose()
		{
			if (_enable)
			{
				// Connections are reopened before the project reloads from its base folder.
				if (_project != null && _closeWebProject)
				{
					foreach (SmartConnectionString connString in _connectionStringsToOpen)
					{
						ConnectionPoolGuardingSqlCeConnection.OpenAllSimilar(connString);
					}

					_project.Load(new ZspFileOrDirectoryInfo(_project.SettingsGeneral.BaseFolder.FullName));
				}

				if (_cacheManager != null && _active)
				{
					LogAndTraceHelper.LogInfo("Starting scavenging.");
					_cacheManager.StartScavenge();
					LogAndTraceHelper.LogInfo($"Started scavenging. Is scavenge running = {_cacheManager.IsScavengeRunning}.");
				}
				else
				{
					LogAndTraceHelper.LogInfo("Not starting scavenging because not active.");
				}
			}
		}
	}
}
