/*
 * Describes one file operation job tied to a web project. Equality, hashing and ordering look only
 * at its original ID and original type, never at its own ID or name. Each constructor assigns a
 * temporary ID through CreateID; Load replaces it and the other fields from a DataRow, and Store
 * writes them back. Clone and CopyFrom carry every field, the ID included, across instances.
 * Equals, both CompareTo methods and the equality comparer all route through FieldCompare, so they
 * stay consistent with each other and with GetHashCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
    [DebuggerDisplay("ID = {ID}, OriginalType = {OriginalType}, UserReadableName = {UserReadableName}")]
    public class WebFileOperationJobInfo : ICloneable, IComparable, IComparable<WebFileOperationJobInfo>, IEqualityComparer<WebFileOperationJobInfo>, IEquatable<WebFileOperationJobInfo>
    {
        /// <summary>
        /// Holds the negated random number from CreateID until Load or CopyFrom replaces it.
        /// IsEmpty treats any value of zero or below as empty.
        /// </summary>
        private int _id;

        private bool _isPublishingAsset;

        private int _originalID;

        private FileOperationOriginalType _originalType = FileOperationOriginalType.Other;

        private int _originalSubType;

        private int _projectFolderID;

        private int _templateID;

        private string _userReadableName;

        /// <summary>
        /// Each constructor assigns the temporary ID first, then the project and whichever fields
        /// it receives. Unset fields keep their defaults, so OriginalType stays Other unless it is
        /// passed in.
        /// </summary>
        protected WebFileOperationJobInfo(WebProject webProject)
        {
            CreateID();
            WebProject = webProject;
        }

        protected WebFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType)
        {
            CreateID();
            WebProject = webProject;
            _originalID = originalID;
            _originalType = originalType;
        }

        protected WebFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, string userReadableName)
        {
            CreateID();
            WebProject = webProject;
            _originalID = originalID;
            _originalType = originalType;
            _userReadableName = userReadableName;
        }

        protected WebFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, bool isPublishingAsset)
        {
            CreateID();
            WebProject = webProject;
            _originalID = originalID;
            _originalType = originalType;
            _isPublishingAsset = isPublishingAsset;
        }

        protected WebFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, bool isPublishingAsset, string userReadableName)
        {
            CreateID();
            WebProject = webProject;
            _originalID = originalID;
            _originalType = originalType;
            _isPublishingAsset = isPublishingAsset;
            _userReadableName = userReadableName;
        }

        public WebProject WebProject { get; private set; }

        public bool IsEmpty => _id <= 0;

        public int ID
        {
            get { return _id; }
            protected set { _id = value; }
        }

        public virtual int OriginalID
        {
            get { return _originalID; }
            set { _originalID = value; }
        }

        public FileOperationOriginalType OriginalType
        {
            get { return _originalType; }
            set { _originalType = value; }
        }

        public int TemplateID
        {
            get { return _templateID; }
            set { _templateID = value; }
        }

        public int OriginalSubType
        {
            get { return _originalSubType; }
            set { _originalSubType = value; }
        }

        public bool IsPublishingAsset
        {
            get { return _isPublishingAsset; }
            set { _isPublishingAsset = value; }
        }

        public int ProjectFolderID
        {
            get { return _projectFolderID; }
            set { _projectFolderID = value; }
        }

        public virtual string UserReadableName
        {
            get { return _userReadableName; }
            set { _userReadableName = value; }
        }

        /// <summary>
        /// Builds a base-type instance and copies every field into it, ID included, so the clone
        /// equals the source and shares its ID. It keeps the base type unless a derived class
        /// overrides this method.
        /// </summary>
        public virtual object Clone()
        {
            var destination = new WebFileOperationJobInfo(WebProject);
            destination.CopyFrom(this);

            return destination;
        }

        /// <summary>
        /// The cast throws InvalidCastException for other types. A null argument casts to null, and
        /// FieldCompare then returns -1, placing this instance first.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            return FieldCompare(this, (WebFileOperationJobInfo)obj);
        }

        int IComparable<WebFileOperationJobInfo>.CompareTo(WebFileOperationJobInfo other)
        {
            return FieldCompare(this, other);
        }

        bool IEqualityComparer<WebFileOperationJobInfo>.Equals(WebFileOperationJobInfo x, WebFileOperationJobInfo y)
        {
            return FieldCompare(x, y) == 0;
        }

        /// <summary>
        /// Delegates to the instance's own GetHashCode, which hashes the same two fields that
        /// FieldCompare checks.
        /// </summary>
        int IEqualityComparer<WebFileOperationJobInfo>.GetHashCode(WebFileOperationJobInfo obj)
        {
            return obj.GetHashCode();
        }

        bool IEquatable<WebFileOperationJobInfo>.Equals(WebFileOperationJobInfo other)
        {
            return FieldCompare(this, other) == 0;
        }

        /// <summary>
        /// Reads the stored ID together with the other fields, replacing the temporary one from
        /// CreateID; WebProject is left unchanged.
        /// </summary>
        public virtual void Load(DataRow row)
        {
            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _templateID, row["TemplateID"]);
            DBHelper.ReadField(out _originalSubType, row["OriginalSubType"]);
            DBHelper.ReadField(out _originalID, row["OriginalID"]);
            DBHelper.ReadField(out _projectFolderID, row["ProjectFolderID"]);
            DBHelper.ReadField(out _userReadableName, row["UserReadableName"]);
            // This column is optional; when the table lacks it, the flag keeps its current value.
            if (row.Table.Columns.Contains("IsPublishingAsset"))
            {
                DBHelper.ReadField(out _isPublishingAsset, row["IsPublishingAsset"]);
            }
            // OriginalType is stored as its integer value and cast back without a range check, so
            // an unknown number becomes an unnamed enum value.
            var fileOperationOriginalTypeInDb = new int();
            DBHelper.ReadField(out fileOperationOriginalTypeInDb, row["OriginalType"]);
            _originalType = (FileOperationOriginalType)fileOperationOriginalTypeInDb;
        }

        /// <summary>
        /// Writes every field except ID, leaving the row's ID column as it is. The name is cut to
        /// 250 characters before writing.
        /// </summary>
        public virtual void Store(DataRow row)
        {
            row["TemplateID"] = DBHelper.WriteField(TemplateID);
            row["OriginalSubType"] = DBHelper.WriteField(OriginalSubType);
            row["OriginalID"] = DBHelper.WriteField(OriginalID);
            row["ProjectFolderID"] = DBHelper.WriteField(_projectFolderID);
            row["OriginalType"] = DBHelper.WriteField((int)_originalType);
            row["UserReadableName"] = DBHelper.WriteField(LimitStringLength(_userReadableName, 250));
            if (row.Table.Columns.Contains("IsPublishingAsset"))
            {
                row["IsPublishingAsset"] = DBHelper.WriteField(_isPublishingAsset);
            }
        }

        /// <summary>
        /// Null or empty text, or a maxLength of zero or less, comes back unchanged. For example,
        /// "abcdef" with 4 gives "abcd", while "abc" with 4 stays "abc".
        /// </summary>
        protected static string LimitStringLength(string text, int maxLength)
        {
            if (string.IsNullOrEmpty(text) || maxLength <= 0)
            {
                return text;
            }
            if (text.Length > maxLength)
            {
                return text.Substring(0, maxLength);
            }
            return text;
        }

        /// <summary>
        /// A source that is not a WebFileOperationJobInfo is ignored without error, leaving this
        /// instance unchanged.
        /// </summary>
        protected virtual void CopyFrom(object source)
        {
            var sourceFileOperation = source as WebFileOperationJobInfo;
            if (sourceFileOperation != null)
            {
                WebProject = sourceFileOperation.WebProject;
                _id = sourceFileOperation._id;

                _originalID = sourceFileOperation._originalID;
                _originalType = sourceFileOperation._originalType;
                _isPublishingAsset = sourceFileOperation._isPublishingAsset;
                _userReadableName = sourceFileOperation._userReadableName;
                _projectFolderID = sourceFileOperation._projectFolderID;
                _templateID = sourceFileOperation._templateID;
                _originalSubType = sourceFileOperation._originalSubType;
            }
        }

        public override bool Equals(object obj)
        {
            var fo = obj as WebFileOperationJobInfo;
            if (fo == null)
            {
                return false;
            }
            return FieldCompare(this, fo) == 0;
        }

        /// <summary>
        /// Two nulls compare equal, and a null sorts after any non-null value. Otherwise OriginalID
        /// decides, and OriginalType breaks ties by its underlying value. For example, IDs 3 and 7
        /// give a negative result whatever the types, while two items both with ID 5 are ordered by
        /// type alone.
        /// </summary>
        protected static int FieldCompare(WebFileOperationJobInfo a, WebFileOperationJobInfo b)
        {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
            {
                return 0;
            }
            if (ReferenceEquals(a, null))
            {
                return 1;
            }
            if (ReferenceEquals(b, null))
            {
                return -1;
            }

            int originalIDResult = a._originalID.CompareTo(b._originalID);
            int originalTypeResult = a._originalType.CompareTo(b._originalType);

            return originalIDResult == 0 ? originalTypeResult : originalIDResult;
        }

        /// <summary>
        /// Hashes the same two fields FieldCompare uses, for example "12-Other" for ID 12 of type
        /// Other, so equal objects hash alike. Because both fields are settable, changing them
        /// while the object is a key in a hash set or dictionary makes it unfindable there.
        /// </summary>
        public override int GetHashCode()
        {
            return $"{_originalID}-{_originalType}".GetHashCode();
        }

        /// <summary>
        /// The null checks run here because Equals would otherwise be called on a null reference.
        /// Two nulls are equal; exactly one null is unequal.
        /// </summary>
        public static bool operator ==(WebFileOperationJobInfo a, WebFileOperationJobInfo b)
        {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(WebFileOperationJobInfo a, WebFileOperationJobInfo b)
        {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
            {
                return false;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return true;
            }
            return !a.Equals(b);
        }

        /// <summary>
        /// Throws if the ID is already nonzero, so it works only once per instance, before Load or
        /// CopyFrom sets an ID.
        /// </summary>
        private void CreateID()
        {
            if (_id != 0)
            {
                throw new Exception("Only call CreateID() in the constructor.");
            }
            _id = -RandomHelper.GetNextRandomNumber();
        }
    }
}
