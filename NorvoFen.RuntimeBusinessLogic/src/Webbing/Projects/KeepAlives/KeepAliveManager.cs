/*
 * Records and prunes per-window rows in the KeepAlive table of the project's database.
 * WantUseKeepAlives merges the project's read-only mode, the user-management setting, the load
 * state, IsKeepAliveActive and quick-load into one gate, which both public methods check first.
 * ProcessKeepAlive throttles writes with an in-memory timestamp and upserts the row for the
 * current user, machine and active window handle. CleanupKeepAlive deletes rows dated before
 * today, then deletes this machine's rows whose window no longer exists.
 */
using Ralvenor.VoyagerLibrary.Data.Base;
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Locking;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Data.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.KeepAlives;

public class KeepAliveManager
{
	private WebProject _project;

	/// <summary>
	/// Fixed to 60 seconds in the constructor and used only by the throttle in ProcessKeepAlive.
	/// </summary>
	private readonly TimeSpan _keepAliveInterval;

	/// <summary>
	/// Starts at DateTime.MinValue, so the first allowed ProcessKeepAlive call always writes a row.
	/// </summary>
	private DateTime _lastKeepAlive;

	public TimeSpan KeepAliveInterval => _keepAliveInterval;

	/// <summary>
	///     Just the currently active and in property <see cref="T:NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProjectReadOnlyMode" /> configured value.
	///     WARNING: A true value does not indicate that keep alives will be performed really.
	///     I.e. cannot be used in a NON-thread-safe manner to indicate whether the keep alive processing is done right now.
	///     Instead use the needed combined property <see cref="P:NorvoFen.RuntimeBusinessLogic.Webbing.Projects.KeepAlives.KeepAliveManager.WantUseKeepAlives" />.
	/// </summary>
	public bool IsKeepAliveActive { private get; set; }

	/// <summary>
	/// True only when the project exists, is writable, has general settings with user management
	/// enabled, is loaded, is not a quick load, and IsKeepAliveActive is set.
	/// </summary>
	public bool WantUseKeepAlives
	{
		get
		{
			WebProject webProject = _project;
			if (webProject != null && webProject.ReadOnlyMode == ReadOnlyMode.Writable)
			{
				WebProjectSettingsGeneral settingsGeneral = webProject.SettingsGeneral;
				if (settingsGeneral != null && !settingsGeneral.UserManagementDisabled && webProject.IsLoaded && IsKeepAliveActive && !_project.IsQuickLoad)
				{
					return true;
				}
			}
			return false;
		}
	}

	public KeepAliveManager(WebProject project)
	{
		_project = project;
		_keepAliveInterval = TimeSpan.FromSeconds(60.0);
		_lastKeepAlive = DateTime.MinValue;
		IsKeepAliveActive = true;
	}

	/// <summary>
	/// Log in KeepAlive-Eintrag für den Produktionsbetrieb einführen.
	/// </summary>
	public void ProcessKeepAlive()
	{
		if (_project.ReadOnlyMode != ReadOnlyMode.Writable || !WantUseKeepAlives)
		{
			return;
		}
		DateTime now = DateTime.Now;
		// Strictly greater than: with the last write at 10:00:00, a call at 10:00:45 or at exactly
		// 10:01:00 is skipped, and a call at 10:01:01 writes.
		if (now - _lastKeepAlive > _keepAliveInterval)
		{
			// The timestamp is set before the database write, so a write that throws is not
			// retried until the next interval has passed.
			_lastKeepAlive = now;
			// If DataQuerier is null, the updater is null and every later ?. call is skipped;
			// using accepts a null resource.
			using (IAdoNetUpdater dataUpdater = _project.DataQuerier?.CreateUpdater())
			{
				// The query selects the row keyed by user, machine and window handle. Single
				// quotes in the user name are doubled so the name stays inside its SQL string
				// literal.
				dataUpdater?.Open(new DataCacheInformation("KeepAlive"), "SELECT * \r\nFROM [KeepAlive] WHERE \r\n[User]='" + _project.SettingsGeneral.CurrentUserSamName?.Replace("'", "''") + "' AND \r\n[Computer]='" + Environment.MachineName + "' AND \r\n[MainWindowHandle]=" + _project.LockManager.ActiveFormWindowHandle);
				DataRow dataRow = dataUpdater?.CheckGetOrAddNewRow();
				if (dataRow != null)
				{
					// All four columns are written on the returned row, so the key columns match
					// the query filter and LastDate advances to now.
					dataRow["User"] = DBHelper.WriteField(_project.SettingsGeneral.CurrentUserSamName);
					dataRow["Computer"] = DBHelper.WriteField(Environment.MachineName);
					dataRow["MainWindowHandle"] = DBHelper.WriteField(_project.LockManager.ActiveFormWindowHandle);
					dataRow["LastDate"] = DBHelper.WriteField(now);
				}
				dataUpdater?.Update();
			}
		}
	}

	/// <summary>
	/// Cleanup von alten Log-In's.
	/// </summary>
	public void CleanupKeepAlive()
	{
		if (_project.ReadOnlyMode != ReadOnlyMode.Writable || !WantUseKeepAlives)
		{
			return;
		}
		// FormatDateOnly drops the time of day, so this removes every row last touched before
		// today, on any machine.
		_project.DataQuerier?.ExecuteNonQuery("DELETE FROM [KeepAlive] \r\nWHERE [LastDate] < " + _project.DataQuerier.FormatDateOnly(DateTime.Now), new DataCacheInformation(DataCacheUsage.None, "KeepAlive"));
		DataTable dataTable = _project.DataQuerier?.ExecuteTable("SELECT *\r\nFROM [KeepAlive] \r\nWHERE [Computer]=@Machine", _project.DataQuerier.CreateParameterCollection(_project.DataQuerier.CreateParameter("@Machine", Environment.MachineName)), new DataCacheInformation(DataCacheUsage.None, "KeepAlive"));
		if (dataTable == null)
		{
			return;
		}
		// Collects the IDs of this machine's rows whose window handle no longer points to an
		// existing window. For example, stale IDs 4 and 9 produce the list "4,9".
		string idList = string.Empty;
		int staleCount = 0;
		foreach (DataRow row in dataTable.Rows)
		{
			DBHelper.ReadField(out int windowHandle, row["MainWindowHandle"]);
			DBHelper.ReadField(out int id, row["ID"]);
			if (!WebLockManager.IsExistingWindow(windowHandle))
			{
				staleCount++;
				if (idList.Length > 0)
				{
					idList += ",";
				}
				idList += Convert.ToString(id);
			}
		}
		// The DELETE runs only when at least one ID was found, because an empty list would produce
		// "IN ()", which is invalid SQL.
		if (staleCount > 0)
		{
			string sql = "DELETE FROM [KeepAlive] WHERE [ID] IN (" + idList + ")";
			_project.DataQuerier?.ExecuteNonQuery(sql, new DataCacheInformation(DataCacheUsage.None, "KeepAlive"));
		}
	}
}
