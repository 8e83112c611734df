/*
 * Defines a macro script entity that can live either as a row in the project database's
 * MacroScript table or as an element in an XML file handled by the MacroManager, and it converts
 * between both forms. Load and Store(DataRow) map the fields to database columns, while LoadValues
 * and StoreValues map them to XML attributes and child elements. The storage location and file
 * path recorded at load time decide which branch Store and Delete take. The manager supplies
 * generated object IDs, checks their uniqueness, and reads and rewrites whole macro files. Static
 * helpers list the enum values with their localized descriptions, and a small event-args class
 * carries a project and a path for previewing.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Macros
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using Zeta.EnterpriseLibrary.Common;
    using Zeta.EnterpriseLibrary.Data;
    using Zeta.EnterpriseLibrary.Data.Base;
    using Zeta.EnterpriseLibrary.Data.Caching;
    using Zeta.EnterpriseLibrary.Logging;
    using Zeta.EnterpriseLibrary.Tools;
    using NorvoFen.RuntimeBase.Code.App;
    using NorvoFen.RuntimeBase.Code.Classes;
    using NorvoFen.RuntimeBase.Code.Collections;
    using NorvoFen.RuntimeBase.Code.IO;
    using NorvoFen.RuntimeBase.Code.Localization;
    using NorvoFen.RuntimeBase.Code.Model;
    using NorvoFen.RuntimeBase.Code.Sys;
    using NorvoFen.RuntimeBusinessLogic.Code.Macros;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
    using NorvoFen.RuntimeBusinessLogic.Properties;

    /// <summary>
    /// Ordering and equality use the numeric ID first and then the name and event description (see
    /// CompareTo), so two instances with the same ID count as equal whatever their other fields
    /// hold.
    /// </summary>
    public class MacroScript : WebEntityBase,
        IComparable, IComparable<MacroScript>, IEquatable<MacroScript>, ICloneable,
        ISimpleNameValueStorage
    {
        #region enum MacroType

        /// <summary>
        /// Each value is persisted as its integer in the MacroType column and the macroType XML
        /// attribute, so the numbers must stay stable for stored macros to load as the same type.
        /// </summary>
        public enum MacroType
        {
            /// <summary>
            /// Unknown (0) is what a new instance holds and what a missing macroType attribute
            /// falls back to; Validate rejects it.
            /// </summary>
            [LocalizableDescriptionAttribute("Str_Description_MacroType_Unknown", typeof(Resources))]
            Unknown = 0,
            [LocalizableDescriptionAttribute("Str_Description_MacroType_Include", typeof(Resources))]
            Include = 1,
            [LocalizableDescriptionAttribute("Str_Description_MacroType_Callable", typeof(Resources))]
            Callable = 2,
            [LocalizableDescriptionAttribute("Str_Description_MacroType_EventHandler", typeof(Resources))]
            EventHandler = 3
        }
        
        #endregion

        #region enum MacroEvent

        /// <summary>
        /// Persisted as its integer in the ForEvent column and the forEvent XML attribute, so
        /// renumbering would change the event that existing stored macros attach to.
        /// </summary>
        public enum MacroEvent
        {
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_Unknown", typeof(Resources))]
            Unknown = 0,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_WebProjectLoading", typeof(Resources))]
            WebProjectLoading = 1,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_WebProjectLoaded", typeof(Resources))]
            WebProjectLoaded = 2,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_WebProjectClosing", typeof(Resources))]
            WebProjectClosing = 3,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_WebProjectClosed", typeof(Resources))]
            WebProjectClosed = 4,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_Building", typeof(Resources))]
            Building = 5,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_Built", typeof(Resources))]
            Built = 6,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_Publishing", typeof(Resources))]
            Publishing = 7,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_Published", typeof(Resources))]
            Published = 8,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_Previewing", typeof(Resources))]
            Previewing = 9,
            [LocalizableDescriptionAttribute("Str_Description_MacroEvent_Previewed", typeof(Resources))]
            Previewed = 10,
        }
        
        #endregion

        #region enum MacroStorageLocation

        /// <summary>
        /// Neither Store(DataRow) nor StoreValues writes this value; Load forces WebDB, and the XML
        /// loader takes it as an argument, so it records where an instance came from.
        /// </summary>
        public enum MacroStorageLocation
        {
            [LocalizableDescriptionAttribute("Str_Description_MacroStorageLocation_Unknown", typeof(Resources))]
            Unknown = 0,
            [LocalizableDescriptionAttribute("Str_Description_MacroStorageLocation_WebDB", typeof(Resources))]
            WebDB = 1,
            [LocalizableDescriptionAttribute("Str_Description_MacroStorageLocation_Global", typeof(Resources))]
            Global = 2
        }
        
        #endregion

        #region Member Variables

        /// <summary>
        /// Used to generate object IDs, check ID uniqueness, and load and save the XML files;
        /// copied by reference in CopyFrom.
        /// </summary>
        private MacroManager _manager;
        /// <summary>
        /// Decides whether Store and Delete work on the database table (WebDB) or on the XML file
        /// at _physicalStorageFilePath.
        /// </summary>
        private MacroStorageLocation _storageLocation;
        /// <summary>
        /// Only meaningful when the macro is not stored in the database; Load and Store(DataRow)
        /// reset it to empty.
        /// </summary>
        private string _physicalStorageFilePath;
        /// <summary>
        /// A value of zero or below means the macro has not been persisted yet (see IsEmpty).
        /// </summary>
        private int _id;
        private string _name;
        private string _description;
        /// <summary>
        /// Identifier used to find this macro inside an XML file for replace and delete, and
        /// checked for uniqueness by Validate.
        /// </summary>
        private string _objectID;
        private string _scriptCode;
        private MacroType _type;
        /// <summary>
        /// Only meaningful for EventHandler macros; the database branch of Store resets it to
        /// Unknown for every other type.
        /// </summary>
        private MacroEvent _forEvent;
        private bool _isActive;
        /// <summary>
        /// Starts as an empty dictionary; Load and LoadValues replace the instance rather than
        /// filling it.
        /// </summary>
        private StringStringDictionary _dynamicSettings = new StringStringDictionary();

        #endregion

        #region Constructors

        /// <summary>
        /// A new instance has ID 0, so IsEmpty is true, and its storage location is Unknown, which
        /// Validate rejects until a location is set.
        /// </summary>
        public MacroScript(WebProject webProject, MacroManager manager)
            : base(webProject)
        {
            _manager = manager;
        }

        #endregion

        #region DBObjectBase Members

        /// <summary>
        /// Reads one MacroScript table row into the fields after the base class has loaded its own
        /// columns.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load (row);
            // A row always comes from the database, so the location is fixed to WebDB and any
            // earlier file path is cleared.
            _storageLocation = MacroStorageLocation.WebDB;
            _physicalStorageFilePath = String.Empty;

			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _objectID, row["ObjectID"]);
			DBHelper.ReadField(out _scriptCode, row["ScriptCode"]);
			DBHelper.ReadField(out _isActive, row["IsActive"]);
			
            int _t;
            // Integer columns are cast straight to the enums without a range check, so a stored
            // number outside the declared values passes through unchanged.
            DBHelper.ReadField(out _t, row["MacroType"]);
            _type = (MacroScript.MacroType) _t;

            int _e;
            DBHelper.ReadField(out _e, row["ForEvent"]);
            _forEvent = (MacroScript.MacroEvent) _e;

            string _values;
            DBHelper.ReadField(out _values, row["Values"]);
            // The raw Values column text is handed to the LoadValues overload that takes a string.
            this.LoadValues(_values);

            string _dynamicSettingsRaw;
            DBHelper.ReadField(out _dynamicSettingsRaw, row["DynamicSettings"]);
            // Parsed into a new dictionary that replaces the current one.
            _dynamicSettings = LoadDynamicSettings(_dynamicSettingsRaw);
		}
        
        /// <summary>
        /// Persists the macro either as a database row or by rewriting the XML file it belongs to,
        /// depending on _storageLocation.
        /// </summary>
        public override void Store()
        {
            if (this._storageLocation == MacroStorageLocation.WebDB)
            {
                // prepare
                _objectID = _objectID.Trim();
                // An object ID left blank, or only whitespace, is replaced by one that the manager
                // generates for this macro.
                if (String.IsNullOrEmpty(_objectID))
                {
                    _objectID = _manager.GenerateMacroScriptObjectID(this);
                }
                // Clears the event for non-handler types so that the stored row never carries a
                // stale event.
                if (this._type != MacroType.EventHandler)
                {
                    this._forEvent = MacroEvent.Unknown;
                }

                // store
                base.Store();
                // The updater selects by the current ID; for an unsaved macro with ID 0,
                // CheckGetOrAddNewRow is then expected to add a fresh row.
                using (IAdoNetUpdater _updater = this.WebProject.DataQuerier.CreateUpdater())
                {
                    _updater.Open(new DataCacheInformation(new string[] { "MacroScript" }),
                        string.Format("SELECT * \r\n\t\t\t\t\t\t\tFROM [MacroScript] \r\n\t\t\t\t\t\t\tWHERE [ID]={0}",
                            this._id));
                    // Store(row) copies the fields into the row and also forces the location to
                    // WebDB.
                    DataRow _row = _updater.CheckGetOrAddNewRow();
                    this.Store(_row);
                    // Must be read before Update, because Update writes the saved ID back into _id
                    // by reference, after which IsEmpty would always be false and every save would
                    // log as Update.
                    bool _isNew = this.IsEmpty;
                    _updater.Update(ref this._id, "MacroScript");
                    this.WriteChangeLogEntry(_isNew ? WebChangeLogOperationType.Create : WebChangeLogOperationType.Update);
                }

                // Any saved database macro marks the project's build state as modified.
                this.WebProject.BuildStateModified = true;
            }
            else
            {
                // Any location other than WebDB lands here; the whole file is reloaded, the entry
                // with the same object ID is swapped for this instance, or this instance is
                // appended if none matches, and the full list is written back.
                List<MacroScript> _currentMs = new List<MacroScript>(this._manager.LoadFromFile(this.PhysicalStorageFilePath, true));
                MacroScript _macroToBeRemoved = null;
                foreach (MacroScript _ms in _currentMs)
                {
                    if (_ms._objectID == this._objectID)
                    {
                        _macroToBeRemoved = _ms;
                        break;
                    }
                }
                if (_macroToBeRemoved != null)
                {
                    _currentMs.Remove(_macroToBeRemoved);
                }
                // Appended at the end, so a replaced macro moves to the last position in the file.
                _currentMs.Add(this);
                this._manager.SaveToFile(_currentMs.ToArray(), this._physicalStorageFilePath);
            }
        }

        #endregion

        #region XmlObjectBase Members

        /// <summary>
        /// Reads a macro from an XML element and records the location and file path it was loaded
        /// from, so that later Store and Delete calls go back to that source.
        /// </summary>
        public void LoadValues(XmlNode root, MacroStorageLocation storage, string physicalStorageFilePath)
        {
            base.LoadValues(root);

            // With a null root only the base load runs, and the location, path and fields stay as
            // they were.
            if (root != null)
            {
                // These assignments come before the attribute reads so that the origin is recorded
                // even when some attributes are missing.
                _storageLocation = storage;
                _physicalStorageFilePath = physicalStorageFilePath;
                
                XmlHelper.ReadAttribute(out _name, root.Attributes["name"]);
                XmlHelper.ReadAttribute(out _objectID, root.Attributes["objectID"]);
				XmlHelper.ReadAttribute(out _isActive, root.Attributes["isActive"]);
				XmlHelper.ReadAttribute(out _id, root.Attributes["id"]);

                int i;
                // Missing macroType or forEvent attributes fall back to Unknown (0); the other
                // attributes are read without an explicit default.
                XmlHelper.ReadAttribute(out i, root.Attributes["macroType"], (int)MacroType.Unknown);
                _type = (MacroScript.MacroType) i;
                XmlHelper.ReadAttribute(out i, root.Attributes["forEvent"], (int)MacroEvent.Unknown);
                _forEvent = (MacroScript.MacroEvent) i;

                // Child elements are optional, and an absent element leaves the matching field
                // unchanged.
                XmlNode _descriptionNode = root.SelectSingleNode("description");
                if (_descriptionNode != null)
                    _description = _descriptionNode.InnerText;

                XmlNode _scriptNode = root.SelectSingleNode("scriptCode");
                if (_scriptNode != null)
                    _scriptCode = _scriptNode.InnerText;

                XmlNode _valuesNode = root.SelectSingleNode("values");
                if (_valuesNode != null)
                {
                    this.LoadCoreValues(_valuesNode.InnerText);
                }

                // Replaces the dictionary only when the element exists, so a file without dynamic
                // settings keeps the current ones.
                XmlNode _dynamicSettingsNode = root.SelectSingleNode("dynamicSettings");
                if (_dynamicSettingsNode != null)
                {
                    _dynamicSettings = LoadDynamicSettings(_dynamicSettingsNode.InnerText);
                }
            }
        }

        /// <summary>
        /// Writes the macro as attributes plus child elements of root, mirroring what LoadValues
        /// reads back.
        /// </summary>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            // A macro written to XML is given a random positive ID when it has none, so that it no
            // longer counts as empty and can be deleted later.
            if (this._id <= 0)
                this._id = DBObjectBase.GetNextRandomNumber();

            root.SetAttribute("name", _name);
            root.SetAttribute("objectID", _objectID);
            // Enums are written as integer strings, for example EventHandler becomes "3" and Built
            // becomes "6", matching the int parsing in LoadValues.
            root.SetAttribute("macroType", Convert.ToString((int)this._type));
            root.SetAttribute("forEvent", Convert.ToString((int)this._forEvent));
            // Convert.ToString on a bool yields "True" or "False".
            root.SetAttribute("isActive", Convert.ToString(this._isActive));
            root.SetAttribute("id", Convert.ToString(_id));

            XmlElement _descriptionNode = root.OwnerDocument.CreateElement("description");
            _descriptionNode.InnerText = _description;
            root.AppendChild(_descriptionNode);

            XmlElement _scriptNode = root.OwnerDocument.CreateElement("scriptCode");
            _scriptNode.InnerText = _scriptCode;
            root.AppendChild(_scriptNode);

            XmlElement _valuesNode = root.OwnerDocument.CreateElement("values");
            _valuesNode.InnerText = StoreCoreValues();
            root.AppendChild(_valuesNode);

            XmlElement _dynamicSettingsNode = root.OwnerDocument.CreateElement("dynamicSettings");
            _dynamicSettingsNode.InnerText = StoreDynamicSettings(_dynamicSettings);
            root.AppendChild(_dynamicSettingsNode);
        }

        #endregion

        #region IWebEntity Members

        /// <summary>
        /// Copies the fields into a MacroScript table row; the database branch of Store calls it
        /// inside the updater.
        /// </summary>
        public override void Store(DataRow row)
        {
            base.Store (row);

            // Writing to a row makes this instance a database macro from then on, whatever its
            // previous location was.
            this._storageLocation = MacroStorageLocation.WebDB;
            this._physicalStorageFilePath = String.Empty;

            // A new GUID is written on every call, so each save gives the row a different
            // UniqueStoreID.
            row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
            row["Name"] = DBHelper.WriteField(_name);
            row["Description"] = DBHelper.WriteField(_description);
            row["ObjectID"] = DBHelper.WriteField(_objectID);
            row["ScriptCode"] = DBHelper.WriteField(_scriptCode);
            row["MacroType"] = DBHelper.WriteField(this._type);
            row["ForEvent"] = DBHelper.WriteField(this._forEvent);
            row["IsActive"] = DBHelper.WriteField(this._isActive);
            // The parameterless StoreValues overload produces the Values column text.
            row["Values"] = DBHelper.WriteField(this.StoreValues());
            row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
        }
        
        /// <summary>
        /// Removes the macro from its storage after the base delete has run, and then logs the
        /// deletion.
        /// </summary>
        public override void Delete()
        {
            base.Delete();

            // An empty macro (ID zero or below) was never persisted, so it has nothing to remove
            // and no log entry is written.
            if (!this.IsEmpty)
            {
                // physical delete - deletes the macro script physically
                if (this._storageLocation == MacroStorageLocation.Global)
                {
                    // The file is reloaded, the first entry with the same object ID is removed,
                    // and the file is rewritten only when such an entry was found.
                    List<MacroScript> _currentMs = new List<MacroScript>(this._manager.LoadFromFile(this.PhysicalStorageFilePath, true));
                    MacroScript _macroToBeRemoved = null;
                    foreach (MacroScript _ms in _currentMs)
                    {
                        if (_ms.ObjectID == this._objectID)
                        {
                            _macroToBeRemoved = _ms;
                            break;
                        }
                    }
                    if (_macroToBeRemoved != null)
                    {
                        _currentMs.Remove(_macroToBeRemoved);
                        this._manager.SaveToFile(_currentMs.ToArray(), this.PhysicalStorageFilePath);
                    }
                }
                else
                {
                    // Any location other than Global, including Unknown, deletes the table row
                    // whose ID matches, using a parameter rather than string formatting.
                    this.WebProject.DataQuerier.ExecuteNonQuery(
                        "DELETE FROM [MacroScript] \r\n" +
                        "\t\t\t\t\t\tWHERE [ID]=@ID",
                        this.WebProject.DataQuerier.CreateParameterCollection(
                            ((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", ID)),
                        new DataCacheInformation(new string[] { "MacroScript" }));
                }

                // Written for both branches, even when no matching entry was found in the file.
                this.WriteChangeLogEntry(WebChangeLogOperationType.Delete);
            }
        }

        /// <summary>
        /// Runs the checks in order and throws a ValidationException for the first one that fails,
        /// so at most one problem is reported per call.
        /// </summary>
        public override void Validate()
        {
            base.Validate ();

            if (String.IsNullOrEmpty(_name.Trim()))
                throw new ValidationException(Resources.Str_MacroScript_Validate_NameMustBeProvided);
            if (String.IsNullOrEmpty(_scriptCode.Trim()))
                throw new ValidationException(Resources.Str_MacroScript_Validate_MacroscriptMustBeProvided);
            // The object ID must be a valid identifier, and the manager is then asked whether
            // another macro already uses it; this macro's own ID is passed along with it.
            if (!ProducerStringHelper.IsValidIdentifier(_objectID))
                throw new ValidationException(Resources.Str_MacroScript_Validate_IDMustBeAValidIdentifier);
            if (this._manager.IsMacroScriptObjectIDInUse(_objectID, this._id))
                throw new ValidationException(Resources.Str_MacroScript_Validate_IDMustNotBeUsedByAnotherMacroScript);
            if (this._storageLocation == MacroStorageLocation.Unknown)
                throw new ValidationException(Resources.Str_MacroScript_Validate_AMacroStorageLocationMustBeSelected);
            if (this._type == MacroType.Unknown)
                throw new ValidationException(Resources.Str_MacroScript_Validate_MacroScriptTypeMustBeSelected);
            // An event is required only for EventHandler macros; other types may keep Unknown,
            // which Store clears anyway.
            if (this._type == MacroType.EventHandler && this._forEvent == MacroEvent.Unknown)
                throw new ValidationException(Resources.Str_MacroScript_Validate_AnEventMustBeSelected);
        }

        #endregion

        #region ICopyFrom Members

        /// <summary>
        /// Copies every field from another MacroScript; for any other source type only the base
        /// class copy runs.
        /// </summary>
        public override void CopyFrom(DBObjectBase source)
        {
            base.CopyFrom(source);

            // Guards self-copy, which would otherwise rebuild the dictionary from itself.
            if (source != this)
            {
                MacroScript _source = source as MacroScript;
                if (_source != null)
                {
                    this._manager = _source._manager;
                    this._storageLocation = _source._storageLocation;
                    this._physicalStorageFilePath = _source._physicalStorageFilePath;
                    this._id = _source._id;
                    this._name = _source._name;
                    this._description = _source._description;
                    this._objectID = _source._objectID;
                    this._scriptCode = _source._scriptCode;
                    this._type = _source._type;
                    this._forEvent = _source._forEvent;
                    this._isActive = _source._isActive;
                    // The settings are copied into a new dictionary so that a copy or clone can
                    // change its settings without affecting the source.
                    this._dynamicSettings = new StringStringDictionary(_source._dynamicSettings);
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True until the macro has an ID; Store uses this to choose between the Create and Update
        /// log entries, and Delete uses it to skip removal.
        /// </summary>
        public override bool IsEmpty
        {
            get { return this._id <= 0; }
        }
        
        /// <summary>
        /// Gets or sets the storage location.
        /// </summary>
        /// <value>The storage location.</value>
        public MacroStorageLocation StorageLocation
        {
            get { return this._storageLocation; }
            set { this._storageLocation = value; }
        }

        /// <summary>
        /// Gets or sets the physical storage file path.
        /// This is used if the <see cref="P:StorageLocation"/>
        /// is set to <see cref="P:MacroStorageLocation.Global"/>.
        /// </summary>
        /// <value>The physical storage file path.</value>
        public string PhysicalStorageFilePath
        {
            get { return this._physicalStorageFilePath; }
            set { this._physicalStorageFilePath = value; }
        }

        /// <summary>
        /// Read-only from outside; the ID is set only by loading, by StoreValues, by the database
        /// update or by CopyFrom.
        /// </summary>
        public int ID
        {
            get { return this._id; }
        }

        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        public string ObjectID
        {
            get { return this._objectID; }
            set { this._objectID = value; }
        }

        public string ScriptCode
        {
            get { return this._scriptCode; }
            set { this._scriptCode = value; }
        }

        public MacroType Type
        {
            get { return this._type; }
            set { this._type = value; }
        }

        public MacroEvent ForEvent
        {
            get { return this._forEvent; }
            set { this._forEvent = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this script is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            get { return this._isActive; }
            set { this._isActive = value; }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made through it are kept and written out by the
        /// next store.
        /// </summary>
        public StringStringDictionary DynamicSettings
        {
            get { return this._dynamicSettings; }
        }
        
        #endregion

        #region Common Routines

        /// <summary>
        /// Converts the macro <see cref="P:MacroType"/> to string.
        /// </summary>
        /// <param name="type">The <see cref="P:MacroType"/>.</param>
        /// <returns></returns>
        public static string ConvertMacroTypeToString(MacroType type)
        {
            // Returns the localized text that the enum value's description attribute points to in
            // the resources.
            return StringHelper.GetEnumDescription(type);
        }

        /// <summary>
        /// Converts the <see cref="MacroEvent"/> to string.
        /// </summary>
        /// <param name="evt">The event.</param>
        /// <returns></returns>
        public static string ConvertMacroEventToString(MacroEvent evt)
        {
            return StringHelper.GetEnumDescription(evt);
        }

        /// <summary>
        /// Converts the macro storage location to string.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns></returns>
        public static string ConvertMacroStorageLocationToString(MacroStorageLocation location)
        {
            return StringHelper.GetEnumDescription(location);
        }

        /// <summary>
        /// Gets all macro types.
        /// </summary>
        /// <param name="includeUnknown">if set to <c>true</c> [include unknown].</param>
        /// <returns></returns>
        public static MacroType[] GetAllMacroTypes(bool includeUnknown)
        {
            // Unknown is added first only when requested, and the remaining values follow their
            // declaration order.
            List<MacroType> _all = new List<MacroType>();
            if (includeUnknown)
                _all.Add(MacroType.Unknown);
            _all.Add(MacroType.Include);
            _all.Add(MacroType.Callable);
            _all.Add(MacroType.EventHandler);
            return _all.ToArray();
        }

        /// <summary>
        /// Gets all macro events.
        /// </summary>
        /// <param name="includeUnknown">if set to <c>true</c> [include unknown].</param>
        /// <returns></returns>
        public static MacroEvent[] GetAllMacroEvents(bool includeUnknown)
        {
            // Same pattern as GetAllMacroTypes: an optional leading Unknown, then the ten events
            // in declaration order.
            List<MacroEvent> _all = new List<MacroEvent>();
            if (includeUnknown)
                _all.Add(MacroEvent.Unknown);
            _all.Add(MacroEvent.WebProjectLoading);
            _all.Add(MacroEvent.WebProjectLoaded);
            _all.Add(MacroEvent.WebProjectClosing);
            _all.Add(MacroEvent.WebProjectClosed);
            _all.Add(MacroEvent.Building);
            _all.Add(MacroEvent.Built);
            _all.Add(MacroEvent.Publishing);
            _all.Add(MacroEvent.Published);
            _all.Add(MacroEvent.Previewing);
            _all.Add(MacroEvent.Previewed);
            return _all.ToArray();
        }

        /// <summary>
        /// Gets all macro storage locations.
        /// </summary>
        /// <param name="includeUnknown">if set to <c>true</c> [include unknown].</param>
        /// <returns></returns>
        public static MacroStorageLocation[] GetAllMacroStorageLocations(bool includeUnknown)
        {
            // Optional Unknown first, then WebDB and Global.
            List<MacroStorageLocation> _all = new List<MacroStorageLocation>();
            if (includeUnknown)
                _all.Add(MacroStorageLocation.Unknown);
            _all.Add(MacroStorageLocation.WebDB);
            _all.Add(MacroStorageLocation.Global);
            return _all.ToArray();
        }

        /// <summary>
        /// Gets the function signature.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="evt">The evt.</param>
        /// <returns></returns>
        public static string GetFunctionSignature(MacroType type, MacroEvent evt)
        {
            // Maps the type, and for event handlers the event, to a signature string; values
            // outside the listed cases fall into the default branch together with Unknown.
            switch (type)
            {
                default:
                case MacroScript.MacroType.Unknown:
                    return "void f()";
                case MacroScript.MacroType.Include:
                    return "void f()";
                case MacroScript.MacroType.Callable:
                    return "void f()";
                case MacroScript.MacroType.EventHandler:
                    switch (evt)
                    {
                        default:
                        case MacroScript.MacroEvent.Unknown:
                            return "void f()";
                        case MacroScript.MacroEvent.WebProjectLoading:
                            return "void f()";
                        case MacroScript.MacroEvent.WebProjectLoaded:
                            return "void f()";
                        case MacroScript.MacroEvent.WebProjectClosing:
                            return "void f()";
                        case MacroScript.MacroEvent.WebProjectClosed:
                            return "void f()";
                        case MacroScript.MacroEvent.Building:
                            return "void f()";
                        case MacroScript.MacroEvent.Built:
                            return "void f()";
                        case MacroScript.MacroEvent.Publishing:
                            return "void f()";
                        case MacroScript.MacroEvent.Published:
                            return "void f()";
                        case MacroScript.MacroEvent.Previewing:
                            return "void f()";
                        case MacroScript.MacroEvent.Previewed:
                            return "void f()";
                    }
            }
        }
        
        #endregion

        #region Helpers

        private static string StoreCoreValues()
        {
            string _rawString = string.Empty;
            return _rawString;
        }

        private void LoadCoreValues(string rawString)
        {
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Any object that is not a MacroScript, including null, compares as -1, so it sorts after
        /// this instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo(obj as MacroScript);
        }

        #endregion

        #region IComparable<MacroScript> Members

        /// <summary>
        /// Equal IDs end the comparison at once; otherwise names decide, and equal names fall back
        /// to the event's localized description, so sort order can change with the UI language.
        /// </summary>
        public int CompareTo(MacroScript other)
        {
            if (other == null)
                return -1;
            // For example, two macros with ID 5 compare as 0 even when their names differ, while
            // IDs 3 and 7 with names "B" and "A" compare by name and give a positive result.
            int _result = this._id.CompareTo(other._id);
            if (_result == 0)
                return 0;
            _result = this._name.CompareTo(other._name);
            if (_result == 0)
                _result = ConvertMacroEventToString(this._forEvent).CompareTo(ConvertMacroEventToString(other._forEvent));
            return _result;
        }

        #endregion

        #region IEquatable<MacroScript> Members

        /// <summary>
        /// Equality reuses CompareTo, so it means "same ID", or different IDs with the same name
        /// and event description; null is never equal.
        /// </summary>
        public bool Equals(MacroScript other)
        {
            return CompareTo(other) == 0;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Builds a new instance for the same project and manager, then CopyFrom copies every
        /// field, including a separate copy of the dynamic settings.
        /// </summary>
        public object Clone()
        {
            MacroScript _result = new MacroScript(this.WebProject, this._manager);
            _result.CopyFrom(this);
            return _result;
        }

        #endregion
    }


    /// <summary>
    /// Carries the project being previewed and a path, both fixed at construction and exposed
    /// read-only.
    /// </summary>
    public class EventArgsPreviewing : EventArgsBase
    {
        private readonly WebProject _webProject;
        private readonly string _path;

        public EventArgsPreviewing(WebProject webProject, string path)
        {
            this._webProject = webProject;
            this._path = path;
        }

        public WebProject WebProject
        {
            get { return this._webProject; }
        }

        public string Path
        {
            get { return this._path; }
        }
    }
}
