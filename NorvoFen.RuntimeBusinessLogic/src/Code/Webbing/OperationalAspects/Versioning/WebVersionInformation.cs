/*
 * Holds one version record of an article, database or asset item, and reads and writes it in a
 * version table chosen by the associated type. Load fills the fields from a row. Store opens the
 * row with the same version ID, or a new one, fills it through Store(DataRow), and lets the
 * updater write the row's ID back. Versions compare and count as equal by version number alone.
 * User names are kept as plain strings and are turned into users of the project, active or not,
 * only when the user-facing properties are read.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using Ralvenor.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Core;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning
{
	[ComVisible(true)]
	public class WebVersionInformation : DBObjectBase, IComparable, IComparable<WebVersionInformation>, IEquatable<WebVersionInformation>, ICloneable
	{
		/// <summary>
		/// With no associated item yet the first number is 1; otherwise it is one more than the
		/// highest number stored for that item, so stored numbers 1, 2 and 4 give 5.
		/// </summary>
		public int GetNextVersionNumber()
		{
			if (_associatedID <= 0) return 1;
			return Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue(string.Format
				(@"SELECT (MAX(VersionNumber) + 1)
							FROM [{0}]
							WHERE [VersionAssociatedID]={1}",
				this.AssociatedTableName, _associatedID),
				new Ralvenor.EnterpriseLibrary.Data.Caching.DataCacheInformation(this.AssociatedTableName)));
		}

		private WebProject _webProject;
		private AssociatedVersionType _associatedType;
		/// <summary>
		/// _versionID keys this record's own row, while _associatedID names the item the version
		/// belongs to and drives GetNextVersionNumber.
		/// </summary>
		private int _versionID;
		private int _versionNumber;
		private int _associatedID;
		private DateTime _modifiedDate;
		/// <summary>
		/// Holds a SAM name rather than a display name; ModifiedUser and ModifiedUserNameIntelli
		/// look the user up from it.
		/// </summary>
		private string _modifiedUserSamName;
		private string _modifiedComment;
		private DateTime _releasedDate;
		private string _releasedUserName;
		private string _releasedComment;
		#region constructing

		/// <summary>
		/// The associated type fixes the table used by every query, and after construction only
		/// CopyFrom changes it.
		/// </summary>
		public WebVersionInformation(WebProject webProject, AssociatedVersionType associatedType)
		{
			_webProject = webProject;
			_associatedType = associatedType;
		}
		#endregion constructing
		#region saving and loading
		public override void Load(DataRow row)
		{
			// The base class reads its columns first, then the version columns are read through
			// DBHelper.ReadField.
			base.Load(row);
			DBHelper.ReadField(out _versionID, row["VersionID"]);
			DBHelper.ReadField(out _versionNumber, row["VersionNumber"]);
			DBHelper.ReadField(out _associatedID, row["VersionAssociatedID"]);
			DBHelper.ReadField(out _modifiedDate, row["VersionModifiedDate"]);
			DBHelper.ReadField(out _modifiedUserSamName, row["VersionModifiedUserName"]);
			DBHelper.ReadField(out _modifiedComment, row["VersionModifiedComment"]);
			DBHelper.ReadField(out _releasedDate, row["VersionReleasedDate"]);
			DBHelper.ReadField(out _releasedUserName, row["VersionReleasedUserName"]);
			DBHelper.ReadField(out _releasedComment, row["VersionReleasedComment"]);
		}

		public override void Store()
		{
			base.Store();
			// The using block disposes the updater even when a step inside throws.
			using (var adoNetUpdater = this.WebProject.DataQuerier.CreateUpdater())
			{
				// The select finds the row whose ID equals _versionID; a version that IsEmpty
				// reports as unsaved carries an ID at or below 0, and the next call is what
				// supplies the row that gets filled.
				adoNetUpdater.Open(new Ralvenor.EnterpriseLibrary.Data.Caching.DataCacheInformation(this.AssociatedTableName),
					string.Format(
						@"SELECT * 
						FROM [{0}] 
						WHERE [ID]={1}",
						this.AssociatedTableName, _versionID));

				DataRow row = adoNetUpdater.CheckGetOrAddNewRow();

				this.Store(row);

				// _versionID is passed by reference so the updater can write the stored row's ID
				// back into this object.
				adoNetUpdater.Update(ref _versionID, this.AssociatedTableName);
			}
		}

		public override void Store(DataRow row)
		{
			base.Store(row);
			// A number below 1 is raised to 1 in the field itself, so the table never gets a
			// number below 1 and later reads of VersionNumber match what was written.
			if (_versionNumber <= 0) _versionNumber = 1;
			row["VersionNumber"] = DBHelper.WriteField(_versionNumber);
			row["VersionAssociatedID"] = DBHelper.WriteField(_associatedID);
			row["VersionModifiedDate"] = DBHelper.WriteField(_modifiedDate);
			row["VersionModifiedUserName"] = DBHelper.WriteField(_modifiedUserSamName);
			row["VersionModifiedComment"] = DBHelper.WriteField(_modifiedComment);
			row["VersionReleasedDate"] = DBHelper.WriteField(_releasedDate);
			row["VersionReleasedUserName"] = DBHelper.WriteField(_releasedUserName);
			row["VersionReleasedComment"] = DBHelper.WriteField(_releasedComment);
		}

		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom (source);
			WebVersionInformation sourceInfo = source as WebVersionInformation;
			if (sourceInfo != null)
			{
				_webProject = sourceInfo._webProject;
				_associatedType = sourceInfo._associatedType;
				_versionID = sourceInfo._versionID;
				_versionNumber = sourceInfo._versionNumber;
				_associatedID = sourceInfo._associatedID;
				_modifiedDate = sourceInfo._modifiedDate;
				_modifiedUserSamName = sourceInfo._modifiedUserSamName;
				_modifiedComment = sourceInfo._modifiedComment;
				_releasedDate = sourceInfo._releasedDate;
				_releasedUserName = sourceInfo._releasedUserName;
				_releasedComment = sourceInfo._releasedComment;
			}
		}
		#endregion saving and loading

		/// <summary>
		/// A version counts as unsaved until it has a positive ID.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				return _versionID <= 0;
			}
		}
		
		public WebProject WebProject
		{
			get
			{
				return _webProject;
			}
		}

		public string AssociatedTableName
		{
			get
			{
				// Article and Database share PageItemVersion, the three asset types share
				// AssetVersion, and any other type gives an empty table name.
				switch (AssociatedType)
				{
					case AssociatedVersionType.Article:
						return "PageItemVersion";
					case AssociatedVersionType.Database:
						return "PageItemVersion";
					case AssociatedVersionType.FileAsset:
					case AssociatedVersionType.ImageAsset:
					case AssociatedVersionType.UnversionedAsset:
						return "AssetVersion";
					default:
						return string.Empty;
				}
			}
		}

		public AssociatedVersionType AssociatedType
		{
			get
			{
				return _associatedType;
			}
		}

		public int VersionID
		{
			get
			{
				return _versionID;
			}
			set
			{
				_versionID = value;
			}
		}

		public int VersionNumber
		{
			get
			{
				return _versionNumber;
			}
			set
			{
				_versionNumber = value;
			}
		}

		public int AssociatedID
		{
			get
			{
				return _associatedID;
			}
			set
			{
				_associatedID = value;
			}
		}

		public DateTime ModifiedDate
		{
			get
			{
				return _modifiedDate;
			}
			set
			{
				_modifiedDate = value;
			}
		}

		public string ModifiedUserSamName
		{
			get
			{
				return _modifiedUserSamName;
			}
			set
			{
				_modifiedUserSamName = value;
			}
		}

		public WebUser	ModifiedUser
		{
			// Looks the user up on every read, including inactive users, so a stored name still
			// resolves after that user is deactivated.
			get
			{
				if (string.IsNullOrEmpty(_modifiedUserSamName)) return null;
				return this.WebProject.UserManager.GetUserBySamName(_modifiedUserSamName, UserRetrieveActiveMode.ActiveAndInactive);
			}
			set
			{
				// A null or empty user clears the stored name; otherwise only the user's SAM name
				// is kept.
				if (IsNullOrEmpty(value))
					_modifiedUserSamName = null;
				else
					_modifiedUserSamName = value.SamName;
			}
		}

		public string ModifiedUserNameIntelli
		{
			// Returns null when no name is stored or no user is found for it; otherwise it returns
			// the user's NameIntelli.
			get
			{
				if (string.IsNullOrEmpty(_modifiedUserSamName)) return null;
				var user = this.WebProject.UserManager.GetUserBySamName(_modifiedUserSamName, UserRetrieveActiveMode.ActiveAndInactive);
				if (IsNullOrEmpty(user)) return null;
				return user.NameIntelli;
			}
		}

		public string ModifiedComment
		{
			get
			{
				return _modifiedComment;
			}
			set
			{
				_modifiedComment = value;
			}
		}

		public DateTime ReleasedDate
		{
			get
			{
				return _releasedDate;
			}
			set
			{
				_releasedDate = value;
			}
		}

        /// <summary>
        /// Clear release-information (date, user name, comment)
        /// </summary>
        public void ClearReleaseInfo()
        {
            // DateTime.MinValue, the default of an unset DateTime field, marks the release date as
            // cleared.
            _releasedDate = DateTime.MinValue;
            _releasedUserName = null;
            _releasedComment = null;
        }

		public string ReleasedUserName
		{
			get
			{
				return _releasedUserName;
			}
			set
			{
				_releasedUserName = value;
			}
		}

		public string ReleasedUserNameIntelli
		{
			// Works like ModifiedUserNameIntelli, treating the released user name as a SAM name
			// for the lookup.
			get
			{
				if (string.IsNullOrEmpty(_releasedUserName)) return null;
				var user = this.WebProject.UserManager.GetUserBySamName(_releasedUserName, UserRetrieveActiveMode.ActiveAndInactive);
				if (IsNullOrEmpty(user)) return null;
				return user.NameIntelli;
			}
		}

		public string ReleasedComment
		{
			get
			{
				return _releasedComment;
			}
			set
			{
				_releasedComment = value;
			}
		}

		#region IComparable<WebVersionInformation> Members

		public int CompareTo(object obj)
		{
			// Any object that is not a WebVersionInformation becomes null here and so returns -1.
			return CompareTo(obj as WebVersionInformation);
		}

		public int CompareTo(WebVersionInformation other)
		{
			// A null other sorts after this one; otherwise only VersionNumber counts, so versions
			// of different items with equal numbers compare as 0.
			if (other == null) return -1;
			return this.VersionNumber.CompareTo(other.VersionNumber);
		}

		public bool Equals(WebVersionInformation other)
		{
			// Equality follows CompareTo, so two versions with the same number are equal whatever
			// their IDs or items.
			return CompareTo(other) == 0;
		}
		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// The new instance gets the same project and type, then CopyFrom copies every field
			// including the version ID, so storing the clone writes to the same row.
			WebVersionInformation clone = new WebVersionInformation(_webProject, _associatedType);
			clone.CopyFrom(this);
			return clone;
		}
		#endregion

	}

}
