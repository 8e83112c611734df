/*
 * Models one queued publish file operation stored in the PublishFileOperationJob table. Load and
 * Store map the Date, Path, DynamicSettings and Type columns on top of the base fields, and Delete
 * removes the row by ID. Dynamic settings arrive as raw XML and are parsed only on first use,
 * whether through DynamicSettings, Store or CopyFrom. Equality and ordering go through
 * FieldCompare, and the hash mixes the base hash with the same operation type and path. Clone
 * creates an instance for the same project and fills it through CopyFrom.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing {

    [DebuggerDisplay("ID = {ID}, OriginalType = {OriginalType}, OriginalID = {OriginalID}, UserReadableName = {UserReadableName}, OperationType = {_operationType}")]
    public class PublishFileOperationJobInfo : WebFileOperationJobInfo, IComparable, IComparable<PublishFileOperationJobInfo>, IEqualityComparer<PublishFileOperationJobInfo>, IEquatable<PublishFileOperationJobInfo>, ISimpleNameValueStorage {

        /// <summary>
        /// Copied by CopyFrom, but not used by FieldCompare, the hash, Load or Store.
        /// </summary>
        bool _allowDuplicatesInDB;

        /// <summary>
        /// Takes only the project, folder, original ID and type, and readable name from the source,
        /// so operation type, path and settings start empty and Date is the time of construction.
        /// </summary>
        public PublishFileOperationJobInfo(WebFileOperationJobInfo source) : base(source.WebProject) {
            ProjectFolderID = source.ProjectFolderID;
            OriginalID = source.OriginalID;
            OriginalType = source.OriginalType;
            UserReadableName = source.UserReadableName;
        }

        public PublishFileOperationJobInfo(WebProject webProject) : base(webProject) {
        }

        public PublishFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, bool isPublishingAsset) : base(webProject, originalID, originalType, isPublishingAsset) {
        }

        public PublishFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, bool isPublishingAsset, string userReadableName) : base(webProject, originalID, originalType, isPublishingAsset, userReadableName) {
        }

        PublishFileOperationType _operationType;
        public PublishFileOperationType OperationType {
            get { return _operationType; }
            set { _operationType = value; }
        }

        /// <summary>
        /// Set to local time when the object is created; Load replaces it with the stored value.
        /// </summary>
        DateTime _date = DateTime.Now;
        public DateTime Date {
            get { return _date; }
            set { _date = value; }
        }

        string _path;
        /// <summary>
        /// Holds the path relative to the project's base folder; AbsolutePath converts to and from
        /// this form on each access.
        /// </summary>
        public string RelativePath {
            get { return _path; }
            set { _path = value; }
        }

        StringStringDictionary _dynamicSettings;
        /// <summary>
        /// Holds unparsed XML from Load or CopyFrom until the first read of DynamicSettings turns
        /// it into _dynamicSettings.
        /// </summary>
        string _rawDynamicSettingsXml;
        public StringStringDictionary DynamicSettings {
            get {
                checkReadRawDynamicSettingsXml();
                return _dynamicSettings;
            }
        }

        /// <summary>
        /// Uses the base folder as it is when called, so changing that folder changes the absolute
        /// path returned for the same stored relative path.
        /// </summary>
        public string AbsolutePath {
            get { return ZlpPathHelper.GetAbsolutePath(_path, WebProject.SettingsGeneral.BaseFolder.FullName); }
            set { _path = ZlpPathHelper.GetRelativePath(WebProject.SettingsGeneral.BaseFolder.FullName, value); }
        }

        /// <summary>
        /// Falls back to RelativePath when the base name is null or empty, so unnamed jobs are
        /// shown by their path.
        /// </summary>
        public override string UserReadableName {
            get {
                if (!String.IsNullOrEmpty(base.UserReadableName))
                    return base.UserReadableName;
                return RelativePath;
            }
            set {
                base.UserReadableName = value;
            }
        }

        public bool AllowDuplicatesInDB {
            get { return _allowDuplicatesInDB; }
            set { _allowDuplicatesInDB = value; }
        }

        int IComparable.CompareTo(object obj) {
            return FieldCompare(this, (PublishFileOperationJobInfo)obj);
        }

        int IComparable<PublishFileOperationJobInfo>.CompareTo(PublishFileOperationJobInfo other) {
            return FieldCompare(this, other);
        }

        bool IEqualityComparer<PublishFileOperationJobInfo>.Equals(PublishFileOperationJobInfo x, PublishFileOperationJobInfo y) {
            return FieldCompare(x, y) == 0;
        }

        /// <summary>
        /// Hands off to the instance GetHashCode override, which hashes the same fields
        /// FieldCompare checks.
        /// </summary>
        int IEqualityComparer<PublishFileOperationJobInfo>.GetHashCode(PublishFileOperationJobInfo obj) {
            return obj.GetHashCode();
        }

        bool IEquatable<PublishFileOperationJobInfo>.Equals(PublishFileOperationJobInfo other) {
            return FieldCompare(this, other) == 0;
        }

        public override void Load(DataRow row) {
            base.Load(row);
            DBHelper.ReadField(out _date, row["Date"]);
            DBHelper.ReadField(out _path, row["Path"]);
            // Kept raw here and parsed only when the settings are first needed.
            DBHelper.ReadField(out _rawDynamicSettingsXml, row["DynamicSettings"]);

            int i;
            // The operation type is stored as its integer value and cast back to the enum.
            DBHelper.ReadField(out i, row["Type"]);
            _operationType = (PublishFileOperationType)i;
        }

        public override void Store(DataRow row) {
            base.Store(row);
            row["Date"] = DBHelper.WriteField(_date);
            row["Path"] = DBHelper.WriteField(_path);
            // Writes the parsed dictionary, reading any raw XML loaded earlier first.
            row["DynamicSettings"] = DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(DynamicSettings));
            row["Type"] = DBHelper.WriteField((int)_operationType);
        }

        /// <summary>
        /// Does nothing for read-only projects or for jobs with no database ID yet (zero or
        /// negative).
        /// </summary>
        public void Delete() {
            if (WebProject.IsReadOnly)
                return;
            if (ID <= 0)
                return;
            const string SQL = @"DELETE
    					FROM [PublishFileOperationJob] 
	    				WHERE [ID]=@ID";
            // The table name is passed as cache information together with the parameterized
            // delete.
            WebProject.DataQuerier.ExecuteNonQuery(
                SQL,
                WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", ID)),
                new DataCacheInformation(new[] { "PublishFileOperationJob" }));
        }

        /// <summary>
        /// Parses the raw XML once and clears it, so later calls reuse the same dictionary. If no
        /// dictionary exists afterwards, an empty one is created, so DynamicSettings never returns
        /// null.
        /// </summary>
        void checkReadRawDynamicSettingsXml() {
            if (!String.IsNullOrEmpty(_rawDynamicSettingsXml)) {
                _dynamicSettings = WebEntityBase.LoadDynamicSettings(_rawDynamicSettingsXml);
                _rawDynamicSettingsXml = null;
            }
            if (_dynamicSettings == null) {
                _dynamicSettings = new StringStringDictionary();
            }
        }

        protected override void CopyFrom(object source) {
            base.CopyFrom(source);
            PublishFileOperationJobInfo sourceOfThisType = source as PublishFileOperationJobInfo;
            // A source of another type supplies only the base fields.
            if (sourceOfThisType == null)
                return;
            _operationType = sourceOfThisType._operationType;
            _date = sourceOfThisType._date;
            _path = sourceOfThisType._path;
            _allowDuplicatesInDB = sourceOfThisType._allowDuplicatesInDB;
            // Copies the current settings of the source as XML, so the copy has its own dictionary.
            _rawDynamicSettingsXml = WebEntityBase.StoreDynamicSettings(sourceOfThisType.DynamicSettings);
            // Cleared so the next access parses the copied XML into a fresh dictionary instead of
            // keeping this object's old one.
            _dynamicSettings = null;
        }

        public override bool Equals(object obj) {
            PublishFileOperationJobInfo otherOfThisType = obj as PublishFileOperationJobInfo;
            if (otherOfThisType == null)
                return false;
            return FieldCompare(this, otherOfThisType) == 0;
        }

        /// <summary>
        /// Orders by the base comparison first, then operation type, then path by ordinal
        /// comparison. A null sorts after any instance. For example, with equal base fields and
        /// types, paths "a" and "b" give a negative result.
        /// </summary>
        static int FieldCompare(PublishFileOperationJobInfo a, PublishFileOperationJobInfo b) {
            if (a == null && b == null)
                return 0;
            if (a == null)
                return 1;
            if (b == null)
                return -1;

            int baseCompare = WebFileOperationJobInfo.FieldCompare(a, b);
            if (baseCompare == 0) {
                int operationTypeCompare = a._operationType.CompareTo(b._operationType);
                int pathCompare = String.CompareOrdinal(a._path, b._path);
                if (operationTypeCompare != 0)
                    return operationTypeCompare;
                return pathCompare;
            } else
                return baseCompare;
        }

        public override int GetHashCode() {
            // Builds a string such as "<base hash>-<type>-<path>"; a null path leaves the last
            // part empty.
            return String.Format("{0}-{1}-{2}", base.GetHashCode(), _operationType, _path).GetHashCode();
        }

        public static bool operator ==(PublishFileOperationJobInfo a, PublishFileOperationJobInfo b) {
            // Casts to object so the null checks do not call this operator again.
            if ((object)a == null && (object)b == null)
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(PublishFileOperationJobInfo a, PublishFileOperationJobInfo b) {
            if ((object)a == null && (object)b == null)
                return false;
            if ((object)a == null || (object)b == null)
                return true;
            return !a.Equals(b);
        }

        public override object Clone() {
            // The new instance uses the same WebProject object; CopyFrom then fills in every other
            // field.
            PublishFileOperationJobInfo c = new PublishFileOperationJobInfo(WebProject);
            c.CopyFrom(this);
            return c;
        }
    }
}
