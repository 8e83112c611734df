/*
 * Stores name/value settings in a Settings table, scoped by mode to global rows or to rows of the
 * current user, the current machine, or both. With caching on, the constructor loads every
 * matching row into a dictionary; indexer writes only mark entries dirty, and Persist writes the
 * dirty ones back, while Reload refills the dictionary and drops unpersisted changes. Without
 * caching, each read, write and delete goes straight to the database. A lock object guards the
 * dictionary, and every query appends the same scope filter built from the mode.
 */
using System;
using System.Collections.Generic;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using Zeta.EnterpriseLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings
{
    /// <summary>
    /// User/Mashine-specific / Global settings store
    /// </summary>
    public class WebProjectDynamicSettings : IPersistentPairStorage
    {
        /// <summary>
        /// Global is zero and so cannot be combined; User and Machine can be set together, and then
        /// both filters apply.
        /// </summary>
        [Flags]
        public enum SettingsModes
        {
            Global = 0x0,
            User = 0x1,
            Machine = 0x2
        }

        #region readonly fields
        private readonly IAdoNetQuerier _dataQuerier;
        private readonly SettingsModes _mode;
        /// <summary>
        /// True only through the web project constructor; when false, global mode adds no user or
        /// computer filter and writes leave those columns untouched.
        /// </summary>
        private readonly bool _hasExtendedColumns;
        private readonly object _thisLock = new object();
        private readonly string _userName;
        private readonly string _computerName;
        #endregion

        #region nonreadonly fields

        /// <summary>
        /// Null means caching is off; every public member tests this to choose between memory and
        /// database. Keys are the names as strings.
        /// </summary>
        private Dictionary<string, DirtyStateObject> _inMemoryValues;

        #endregion

        #region private class for persisting
        /// <summary>
        /// Private class used to persist items AFTER work has been done
        /// for better performance
        /// </summary>
        private class DirtyStateObject
        {
            /// <summary>
            /// The value is readonly, so a change always replaces the whole entry rather than
            /// editing it.
            /// </summary>
            public readonly object _value;
            public bool _isDirty;

            public DirtyStateObject(bool isDirty, object value)
            {
                _isDirty = isDirty;
                _value = value;
            }
        }
        #endregion

        #region ctor

        private WebProjectDynamicSettings(bool cacheInMemory, IAdoNetQuerier dataQuerier, SettingsModes mode, bool hasExtendedColumns)
        {
            _dataQuerier = dataQuerier;
            _mode = mode;
            _hasExtendedColumns = hasExtendedColumns;

            _computerName = Environment.MachineName;
            // The user key combines domain and account name as DOMAIN\name, the exact text stored
            // in and matched against the UserName column.
            _userName = String.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);

            // Filling the dictionary here is what turns caching on; nothing shown sets it back to
            // null afterwards.
            if (cacheInMemory)
            {
                // fill all values from Database
                fillFromPersistent();
            }
        }

        public WebProjectDynamicSettings(WebProject webProject, SettingsModes mode, bool cacheInMemory)
            : this(cacheInMemory, webProject.DataQuerier, mode, true)
        {
        }

        public WebProjectDynamicSettings(TemplateProject templateProject, bool cacheInMemory)
            : this(cacheInMemory, templateProject.DataQuerier, SettingsModes.Global, false)
        {
        }
        #endregion

        #region Persisting
        /// <summary>
        /// Used to write all "changed" values to persistent store - but only after work has been done.
        /// </summary>
        public void Persist()
        {
            // Each dirty entry is written in its own updater round trip and then marked clean;
            // only entry flags change, so enumerating Keys stays valid. Names removed by
            // DeleteValue are no longer in the dictionary and are not written.
            if (_inMemoryValues != null)
            {
                lock (_thisLock)
                {
                    foreach (string key in _inMemoryValues.Keys)
                    {
                        if (_inMemoryValues[key]._isDirty)
                        {
                            writeToDatabase(key, _inMemoryValues[key]._value);
                            _inMemoryValues[key]._isDirty = false;
                        }
                    }
                }
            }
            // nothing to do, if caching is disabled
        }

        public void Reload()
        {
            if (_inMemoryValues != null)
            {
                // Refilling replaces the whole dictionary, so dirty values not yet persisted are
                // lost.
                lock (_thisLock)
                {
                    // make up to date
                    fillFromPersistent();
                }
            }
            // nothing to do, if caching is disabled
        } 
        #endregion

        public object this[object name]
        {
            get
            {
                // With caching on, a name missing from memory yields null without a query, so rows
                // added after the load stay unseen until Reload.
                if (_inMemoryValues == null)
                {
                    // no caching
                    return readFromDatabase(name);
                }
                else
                {
                    lock (_thisLock)
                    {
                        DirtyStateObject pair;
                        object result;
                        // Names are keyed by ToString, so different objects with the same text
                        // share one entry.
                        if (_inMemoryValues.TryGetValue(name.ToString(), out pair))
                        {
                            result = pair._value;
                        }
                        else
                        {
                            result = null;
                        }
                        return result;
                    }
                }
            }
            set
            {
                if (_inMemoryValues == null)
                {
                    // no caching
                    writeToDatabase(name, value);
                }
                else
                {
                    // Every set marks the entry dirty, even when the value is unchanged, and
                    // nothing reaches the table until Persist.
                    lock (_thisLock)
                    {
                        // caching
                        _inMemoryValues[name.ToString()] = new DirtyStateObject(true, value);
                    }
                }
            }
        }

        #region private functions
        /// <summary>
        /// Builds the scope filter, which is empty or starts with AND. E.g. mode User gives this
        /// user's rows whose computer name is null or empty; User with Machine requires both names
        /// to match.
        /// </summary>
        private string getSqlWhereString()
        {
            if (_mode == SettingsModes.Global)
            {
                if (_hasExtendedColumns)
                {
                    return @"
						AND ([UserName] IS NULL OR [UserName]='')
						AND ([ComputerName] IS NULL OR [ComputerName]='')";
                }
                else
                {
                    return String.Empty;
                }
            }
            else
            {
                string result = String.Empty;
                if ((_mode & SettingsModes.User) != 0)
                {
                    result += String.Format("AND ([UserName]='{0}')", DBHelper.EscapeSql(_userName));
                }
                else
                {
                    result += "AND ([UserName] IS NULL OR [UserName]='')";
                }

                if ((_mode & SettingsModes.Machine) != 0)
                {
                    result += String.Format("AND ([ComputerName]='{0}')", DBHelper.EscapeSql(_computerName));
                }
                else
                {
                    result += "AND ([ComputerName] IS NULL OR [ComputerName]='')";
                }

                return result;
            }
        }

        private void fillFromPersistent()
        {
            lock (_thisLock)
            {
                _inMemoryValues = new Dictionary<string, DirtyStateObject>();

                // WHERE 1=1 lets the scope filter be appended as-is in every mode, including the
                // empty one.
                DataTable table = _dataQuerier.ExecuteTable(String.Format(@"SELECT *
						FROM [Settings] 
						WHERE 1=1
						{0}
						", getSqlWhereString()),
                    new DataCacheInformation(new string[] { "Settings" }));

                string name;
                string value;
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        DBHelper.ReadField(out name, row["Name"]);
                        DBHelper.ReadField(out value, row["Value"]);

                        // Values are read as strings, so after a load every cached value is a
                        // string whatever type was written; a name appearing twice keeps the last
                        // row read.
                        _inMemoryValues[name] = new DirtyStateObject(false, value);
                    }
                }
            }
        }

        private object readFromDatabase(object name)
        {
            // TOP 1 picks a single row if the scope filter matches several rows with the same
            // name.
            return
                _dataQuerier.ExecuteValue(String.Format(@"SELECT TOP 1 [Value] 
					FROM [Settings] 
					WHERE [Name]='{0}'
					{1}
					", DBHelper.EscapeSql(Convert.ToString(name)), getSqlWhereString()),
                    new DataCacheInformation(new string[] { "Settings" }));
        }

        private void deleteFromDatabase(object name)
        {
            _dataQuerier.ExecuteNonQuery(String.Format(@"DELETE
					FROM [Settings] 
					WHERE [Name]='{0}'
					{1}
					", DBHelper.EscapeSql(Convert.ToString(name)), getSqlWhereString()),
                    new DataCacheInformation(new string[] { "Settings" }));
        }

        private void writeToDatabase(object name, object value)
        {
            using (IAdoNetUpdater updater = _dataQuerier.CreateUpdater())
            {
                updater.Open(
                    new DataCacheInformation(new string[] { "Settings" }),
                    String.Format(@"SELECT TOP 1 * 
						FROM [Settings] 
						WHERE [Name]='{0}'
						{1}
						", DBHelper.EscapeSql(Convert.ToString(name)), getSqlWhereString()));

                // Updates the first matching row in place, or adds a new row when none matches the
                // name and scope.
                DataRow row = updater.Row ?? updater.AddNewRow();

                row["Name"] = DBHelper.WriteField(name);
                row["Value"] = DBHelper.WriteField(value);

                // Scope columns get the current user or machine only for the parts in the mode and
                // null otherwise, matching the filter used to find the row.
                if (_hasExtendedColumns)
                {
                    row["ComputerName"] = DBHelper.WriteField((_mode & SettingsModes.Machine) != 0 ? _computerName : null);
                    row["UserName"] = DBHelper.WriteField((_mode & SettingsModes.User) != 0 ? _userName : null);
                }

                updater.Update(IdentityControl.SetSelect);
            }
        } 
        #endregion

        #region IPersistentPairStorage Members

        public void PersistValue(string name, object value)
        {
            this[name] = value;
        }

        public object RetrieveValue(string name, object fallBackValue)
        {
            object result = this[name];

            // A stored null and a missing name both yield the fallback value.
            return result ?? fallBackValue;
        }

        public object RetrieveValue(string name)
        {
            return RetrieveValue(name, null);
        }

        public void DeleteValue(string name)
        {
            // With caching the entry is removed from memory and its database row is deleted at
            // once, since Persist writes only entries that are still present.
            if (_inMemoryValues == null)
            {
                // no caching
                deleteFromDatabase(name);
            }
            else
            {
                lock (_thisLock)
                {
                    // The database row is deleted whether or not the name was in memory.
                    if (_inMemoryValues.ContainsKey(name))
                    {
                        _inMemoryValues.Remove(name);
                    }
                    deleteFromDatabase(name);
                }
            }
        }

        public void Flush()
        {
            // Without caching this does nothing, because Persist only acts on the dictionary.
            Persist();
        }

        #endregion
    }
}
