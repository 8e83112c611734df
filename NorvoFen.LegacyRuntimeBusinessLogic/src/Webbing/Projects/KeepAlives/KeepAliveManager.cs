/*
 * Records in a shared KeepAlive table that this user's main window on this computer is still
 * running, and removes stale entries. ProcessKeepAlive is meant to be called repeatedly; it writes
 * at most once per KeepAliveInterval and identifies a session by user, machine name and the lock
 * manager's active window handle. CleanupKeepAlive deletes rows dated before the querier's
 * date-only form of now, then drops rows from this machine whose window no longer exists. Both do
 * nothing unless WantUseKeepAlives holds.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.KeepAlives
{
    public class KeepAliveManager
    {
        /// <summary>
        /// Win32 check of whether a handle still identifies an existing window; used to find
        /// keep-alive rows whose window is gone.
        /// </summary>
        [DllImport("user32.dll")]
        private extern static bool IsWindow(IntPtr hWnd);

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;

        readonly TimeSpan _keepAliveInterval = TimeSpan.FromSeconds(60);
        public TimeSpan KeepAliveInterval { get { return _keepAliveInterval; } }

        bool _isKeepAliveActive = true;
        public bool IsKeepAliveActive
        {
            get { return _isKeepAliveActive; }
            set { _isKeepAliveActive = value; }
        }
        /// <summary>
        /// Every condition must hold: a writable, loaded, multi-user project that is neither a
        /// widget web nor quick-loaded, a non-null host, and IsKeepAliveActive not switched off.
        /// </summary>
        public bool WantUseKeepAlives
        {
            get
            {
                return !_project.IsReadOnly && _host != null && !_project.SettingsGeneral.IsSingleUserMode
                       && _project.IsLoaded && IsKeepAliveActive && !_project.IsWidgetWebProject && !_project.IsQuickLoad;
            }
        }

        /// <summary>
        /// MinValue makes the first ProcessKeepAlive call always exceed the interval and write a
        /// row.
        /// </summary>
        DateTime _lastKeepAlive = DateTime.MinValue;

        public KeepAliveManager(IRuntimeBusinessLogicHost host, WebProject project)
        {
            this._host = host;
            this._project = project;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal; for example a'b
        /// becomes a''b. Null stays null.
        /// </summary>
        private static string escapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public bool ProcessKeepAlive()
        {
            if (!_project.IsReadOnly && WantUseKeepAlives)
            {
                DateTime now = System.DateTime.Now;
                TimeSpan diff = now - _lastKeepAlive;
                // Strictly greater: with the 60-second interval, a call exactly 60 seconds after
                // the last write returns false, and one at 61 seconds writes.
                if (diff > _keepAliveInterval)
                {
                    // Stamped before the database write, so a failing write still delays the next
                    // attempt by a full interval.
                    _lastKeepAlive = now;
                    using (IAdoNetUpdater updater = _project.DataQuerier.CreateUpdater())
                    {
                        updater.Open(new DataCacheInformation("KeepAlive"), 
                            string.Format(@"SELECT * 
								FROM [KeepAlive] WHERE 
								[User]='{0}' AND 
								[Computer]='{1}' AND 
								[MainWindowHandle]={2}",
                                escapeSqlValue(_project.SettingsGeneral.CurrentUserSamName), escapeSqlValue(Environment.MachineName),
                                _project.LockManager.ActiveFormWindowHandle)
                            );

                        // The key columns are written again along with LastDate, so a newly added
                        // row gets the same user, computer and handle the select filtered on.
                        DataRow row = updater.CheckGetOrAddNewRow();
                        row["User"] = DBHelper.WriteField(_project.SettingsGeneral.CurrentUserSamName);
                        row["Computer"] = DBHelper.WriteField(Environment.MachineName);
                        row["MainWindowHandle"] = DBHelper.WriteField(_project.LockManager.ActiveFormWindowHandle);
                        row["LastDate"] = DBHelper.WriteField(now);

                        updater.Update(IdentityControl.Zero);

                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public void CleanupKeepAlive()
        {
            if (!_project.IsReadOnly && WantUseKeepAlives)
            {
                _project.DataQuerier.ExecuteNonQuery(
                    string.Format(@"DELETE FROM [KeepAlive] 
						WHERE [LastDate] < {0}", 
					_project.DataQuerier.FormatDateOnly(System.DateTime.Now)), 
					new DataCacheInformation(DataCacheUsage.LongTerm, "KeepAlive"));

                // Only rows from this machine are checked, because a window handle means something
                // only on the computer that created it.
                DataTable t = _project.DataQuerier.ExecuteTable(
                    @"SELECT *
					FROM [KeepAlive] 
					WHERE [Computer]=@Machine", _project.DataQuerier.CreateParameterCollection(
						_project.DataQuerier.CreateParameter("@Machine", Environment.MachineName)),
						new DataCacheInformation(DataCacheUsage.LongTerm, "KeepAlive")
                    );
                if (t != null)
                {
                    string deleteIDs = string.Empty;
                    int deleteCounter = 0;
                    foreach (DataRow row in t.Rows)
                    {
                        int MainWindowHandle;
                        DBHelper.ReadField(out MainWindowHandle, row["MainWindowHandle"]);
                        int ID;
                        DBHelper.ReadField(out ID, row["ID"]);
                        IntPtr ptr = new IntPtr(MainWindowHandle);
                        if (!IsWindow(ptr))
                        {
                            deleteCounter++;
                            // Builds a comma-separated ID list; dead rows with IDs 4 and 9 give
                            // "4,9", so a single DELETE removes them all.
                            if (deleteIDs.Length > 0) { deleteIDs += ","; }
                            deleteIDs += Convert.ToString(ID);
                        }
                    }
                    if (deleteCounter > 0)
                    {
                        string deleteSql = string.Format("DELETE FROM [KeepAlive] WHERE [ID] IN ({0})", deleteIDs);
                        _project.DataQuerier.ExecuteNonQuery(deleteSql, new DataCacheInformation(DataCacheUsage.LongTerm, "KeepAlive"));
                    }
                }
            }
        }
    }
}
