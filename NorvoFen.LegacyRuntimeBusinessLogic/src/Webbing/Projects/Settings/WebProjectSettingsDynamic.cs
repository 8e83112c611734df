/*
 * Reads and writes name/value rows of a web project's [Settings] table, filtered by a scope built
 * from the mode: global, the current user, the current machine, or user and machine together. With
 * cacheInMemory, the constructor loads all matching rows into a dictionary; the indexer then reads
 * and writes only that dictionary, marking written values dirty, and Persist writes the dirty ones
 * back. Without the cache, every indexer read and write runs its own query. DeleteValue deletes
 * the database row at once in both cases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
  /// <summary>
  /// Supports settings stored directly on database by automatically loading
  /// and storing settings from property to database immediately when reading,
  /// and requesting, or optionaly using cached local values...
  /// </summary>
  public class WebProjectSettingsDynamic
    : IPersistentPairStorage
  {
    private readonly string _computerName;
    private readonly IAdoNetQuerier _dataQuerier;
    /// <summary>
    /// The public constructor always passes true. With false, Global mode adds no filter and any
    /// other mode makes getSqlWhereString throw.
    /// </summary>
    private readonly bool _hasExtendedColumns;
    private readonly SettingsModes _mode;
    private readonly object _thisLock = new object();
    private readonly string _userName;
    /// <summary>
    /// Null when the instance was created without caching; the indexer and the storage members
    /// check it to choose between the dictionary and direct queries.
    /// </summary>
    private Dictionary<string, DirtyStateObject> _inMemoryValues;
    private WebProjectSettingsDynamic(bool cacheInMemory,
                                      IAdoNetQuerier dataQuerier,
                                      SettingsModes mode, bool hasExtendedColumns)
    {
      if (dataQuerier == null)
        throw new ArgumentNullException("dataQuerier");

      _dataQuerier = dataQuerier;
      _mode = mode;
      _hasExtendedColumns = hasExtendedColumns;
      _computerName = Environment.MachineName;
      _userName = string.Format("{0}\\{1}", Environment.UserDomainName,
                                Environment.UserName);

      if (cacheInMemory)
        fillFromPersistent();
    }

    public WebProjectSettingsDynamic(WebProject webProject, SettingsModes mode, bool cacheInMemory)
      : this(cacheInMemory, webProject.DataQuerier, mode, true)
    {
    }

    public object this[object name]
    {
      get
      {
        if (_inMemoryValues == null)
          return readFromDatabase(name);
        lock (_thisLock)
        {
          DirtyStateObject dirtyStateObject;
          // Keys are the name's ToString text; a missing name reads as null, the same as a stored
          // null.
          return _inMemoryValues.TryGetValue(name.ToString(), out dirtyStateObject) ? dirtyStateObject.Value : null;
        }
      }
      set
      {
        if (_inMemoryValues == null)
          writeToDatabase(name, value);
        else
          lock (_thisLock)
            _inMemoryValues[name.ToString()] = new DirtyStateObject(true, value);
      }
    }

    #region IPersistentPairStorage Members

    public RetrieveValueDelegate ExternalValueRetriever { get; set; }

    public string[] GetAllNames()
    {
      // Without the cache, names come straight from the table under the current scope; with it,
      // the keys are copied into a new array so callers get a snapshot.
      if (_inMemoryValues == null)
        return WebObjectBase.LoadSimpleArrayFromTable<string>(
          _dataQuerier.ExecuteTable(appendSqlWhereString("SELECT [Name] FROM [Settings]", "WHERE", getSqlWhereString()),
                                    new DataCacheInformation("Settings")));
      lock (_thisLock)
        return new List<string>(_inMemoryValues.Keys).ToArray();
    }

    public void PersistValue(string name, object value)
    {
      this[name] = value;
    }

    public object RetrieveValue(string name, object fallBackValue)
    {
      object value = this[name];
      // A null value, whether stored or missing, yields the fallback.
      return (value ?? fallBackValue);
    }

    public object RetrieveValue(string name)
    {
      return RetrieveValue(name, null);
    }

    public void DeleteValue(string name)
    {
      if (_inMemoryValues == null)
        deleteFromDatabase(name);
      else
        lock (_thisLock)
        {
          // Removes the cached entry and deletes the row immediately, without waiting for Persist.
          _inMemoryValues.Remove(name);
          deleteFromDatabase(name);
        }
    } 

    #endregion

    public void Clear()
    {
      _inMemoryValues.Clear();
    }

    #region IPersistentNameValueStorage Members

    public void Flush()
    {
      Persist();
    }

    public void Persist()
    {
      if (_inMemoryValues != null)
        lock (_thisLock)
        {
          LogCentral.Current.LogInfo(string.Format("Persisting dynamic web project settings with mode '{0}'.", _mode));
          // Writes each dirty entry, then clears its flag. DeleteValue has already deleted the rows
          // of removed entries.
          foreach (string name in _inMemoryValues.Keys)
            if (_inMemoryValues[name].IsDirty)
            {
              writeToDatabase(name, _inMemoryValues[name].Value);
              _inMemoryValues[name].IsDirty = false;
            }
        }
    }

    public void Reload()
    {
      if (_inMemoryValues != null)
        lock (_thisLock)
        {
          LogCentral.Current.LogInfo(string.Format("Reloading dynamic web project settings with mode '{0}'.", _mode));
          // Replaces the dictionary with a fresh load, so values set but not yet persisted are
          // lost.
          fillFromPersistent();
        }
    } 

    #endregion

    private string getSqlWhereString()
    {
      if (_mode == SettingsModes.Global)
        return _hasExtendedColumns
                 ? @"
						([UserName] IS NULL OR [UserName]='')
						AND ([ComputerName] IS NULL OR [ComputerName]='')"
                 : string.Empty;
      // Reached for any non-Global mode without extended columns.
      if (!_hasExtendedColumns)
        throw new Exception();

      var sql = string.Empty;

      if ((_mode & SettingsModes.User) != 0)
        sql += string.Format("([UserName]='{0}')", DBHelper.EscapeSql(_userName));
      else
        sql += "([UserName] IS NULL OR [UserName]='')";

      if ((_mode & SettingsModes.Machine) != 0)
        sql += string.Format("AND ([ComputerName]='{0}')", DBHelper.EscapeSql(_computerName));
      else
        sql += "AND ([ComputerName] IS NULL OR [ComputerName]='')";

      return sql;
    }

    private void fillFromPersistent()
    {
      lock (_thisLock)
      {
        _inMemoryValues = new Dictionary<string, DirtyStateObject>();
        DataTable configurationEntriesTable =
          _dataQuerier.ExecuteTable(appendSqlWhereString("SELECT * FROM [Settings]", "WHERE", getSqlWhereString()),
                                    new DataCacheInformation("Settings"));
        if (configurationEntriesTable != null)
          foreach (DataRow row in configurationEntriesTable.Rows)
          {
            string name, value;
            DBHelper.ReadField(out name, row["Name"]);
            DBHelper.ReadField(out value, row["Value"]);
            // Loaded entries are not dirty and hold the Value column as a string read by
            // DBHelper.ReadField; if a name appears twice, the last row read wins.
            _inMemoryValues[name] = new DirtyStateObject(false, value);
          }
      }
    }

    /// <summary>
    /// Example: ("SELECT * FROM [Settings]", "WHERE", "x") gives "SELECT * FROM [Settings] WHERE
    /// x". An empty clause returns the SQL unchanged, which is how Global mode without extended
    /// columns queries the whole table.
    /// </summary>
    private static string appendSqlWhereString(string sql, string concatWith, string whereClause)
    {
      if (!string.IsNullOrEmpty(whereClause))
        return string.Format("{0} {1} {2}", sql, concatWith, whereClause);
      return sql;
    }

    private object readFromDatabase(object name)
    {
      return _dataQuerier.ExecuteValue(
        appendSqlWhereString(string.Format("SELECT TOP 1 [Value] FROM [Settings] WHERE [Name]='{0}'", DBHelper.EscapeSql(Convert.ToString(name))), "AND",
                             getSqlWhereString()), new DataCacheInformation("Settings"));
    }

    private void deleteFromDatabase(object name)
    {
      _dataQuerier.ExecuteNonQuery(
        appendSqlWhereString(string.Format("DELETE FROM [Settings] WHERE [Name]='{0}'", DBHelper.EscapeSql(Convert.ToString(name))), "AND",
                             getSqlWhereString()), new DataCacheInformation("Settings"));
    }

    /// <summary>
    /// Opens an updater on the first row with this name in the current scope and updates it, or
    /// adds a new row when none exists, so each call either inserts or updates.
    /// </summary>
    private void writeToDatabase(object name, object value)
    {
      using (IAdoNetUpdater updater = _dataQuerier.CreateUpdater())
      {
        updater.Open(new DataCacheInformation("Settings"),
                     appendSqlWhereString(string.Format("SELECT TOP 1 * FROM [Settings] WHERE [Name]='{0}'", DBHelper.EscapeSql(Convert.ToString(name))), "AND",
                                          getSqlWhereString()));
        DataRow settingsRow = updater.Row ?? updater.AddNewRow();
        settingsRow["Name"] = DBHelper.WriteField(name);
        settingsRow["Value"] = DBHelper.WriteField(value);
        if (_hasExtendedColumns)
        {
          // The scope columns get the current machine and user only for the flags set in the mode,
          // and null otherwise, matching the filter built by getSqlWhereString.
          settingsRow["ComputerName"] = DBHelper.WriteField((_mode & SettingsModes.Machine) != 0 ? _computerName : null);
          settingsRow["UserName"] = DBHelper.WriteField((_mode & SettingsModes.User) != 0 ? _userName : null);
        }
        updater.Update(IdentityControl.Automatic);
      }
    }

    #region Nested type: DirtyStateObject

    /// <summary>
    /// Pairs a value with whether it still has to be written; Persist writes dirty entries and then
    /// clears the flag.
    /// </summary>
    private class DirtyStateObject
    {
      public DirtyStateObject(bool isDirty, object value)
      {
        IsDirty = isDirty;
        Value = value;
      }

      public bool IsDirty { get; set; }

      public object Value { get; private set; }
    }

    #endregion

    #region Nested type: SettingsModes

    /// <summary>
    /// User and Machine can be combined; Global is zero, meaning neither flag is set.
    /// </summary>
    [Flags]
    public enum SettingsModes
    {
      /// <summary>
      /// Global settings, which affect whole web project.
      /// </summary>
      Global = 0,

      /// <summary>
      /// User specific settings.
      /// </summary>
      User = 1,

      /// <summary>
      /// Machine specific settings.
      /// </summary>
      Machine = 1 << 1
    } 

    #endregion
  }
}
