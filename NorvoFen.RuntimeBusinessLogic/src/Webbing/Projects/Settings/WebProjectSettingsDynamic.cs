/*
 * Stores name/value settings of a web project in a [Settings] table. The flags of SettingsModes
 * scope each row to global, per-user, per-machine or per-user-and-machine through the UserName and
 * ComputerName columns. With cacheInMemory the constructor loads every row of the scope into a
 * dictionary; the indexer and DeleteValue then change only that dictionary, until Persist or Flush
 * writes the changes back in one batch. Without caching the dictionary stays null and each read,
 * write and delete goes straight to the database. Public access locks the querier's LockObject,
 * and database writes are skipped in read-only mode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using System.Data.Common;
using System.Collections.Concurrent;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings {
    public class WebProjectSettingsDynamic : IPersistentPairStorage {
        /// <summary>
        /// Unique instance ID for debugging purposes.
        /// </summary>
        public string UniqueInstanceID { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Global is zero, so getSqlWhereString tests it by equality rather than HasFlag;
        /// User|Machine (0b11) scopes rows to both the current user and this computer.
        /// </summary>
        [Flags]
        public enum SettingsModes {
            Global = 0b00,
            User = 0b01,
            Machine = 0b10,
        }

        #region Private members

        private readonly string _computerName;
        /// <summary>
        /// Names removed from the cache by DeleteValue; the next batch write deletes them from the
        /// database together with the dirty names, then empties this list.
        /// </summary>
        private readonly List<string> _additionalKeysToDelete = new List<string>();
        private readonly ReadOnlyMode _readOnlyMode;
        private readonly IDataQuerier _dataQuerier;
        /// <summary>
        /// When false, only Global mode works: no scope columns are filtered or written, and any
        /// other mode makes getSqlWhereString throw.
        /// </summary>
        private readonly bool _hasExtendedColumns;
        private readonly SettingsModes _mode;
        private readonly string _userName;
        /// <summary>
        /// Null means direct mode with no cache; it becomes non-null only in fillFromPersistent,
        /// keyed by setting name.
        /// </summary>
        private Dictionary<string, DirtyStateObject> _inMemoryValues;
        private readonly WebProject _project;
        /// <summary>
        /// Stops notifyWebFonts from re-entering itself if the font usage handler writes settings
        /// through this instance.
        /// </summary>
        private bool _insideNotifyWebFonts;

        #endregion

        #region Classes

        [DebuggerDisplay("{DebuggerInfo}")]
        sealed class DirtyStateObject {
            public DirtyStateObject(bool isDirty, object value) {
                IsDirty = isDirty;
                Value = value;
            }

            #region Properties

            public bool IsDirty { get; set; }

            public object Value { get; }

            private object DebuggerInfo {
                get {
                    return IsDirty ? $"{Value} (Dirty)" : Value;
                }
            }

            #endregion
        }

        #endregion

        #region Constructors and Destructurs

        /// <summary>
        /// When cacheInMemory is true the cache is loaded at once, so the first read already sees
        /// the database state for this mode's scope.
        /// </summary>
        private WebProjectSettingsDynamic(ReadOnlyMode readOnlyMode, bool cacheInMemory, IDataQuerier dataQuerier, SettingsModes mode, bool hasExtendedColumns) {
            _readOnlyMode = readOnlyMode;
            _dataQuerier = dataQuerier ?? throw new ArgumentNullException(nameof(dataQuerier));
            _mode = mode;
            _hasExtendedColumns = hasExtendedColumns;
            _computerName = Environment.MachineName;
            _userName = Environment.UserDomainName + "\\" + Environment.UserName;
            if (cacheInMemory)
                this.fillFromPersistent();
        }

        /// <summary>
        /// Always passes hasExtendedColumns as true, so every mode is usable and writes fill
        /// ComputerName and UserName.
        /// </summary>
        public WebProjectSettingsDynamic(WebProject project, SettingsModes mode, bool cacheInMemory) : this(project.ReadOnlyMode, cacheInMemory, project.DataQuerier, mode, true) {
            _project = project;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Built through GetAll, so in direct mode it costs one query for the names and then one
        /// query per value.
        /// </summary>
        public IEnumerable<object?> Values => GetAll().Values;

        /// <summary>
        /// Keys are matched by name.ToString(); in direct mode a get reads the first matching row
        /// of the scope, and a missing name gives null.
        /// </summary>
        public object? this[object name] {
            get {
                object? retval;

                lock (_dataQuerier.LockObject) {
                    if (_inMemoryValues == null) {
                        retval = readFromDatabase(name);
                    } else {
                        retval = _inMemoryValues.TryGetValue(name.ToString() ?? string.Empty, out var result) ? result.Value : null;
                    }
                }

                return retval;
            }
            // In cache mode the value is only stored as dirty and reaches the database on Persist;
            // in direct mode it is written at once and the font usage handler runs.
            set {
                lock (_dataQuerier.LockObject) {
                    if (_inMemoryValues == null) {
                        writeToDatabase(name, value);
                        notifyWebFonts();
                    } else {
                        _inMemoryValues[name.ToString() ?? string.Empty] = new DirtyStateObject(true, value);
                    }
                }
            }
        }

        private void notifyWebFonts() {
            if (_insideNotifyWebFonts) return;
            _insideNotifyWebFonts = true;
            new ProjectFontUsageHandler(_project).HandleModified(_project);
            _insideNotifyWebFonts = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A C# lock is reentrant on the same thread, so the indexer's own lock inside the loop
        /// does not block.
        /// </summary>
        public Dictionary<string, object?> GetAll() {
            lock (_dataQuerier.LockObject) {
                var retval = new Dictionary<string, object?>();

                foreach (var name in GetAllNames() ?? Array.Empty<string>())
                    retval[name] = this[name];

                return retval;
            }
        }

        /// <summary>
        /// Cache mode returns the cached keys, including dirty ones not yet persisted; direct mode
        /// queries the names within the mode's scope.
        /// </summary>
        public string[] GetAllNames() {
            lock (_dataQuerier.LockObject) {
                var retval = _inMemoryValues == null
                    ? WebObjectBase.LoadSimpleArrayFromTable<string>(_dataQuerier.ExecuteTable(appendSqlWhereString("SELECT [Name] FROM [Settings]", "WHERE", getSqlWhereString()), new DataCacheInformation(new[] { "Settings" })))
                    : new List<string>(_inMemoryValues.Keys).ToArray();

                return retval ?? Array.Empty<string>();
            }
        }

        /// <summary>
        /// The database path matches with LIKE on the prefix plus "%", so "Font" becomes 'Font%';
        /// the cache path uses string.StartsWith on the keys.
        /// </summary>
        public string[] GetAllNames(string startingWith) {
            if (string.IsNullOrEmpty(startingWith))
                return GetAllNames();

            lock (_dataQuerier.LockObject) {
                var retval = _inMemoryValues == null
                    ? WebObjectBase.LoadSimpleArrayFromTable<string>(this._dataQuerier.ExecuteTable(appendSqlWhereString("SELECT [Name] FROM [Settings] WHERE ([Name] LIKE @P1)", "AND", getSqlWhereString()),
                    _dataQuerier.CreateParameterCollection(new DbParameter[] { _dataQuerier.CreateParameter("@P1", startingWith + "%") }), new DataCacheInformation(new[] { "Settings" })))
                    : new List<string>(_inMemoryValues.Keys).Where(k => k.StartsWith(startingWith)).ToArray();

                return retval!;
            }
        }

        public void PersistValue(string name, object value) {
            lock (_dataQuerier.LockObject)
                this[name] = value;
        }

        public object? RetrieveValue(string name, object? fallBackValue) {
            lock (_dataQuerier.LockObject)
                return this[name] ?? fallBackValue;
        }

        public object? RetrieveValue(string name) {
            lock (_dataQuerier.LockObject)
                return RetrieveValue(name, null);
        }

        /// <summary>
        /// In cache mode only names present in the cache are queued for deletion, so an unknown
        /// name is ignored; direct mode deletes the scoped row at once.
        /// </summary>
        public void DeleteValue(string name) {
            if (this._readOnlyMode == ReadOnlyMode.ReadOnly) return;

            lock (_dataQuerier.LockObject) {
                if (this._inMemoryValues == null)
                    deleteFromDatabase(name);
                else
                    lock (_dataQuerier.LockObject)
                        if (this._inMemoryValues.ContainsKey(name)) {
                            this._inMemoryValues.Remove(name);
                            this._additionalKeysToDelete.Add(name);
                        }
            }
        }

        public void Flush()
        {
            Flush(true);
        }

        /// <summary>
        /// Same as Persist, with the font notification made optional.
        /// </summary>
        public void Flush(bool wantNotifyWebFonts)
        {
            lock (_dataQuerier.LockObject)
                Persist(wantNotifyWebFonts);
        }

        public RetrieveValueDelegate? ExternalValueRetriever { get; set; }

        public void Persist() => Persist(true);

        /// <summary>
        /// Collects the dirty entries and clears their flags, then writes them in one batch; fonts
        /// are notified only if at least one entry was dirty.
        /// </summary>
        public void Persist(bool wantNotifyWebFonts) {
            if (_readOnlyMode == ReadOnlyMode.ReadOnly) return;

            lock (_dataQuerier.LockObject) {
                if (this._inMemoryValues == null) return;

                bool dirtyStateHasChanged = false;
                lock (_dataQuerier.LockObject) {
                    LogAndTraceHelper.LogInfo($"Persisting {this._inMemoryValues.Keys.Count} dynamic web project settings with mode „{this._mode}“.");

                    var values = new List<System.Tuple<object, object>> ();
                    foreach (string key in this._inMemoryValues.Keys) {
                        if (this._inMemoryValues[key].IsDirty) {
                            // A null value is stored as an empty string, so a setting set to null
                            // comes back as "" after a reload.
                            values.Add(new System.Tuple<object, object>(key, this._inMemoryValues[key].Value ?? string.Empty));

                            this._inMemoryValues[key].IsDirty = false;
                            dirtyStateHasChanged = true;
                        }
                    }
                    // Runs even when nothing is dirty, so names queued by DeleteValue are still
                    // deleted from the database.
                    writeToDatabase(values);
                }
                if (wantNotifyWebFonts && dirtyStateHasChanged) notifyWebFonts();
            }
        }

        public void Reload() {
            lock (_dataQuerier.LockObject) {
                LogAndTraceHelper.LogInfo($"Reloading dynamic web project settings with mode „{this._mode}“.");

                fillFromPersistent();
            }
        }

        /// <summary>
        /// Builds the scope filter without WHERE. Global with extended columns matches rows whose
        /// UserName and ComputerName are both null or empty. Global without them gives "", which
        /// appendSqlWhereString turns into no filter at all.
        /// </summary>
        private string getSqlWhereString() {
            if (_mode == SettingsModes.Global) {
                return _hasExtendedColumns ? $@"
                        ([UserName] IS NULL OR [UserName]='')
                        AND ([ComputerName] IS NULL OR [ComputerName]='')" : string.Empty;
            } else {
                if (!_hasExtendedColumns)
                    throw new ZpRuntimeBusinessLogicException();

                var retval = string.Empty;
                if (_mode.HasFlag(SettingsModes.User))
                    retval += "([UserName]='" + DBHelper.EscapeSql(_userName) + "')";
                else
                    retval += "([UserName] IS NULL OR [UserName]='')";

                if (_mode.HasFlag(SettingsModes.Machine))
                    retval += "AND ([ComputerName]='" + DBHelper.EscapeSql(_computerName) + "')";
                else
                    retval += "AND ([ComputerName] IS NULL OR [ComputerName]='')";

                return retval;
            }
        }

        /// <summary>
        /// Replaces the whole dictionary, so dirty values not yet persisted are lost, while names
        /// already queued in _additionalKeysToDelete stay queued. A row with a null Name is cached
        /// under the empty key.
        /// </summary>
        private void fillFromPersistent() {
            this._inMemoryValues = new Dictionary<string, DirtyStateObject>();

            DataTable dataTable = _dataQuerier.ExecuteTable(appendSqlWhereString("SELECT * FROM [Settings]", "WHERE", getSqlWhereString()), new DataCacheInformation(new[] { "Settings" }));
            if (dataTable != null)
                foreach (DataRow dataRow in dataTable.Rows) {
                    DBHelper.ReadField(out string name, dataRow["Name"]);
                    DBHelper.ReadField(out string value, dataRow["Value"]);
                    this._inMemoryValues[name ?? string.Empty] = new DirtyStateObject(false, value);
                }
        }

        /// <summary>
        /// Adds the clause only when it is non-empty: ("SELECT [Name] FROM [Settings]", "WHERE",
        /// "") returns the SQL unchanged.
        /// </summary>
        private static string appendSqlWhereString(string sql, string concatWith, string whereClause) {
            return string.IsNullOrEmpty(whereClause) ? sql : $"{sql} {concatWith} {whereClause}";
        }

        private object? readFromDatabase(object name) {
            return _dataQuerier.ExecuteValue(appendSqlWhereString("SELECT TOP 1 [Value] FROM [Settings] " +
                    "WHERE [Name]='" + DBHelper.EscapeSql(name?.ToString() ?? string.Empty) + "'", "AND", getSqlWhereString()), new DataCacheInformation(new[] { "Settings" }));
        }

        private void deleteFromDatabase(object name) {
            this._dataQuerier.ExecuteNonQuery(appendSqlWhereString("DELETE FROM [Settings]" +
                " WHERE [Name]='" + DBHelper.EscapeSql(name?.ToString() ?? string.Empty) + "'", "AND", getSqlWhereString()), new DataCacheInformation(new[] { "Settings" }));
        }

        /// <summary>
        /// Opens an updater on the first row with this name in the scope and fills the row that
        /// CheckGetOrAddNewRow returns. The scope columns are null unless the matching flag is set,
        /// which is the same null-or-empty test used by getSqlWhereString.
        /// </summary>
        private void writeToDatabase(object name, object? value) {
            if (_readOnlyMode == ReadOnlyMode.ReadOnly) return;

            ZspSimpleFileAccessProtector.Protect(() => {
                using (var r = _dataQuerier.CreateUpdater()) {
                    r?.Open(new DataCacheInformation(new[] { "Settings" }), appendSqlWhereString("SELECT TOP 1 * FROM [Settings] WHERE [Name]='" + DBHelper.EscapeSql(name?.ToString() ?? string.Empty) + "'", "AND", getSqlWhereString()));
                    var row = r?.CheckGetOrAddNewRow();
                    if (row != null) {
                        row["Name"] = DBHelper.WriteField(name);
                        row["Value"] = DBHelper.WriteField(value);

                        if (_hasExtendedColumns) {
                            row["ComputerName"] = DBHelper.WriteField(_mode.HasFlag(SettingsModes.Machine) ? _computerName : null);
                            row["UserName"] = DBHelper.WriteField(_mode.HasFlag(SettingsModes.User) ? _userName : null);
                        }
                    }
                    r?.Update(IdentityControl.With);
                }
            });
        }

        /// <summary>
        /// Replaces rows by deleting and then inserting. It first deletes the scope's rows for
        /// every written or queued name, then adds one new row per entry. For the names a and b the
        /// delete clause is IN ('a','b'). Empty names are left out of the delete list.
        /// </summary>
        private void writeToDatabase(IList<System.Tuple<object, object?>> data) {
            if (_readOnlyMode == ReadOnlyMode.ReadOnly) return;

            ZspSimpleFileAccessProtector.Protect(() => {
                var namesToBeDeleted = data.Select((d) => DBHelper.EscapeSql(d.Item1.ToString())).Where(d => !string.IsNullOrEmpty(d)).ToList();
                namesToBeDeleted.AddRange(_additionalKeysToDelete.Select(DBHelper.EscapeSql));
                _dataQuerier.ExecuteNonQuery(appendSqlWhereString("DELETE FROM [Settings] WHERE [Name] IN ('" + string.Join("','", namesToBeDeleted) + "')", "AND", getSqlWhereString()), new DataCacheInformation(new[] { "Settings" }));
                using (var r = _dataQuerier.CreateUpdater()) {
                    // This query only opens the updater on the table; every row written is added
                    // from data.
                    r?.Open(new DataCacheInformation(new[] { "Settings" }), "SELECT TOP 1 * FROM [Settings]");
                    foreach (var dataItem in data) {
                        (var name, var value) = dataItem;
                        var row = r?.AddNewRow();
                        if (row != null) {
                            row["Name"] = DBHelper.WriteField(name);
                            row["Value"] = DBHelper.WriteField(value);

                            if (_hasExtendedColumns) {
                                row["ComputerName"] = DBHelper.WriteField(_mode.HasFlag(SettingsModes.Machine) ? _computerName : null);
                                row["UserName"] = DBHelper.WriteField(_mode.HasFlag(SettingsModes.User) ? _userName : null);
                            }
                        }
                    }
                    r?.Update(IdentityControl.With);
                }

                // Cleared only after the update, so a name queued by DeleteValue is deleted
                // together with this batch.
                this._additionalKeysToDelete.Clear();
            });
        }

        /// <summary>
        /// Empties only the cache and queues no names, so database rows remain and a later Persist
        /// writes nothing for them; in direct mode it does nothing.
        /// </summary>
        public void Clear() {
            lock (_dataQuerier.LockObject)
                _inMemoryValues?.Clear();
        }
        #endregion
    }
}
