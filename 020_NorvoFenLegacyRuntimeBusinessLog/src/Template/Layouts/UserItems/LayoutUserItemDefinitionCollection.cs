using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.UserItems
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using Ralvenor.EnterpriseLibrary.Common.IO;
    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Base;
    using Ralvenor.VoyagerLibrary.Data.Caching;

    /// <summary>
    /// User values for a layout's configuration items, stored as TextTemplate rows of type Layout.
    /// Access to the list goes through a private lock.
    /// </summary>
    public class LayoutUserItemDefinitionCollection : List<LayoutUserItemDefinition>
    {
        #region constructors
        #region LayoutItemDefinitionCollection(layout)

        public LayoutUserItemDefinitionCollection(Layout layout)
        {
            _layout = layout;
            Load();
        }

        #endregion
        #endregion

        #region Load()

        public void Load()
        {
            lock (_thisLock)
            {
                // Clearing first makes Load a full reload; rows added in memory but not stored are
                // lost.
                Clear();

                DataTable dt = Layout.DataQuerier.ExecuteTable(
                    @"SELECT *
					FROM [TextTemplate]
					WHERE [Type]='Layout'",
                    new DataCacheInformation(new String[] {"TextTemplate"}));

                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        string uniqueID;
                        DBHelper.ReadField(out uniqueID, row["ReferenceUniqueID"]);
                        object value;
                        DBHelper.ReadField(out value, row["Value"]);

                        var item = new LayoutUserItemDefinition(Layout, uniqueID, value);
                        Add(item);
                    }
                }
            }
        }

        #endregion

        #region Store()

        public void Store()
        {
            lock (_thisLock)
            {
                // Missing items get their default values before the delete, so every configuration
                // item has a row after the rewrite.
                FillMissingUserItemDefinitionsWithDefaultValues();

                // All Layout rows are deleted and written again; a failure between this delete and
                // Update leaves the table without Layout values.
                Layout.DataQuerier.ExecuteNonQuery("DELETE\r\n\t\t\t\t\tFROM [TextTemplate]\r\n\t\t\t\t\tWHERE [Type]='Layout'",
                                                   new DataCacheInformation(new String[] {"TextTemplate"}));

                using (IAdoNetUpdater updater = _layout.DataQuerier.CreateUpdater())
                {
                    // The random GUID name matches no row, so the updater starts empty and is used
                    // only to add new rows.
                    updater.Open(new DataCacheInformation(new String[] {"TextTemplate"}), string.Format(@"SELECT TOP 1 * 
							FROM [TextTemplate] 
							WHERE [Name]='{0}'", Guid.NewGuid()));

                    foreach (LayoutUserItemDefinition item in this)
                    {
                        DataRow row = updater.AddNewRow();

                        // Name and ReferenceUniqueID both hold the item ID; Load reads only
                        // ReferenceUniqueID.
                        row["Name"] = DBHelper.WriteField(item.ItemUniqueID);
                        row["Type"] = DBHelper.WriteField("Layout");
                        row["Value"] = DBHelper.WriteField(item.Value);
                        row["ReferenceUniqueID"] = DBHelper.WriteField(item.ItemUniqueID);
                    }

                    updater.Update();
                }
            }
        }

        #endregion

        #region FillMissingUserItemDefinitionsWithDefaultValues()

        public void FillMissingUserItemDefinitionsWithDefaultValues()
        {
            lock (_thisLock)
            {
                foreach (LayoutConfigurationItem configItem in _layout.Configuration.AllItems)
                {
                    // The indexer's get adds a default definition for any item not found; the
                    // result itself is not used.
                    LayoutUserItemDefinition itemDefinition = this[configItem];
                }

                // Throws if two definitions share an ID ignoring case, which stops Store before
                // its delete runs.
                CheckForDuplicateLayoutUserItemDefinitions();
            }
        }

        #endregion

        #region Properties
        #region Layout

        public Layout Layout
        {
            get { return _layout; }
        }

        #endregion

        #region DefinitionFilePath

        public FileInfo DefinitionFilePath
        {
            get { return new FileInfo(PathHelper.Combine(_layout.MetaFolderPath.FullName, "definition.xml")); }
        }

        #endregion
        #endregion

        #region others...
        #region this[index]

        /// <summary>
        /// IDs are compared case-insensitively. The get never returns null; it adds and returns a
        /// default entry for an unknown item, and throws if index is null and nothing matches.
        /// </summary>
        public LayoutUserItemDefinition this[LayoutConfigurationItem index]
        {
            get
            {
                lock (_thisLock)
                {
                    LayoutUserItemDefinition found =
                        this.Find(
                            delegate(LayoutUserItemDefinition item) {
                                                                        if (index != null)
                                                                        {
                                                                            return
                                                                                (item != null &&
                                                                                 string.Compare(item.ItemUniqueID,
                                                                                                index.UniqueID, true) ==
                                                                                 0);
                                                                        }
                                                                        return (false);
                                                                    });

                    if (found == null)
                    {
                        var foundObject = new LayoutUserItemDefinition(_layout, index.UniqueID, index.DefaultValue);
                        Add(foundObject);

                        return foundObject;
                    }
                    return (found);
                }
            }

            set
            {
                lock (_thisLock)
                {
                    bool found = false;
                    int counter = 0;

                    foreach (LayoutUserItemDefinition item in this)
                    {
                        if (item != null && index != null && string.Compare(item.ItemUniqueID, index.UniqueID, true) == 0)
                        {
                            // Setting an element by position does not change the list's length, so
                            // the foreach enumerator stays valid; the loop then exits at once.
                            this[counter] = value;

                            found = true;
                            break;
                        }

                        counter++;
                    }

                    if (!found)
                    {
                        // With no match, or with a null index, the value is appended.
                        Add(value);
                    }
                }
            }
        }

        #endregion
        #endregion

        #region events
        #region evtValueChanged

        public event LayoutUserItemDefinitionValueChangedEventHandler ValueChanged;

        #endregion

        #region NotifyValueChanged(item, previousValue)

        internal void NotifyValueChanged(LayoutUserItemDefinition item, Object previousValue)
        {
            var args = new LayoutUserItemDefinitionValueChangedEventArgs(item, previousValue);
            OnValueChanged(args);
        }

        #endregion
        #endregion

        private void CheckForDuplicateLayoutUserItemDefinitions()
        {
            var keys = new List<string>();
            foreach (var itemDef in this)
            {
                // Keys are lowercased so that the check uses the same case-insensitive match as
                // the indexer.
                if (keys.Contains(itemDef.ItemUniqueID.ToLowerInvariant()))
                     throw new Exception(String.Format("Duplicate layout user item definition with unique ID '{0}'.", itemDef.ItemUniqueID));
                keys.Add(itemDef.ItemUniqueID.ToLowerInvariant());
            }
        }

        #region evtValueChanged(args)

        private void OnValueChanged(LayoutUserItemDefinitionValueChangedEventArgs args)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, args);
            }
        }

        #endregion

        #region fields
        private readonly Layout _layout;
        private readonly Object _thisLock = new Object();
        #endregion
    }
}
