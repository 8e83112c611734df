/*
 * Holds one version record of an article, database or asset item, kept in the version table that
 * AssociatedType selects through AssociatedTableName. Load fills the fields from a DataRow. The
 * public Store opens an updater on the row whose ID matches VersionID, lets the protected Store
 * overload write the columns, and then saves. Both Store methods and GetNextVersionNumber depend
 * on the WebProject and AssociatedType set by the constructor. Users are kept only as SAM names
 * and looked up through the project's user manager when asked for, and ordering and equality
 * compare VersionNumber alone.
 */
using System;
using System.Data;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning
{
    public class WebVersionInformation : WebObjectBase, IComparable, IComparable<WebVersionInformation>, IEquatable<WebVersionInformation>, ICloneableExtended
    {
        /// <summary>
        /// Database key of this version row; zero or less marks an object that is not stored yet
        /// (see IsEmpty), and Update receives it by ref after a save.
        /// </summary>
        private int _versionID;
        private int _versionNumber;
        /// <summary>
        /// ID of the item this version belongs to, written to VersionAssociatedID; it limits
        /// GetNextVersionNumber to that item's versions.
        /// </summary>
        private int _associatedID;
        private DateTime _modifiedDate;
        private string _modifiedUserSamName;
        private string _modifiedComment;
        private DateTime _releasedDate;
        private string _releasedUserName;
        private string _releasedComment;

        /// <summary>
        /// Internal
        /// </summary>
        /// <returns></returns>
        public int GetNextVersionNumber()
        {
            // An associated ID of zero or less gets 1 without any query, because no stored
            // versions can belong to it.
            if (this._associatedID <= 0)
            {
                return 1;
            }

            // Takes the highest VersionNumber stored for the same associated item in
            // AssociatedTableName and adds one; for example, stored versions 1, 2 and 3 give 4.
            // The cache information is keyed by the same table name.
            object result =
                WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT (MAX(VersionNumber) + 1)
							FROM [{0}]
							WHERE [VersionAssociatedID]={1}", this.AssociatedTableName, this._associatedID),
                        new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(this.AssociatedTableName));
            return Convert.ToInt32(result);
        }

        /// <summary>
        /// Project and type can only be set here or by CopyFrom, and the type decides which table
        /// every query and update uses.
        /// </summary>
        public WebVersionInformation(WebProject webProject, AssociatedVersionType associatedType)
        {
            WebProject = webProject;
            AssociatedType = associatedType;
        }

        public override void Load(DataRow row)
        {
            base.Load(row);

            // The same column names are read whatever AssociatedType is, so each table that
            // AssociatedTableName can return needs all of them.
            DBHelper.ReadField(out this._versionID, row["VersionID"]);
            DBHelper.ReadField(out this._versionNumber, row["VersionNumber"]);
            DBHelper.ReadField(out this._associatedID, row["VersionAssociatedID"]);
            DBHelper.ReadField(out this._modifiedDate, row["VersionModifiedDate"]);
            DBHelper.ReadField(out this._modifiedUserSamName, row["VersionModifiedUserName"]);
            DBHelper.ReadField(out this._modifiedComment, row["VersionModifiedComment"]);
            DBHelper.ReadField(out this._releasedDate, row["VersionReleasedDate"]);
            DBHelper.ReadField(out this._releasedUserName, row["VersionReleasedUserName"]);
            DBHelper.ReadField(out this._releasedComment, row["VersionReleasedComment"]);
        }

        public override void Store(StoreInformation outputInformation)
        {
            base.Store(outputInformation);

            using (Ralvenor.VoyagerLibrary.Data.Base.IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
            {
                // The selection is by [ID] equal to _versionID, so the updater works on this
                // version's own row.
                updater.Open(new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(AssociatedTableName),
                    string.Format(@"SELECT * 
						FROM [{0}] 
						WHERE [ID]={1}", this.AssociatedTableName, this._versionID));

                DataRow row = updater.CheckGetOrAddNewRow();
                this.Store(row, outputInformation);
                // _versionID is passed by ref, so Update can assign the row key back into this
                // object.
                updater.Update(ref this._versionID, this.AssociatedTableName);
            }
        }

        protected override void Store(DataRow row, StoreInformation outputInformation)
        {
            base.Store(row, outputInformation);

            // A version number of zero or less is stored as 1 and also kept in the field, so an
            // unset number becomes the first version. VersionID itself is not written to the row.
            if (this._versionNumber <= 0)
            {
                this._versionNumber = 1;
            }

            row["VersionNumber"] = DBHelper.WriteField(this._versionNumber);
            row["VersionAssociatedID"] = DBHelper.WriteField(this._associatedID);
            row["VersionModifiedDate"] = DBHelper.WriteField(this._modifiedDate);
            row["VersionModifiedUserName"] = DBHelper.WriteField(this._modifiedUserSamName);
            row["VersionModifiedComment"] = DBHelper.WriteField(this._modifiedComment);
            row["VersionReleasedDate"] = DBHelper.WriteField(this._releasedDate);
            row["VersionReleasedUserName"] = DBHelper.WriteField(this._releasedUserName);
            row["VersionReleasedComment"] = DBHelper.WriteField(this._releasedComment);
        }

        public override void CopyFrom(WebObjectBase source, StoreInformation outputInformation)
        {
            base.CopyFrom(source, outputInformation);

            // Only a WebVersionInformation source copies the version fields; other sources get
            // only the base copy. WebProject and AssociatedType are copied too, so the target can
            // change tables.
            WebVersionInformation src = source as WebVersionInformation;
            if (src != null)
            {
                WebProject = src.WebProject;
                AssociatedType = src.AssociatedType;
                _versionID = src._versionID;
                _versionNumber = src._versionNumber;
                _associatedID = src._associatedID;
                _modifiedDate = src._modifiedDate;
                _modifiedUserSamName = src._modifiedUserSamName;
                _modifiedComment = src._modifiedComment;
                _releasedDate = src._releasedDate;
                _releasedUserName = src._releasedUserName;
                _releasedComment = src._releasedComment;
            }
        }

        /// <summary>
        /// Internal
        /// </summary>
        public void ClearReleaseInfo()
        {
            // Release fields go back to DateTime.MinValue and null, and a following Store writes
            // those values to the three VersionReleased columns.
            this._releasedDate = DateTime.MinValue;
            this._releasedUserName = null;
            this._releasedComment = null;
        }

        public override bool IsEmpty
        {
            // A version counts as empty until it has a positive VersionID, that is, until it has
            // been loaded or stored.
            get { return this._versionID <= 0; }
        }

        public WebProject WebProject { get; private set; }

        public string AssociatedTableName
        {
            get
            {
                // Article and Database both map to PageItemVersion, the three asset types map to
                // AssetVersion, and any other type yields an empty string.
                return AssociatedType == AssociatedVersionType.Article
                    ? "PageItemVersion" : AssociatedType == AssociatedVersionType.Database
                    ? "PageItemVersion" : AssociatedType == AssociatedVersionType.FileAsset
                    || AssociatedType == AssociatedVersionType.ImageAsset
                    || AssociatedType == AssociatedVersionType.UnversionedAsset
                    ? "AssetVersion" : string.Empty;
            }
        }

        public AssociatedVersionType AssociatedType { get; private set; }

        public int VersionID
        {
            get { return _versionID; }
            set { _versionID = value; }
        }

        public int VersionNumber
        {
            get { return _versionNumber; }
            set { _versionNumber = value; }
        }

        public int AssociatedID
        {
            get { return _associatedID; }
            set { _associatedID = value; }
        }

        public DateTime ModifiedDate
        {
            get { return _modifiedDate; }
            set { _modifiedDate = value; }
        }

        public string ModifiedUserSamName
        {
            get { return this._modifiedUserSamName; }
            set { this._modifiedUserSamName = value; }
        }

        public WebUser ModifiedUser
        {
            get
            {
                // A missing name returns null without calling the user manager; inactive users are
                // included in the lookup, so versions by disabled accounts still resolve.
                return string.IsNullOrEmpty(this._modifiedUserSamName)
                    ? null
                    : WebProject.UserManager.GetUserBySamName(this._modifiedUserSamName, UserRetrieveActiveMode.ActiveAndInactive);
            }
            set
            {
                // A null or empty user clears the stored name; otherwise only the user's SamName
                // is kept.
                this._modifiedUserSamName = EmptyHelper.IsNullOrEmpty(value)
                    ? null : value.SamName;
            }
        }

        public string ModifiedUserNameIntelligent
        {
            get
            {
                // Null when no name is stored or the user manager finds no matching active or
                // inactive user; otherwise that user's NameIntelli.
                if (string.IsNullOrEmpty(_modifiedUserSamName))
                {
                    return null;
                }

                WebUser user = WebProject.UserManager.GetUserBySamName(_modifiedUserSamName, UserRetrieveActiveMode.ActiveAndInactive);
                return EmptyHelper.IsNullOrEmpty(user) ? null : user.NameIntelli;
            }
        }

        public string ModifiedComment
        {
            get { return _modifiedComment; }
            set { _modifiedComment = value; }
        }

        public DateTime ReleasedDate
        {
            get { return _releasedDate; }
            set { _releasedDate = value; }
        }

        public string ReleasedUserName
        {
            get { return _releasedUserName; }
            set { _releasedUserName = value; }
        }

        public string ReleasedUserNameIntelligent
        {
            get
            {
                // Same lookup as ModifiedUserNameIntelligent, applied to the release user name.
                if (string.IsNullOrEmpty(_releasedUserName))
                {
                    return null;
                }

                WebUser user = WebProject.UserManager.GetUserBySamName(_releasedUserName, UserRetrieveActiveMode.ActiveAndInactive);
                return EmptyHelper.IsNullOrEmpty(user) ? null : user.NameIntelli;
            }
        }

        public string ReleasedComment
        {
            get { return _releasedComment; }
            set { _releasedComment = value; }
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Any object that is not a WebVersionInformation becomes null and so compares as -1.
            return CompareTo(obj as WebVersionInformation);
        }

        #endregion

        #region IComparable<WebVersionInformation> Members

        // This method returns an integer greater than, less than, or equal to zero, corresponding to 
        // whether the current object is greater than, less than, or equal to the given object. 
        public int CompareTo(WebVersionInformation other)
        {
            // A null other gives -1. Otherwise only VersionNumber decides, so versions of
            // different items with the same number compare as 0.
            if (other == null)
            {
                return -1;
            }

            return VersionNumber.CompareTo(other.VersionNumber);
        }

        #endregion

        #region IEquatable<WebVersionInformation> Members

        public bool Equals(WebVersionInformation other)
        {
            // Equality is VersionNumber equality, so two version 3 records of different items are
            // equal.
            return CompareTo(other) == 0;
        }

        #endregion

        #region ICloneableExtended Members

        public object Clone(StoreInformation outputInformation)
        {
            // The clone gets the same project and type through the constructor, and then CopyFrom
            // copies every field, including VersionID, so storing the clone targets the same row.
            WebVersionInformation clone = new WebVersionInformation(WebProject, AssociatedType);
            clone.CopyFrom(this, outputInformation);
            return clone;
        }

        #endregion

    }
}
