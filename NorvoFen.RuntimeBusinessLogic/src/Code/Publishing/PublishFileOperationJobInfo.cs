/*
 * Represents one publish file operation job, a row in the PublishFileOperationJob table that pairs
 * an operation type with a file path relative to the project's base folder. Load and
 * Store(DataRow) add the Date, Path and Type columns to the base row mapping. Store() and Delete()
 * each run their own database round trip through the project's DataQuerier. Equality, ordering and
 * hashing all rest on FieldCompare, which adds operation type and path to the base comparison.
 * Date and the duplicates flag take no part in equality, so two jobs that differ only there count
 * as equal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;

namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing
{
	#region PublishFileOperationJobInfo
	[System.Diagnostics.DebuggerDisplay("ID = {ID}, OriginalType = {OriginalType}, OriginalID = {OriginalID}, UserReadableName = {UserReadableName}, OperationType = {_operationType}")]
	public class PublishFileOperationJobInfo : WebFileOperationJobInfo, IComparable, IComparable<PublishFileOperationJobInfo>, IEqualityComparer<PublishFileOperationJobInfo>, IEquatable<PublishFileOperationJobInfo>
	{
		#region Private variables
		private PublishFileOperationType _operationType;
		/// <summary>
		/// Set when the object is created; Load replaces it with the stored Date column.
		/// </summary>
		private DateTime _date = DateTime.Now;
		private string _path;
		private bool _allowDuplicatesInDB = false;
		#endregion

		#region Constructors
		/// <summary>
		/// Copies only the project, folder, original item and readable name, so operation type and
		/// path keep their defaults and the date is the creation time.
		/// </summary>
		public PublishFileOperationJobInfo(WebFileOperationJobInfo source)
			: base(source.WebProject)
		{
			ProjectFolderID = source.ProjectFolderID;
			base.OriginalID = source.OriginalID;
			OriginalType = source.OriginalType;
			base.UserReadableName = source.UserReadableName;
		}

		public PublishFileOperationJobInfo(WebProject webProject)
			: base(webProject)
		{
		}

		public PublishFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType)
			: base(webProject, originalID, originalType)
		{
		}

		public PublishFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, string userReadableName)
			: base(webProject, originalID, originalType, userReadableName)
		{
		}

		public PublishFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, bool isPublishingAsset)
			: base(webProject, originalID, originalType, isPublishingAsset)
		{
		}

		public PublishFileOperationJobInfo(WebProject webProject, int originalID, FileOperationOriginalType originalType, bool isPublishingAsset, string userReadableName)
			: base(webProject, originalID, originalType, isPublishingAsset, userReadableName)
		{
		}

		#endregion

		#region Load & Store
		/// <summary>
		/// Base columns are read first, and Type is read as an integer and cast back to
		/// PublishFileOperationType.
		/// </summary>
		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _date, row["Date"]);
			DBHelper.ReadField(out _path, row["Path"]);
			int operationType;
			DBHelper.ReadField(out operationType, row["Type"]);
			_operationType = (PublishFileOperationType)operationType;
		}

		/// <summary>
		/// Saves this job in its own updater session, then copies the ID that Update leaves in its
		/// reference argument back into ID.
		/// </summary>
		public void Store()
		{
			string selectSql;
			if (_allowDuplicatesInDB) {
				// Selecting by ID -1 rather than by type and path keeps an existing job for the
				// same file from being picked up for reuse.
				selectSql = string.Format(@"SELECT TOP 1 * 
					FROM [PublishFileOperationJob]
					WHERE [ID]=-1");
			}
			else {
				// Finds jobs with this operation type and relative path, so CheckGetOrAddNewRow
				// can hand back a matching row instead of a row for a second job.
				selectSql = string.Format(@"SELECT * 
						FROM [PublishFileOperationJob] 
						WHERE [Type]={0} AND [Path]='{1}'", (int)this.OperationType, DBHelper.EscapeSql(RelativePath));
			}
			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation(new string[] { "PublishFileOperationJob" }), selectSql);
				DataRow row = updater.CheckGetOrAddNewRow();
				// Goes through the override below, so the base columns and Date, Path and Type are
				// all written.
				this.Store(row);
				int infoID = ID;
				updater.Update(ref infoID, "PublishFileOperationJob");
				ID = infoID;
			}
		}

		/// <summary>
		/// Writes the base columns first, then the three columns that Load reads, with the
		/// operation type stored as its integer value.
		/// </summary>
		public override void Store(DataRow row)
		{
			base.Store(row);

			row["Date"] = DBHelper.WriteField(_date);
			row["Path"] = DBHelper.WriteField(_path);
			row["Type"] = DBHelper.WriteField((int)_operationType);
		}

		public void Delete()
		{
			// A job with an ID of zero or less is skipped without touching the database.
			if (ID > 0)
			{
				IAdoNetQuerier querier = WebProject.DataQuerier;

				string sql = @"DELETE
					FROM [PublishFileOperationJob] 
					WHERE [ID]=@ID";
				IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", this.ID)
				);
				querier.ExecuteNonQuery(sql, parameters, new DataCacheInformation(new string[] { "PublishFileOperationJob" }));
			}
		}
		#endregion

		#region ICloneable functions
		public override void CopyFrom(object source)
		{
			base.CopyFrom(source);

			PublishFileOperationJobInfo pfoji = source as PublishFileOperationJobInfo;

			// The four fields are copied only when the source is also a
			// PublishFileOperationJobInfo; for any other source, only the base CopyFrom runs.
			if (pfoji != null)
			{
				this._operationType = pfoji._operationType;
				this._date = pfoji._date;
				this._path = pfoji._path;
				this._allowDuplicatesInDB = pfoji._allowDuplicatesInDB;
			}
		}
		#endregion

		#region IComparable functions
		public override bool Equals(object obj)
		{
			PublishFileOperationJobInfo right = obj as PublishFileOperationJobInfo;
			// Any object that is not a PublishFileOperationJobInfo, null included, is unequal.
			if (right == null) {
				return false;
			}

			return FieldCompare(this, right) == 0;
		}

		/// <summary>
		/// Orders by the base comparison, then operation type, then path. A null argument sorts
		/// after any instance, so comparing a job with null gives -1, and null with a job gives 1.
		/// </summary>
		protected static int FieldCompare(PublishFileOperationJobInfo a, PublishFileOperationJobInfo b)
		{
			if ((object)a == null && (object)b == null) {
				return 0;
			}

			if ((object)a == null) {
				return 1;
			}

			if ((object)b == null) {
				return -1;
			}

			int result = WebFileOperationJobInfo.FieldCompare(a, b);
			if (result == 0)
			{
				int comparison1 = a._operationType.CompareTo(b._operationType);
				// A null path sorts before any other path.
				int comparison2 = string.Compare(a._path, b._path);
				// Both values are computed, but the path decides only when the operation types are
				// equal.
				if (comparison1 == 0) {
					return comparison2;
				}

				return comparison1;
			}

			return result;
		}
		#endregion

		#region Casting
		public override int GetHashCode()
		{
			// Hashes a string that joins the base hash, the operation type as text and the path
			// with dashes, the same fields FieldCompare adds to the base.
			return string.Format("{0}-{1}-{2}", base.GetHashCode(), _operationType, _path).GetHashCode();
		}
		#endregion

		#region Operators ==, !=
		/// <summary>
		/// Null on both sides is equal and null on one side is unequal, so Equals is only reached
		/// with two instances.
		/// </summary>
		public static bool operator ==(PublishFileOperationJobInfo a, PublishFileOperationJobInfo b)
		{
			if ((object)a == null && (object)b == null) {
				return true;
			}

			if ((object)a == null || (object)b == null) {
				return false;
			}

			return a.Equals(b);
		}

		/// <summary>
		/// Mirrors ==, with every result negated.
		/// </summary>
		public static bool operator !=(PublishFileOperationJobInfo a, PublishFileOperationJobInfo b)
		{
			if ((object)a == null && (object)b == null) {
				return false;
			}

			if ((object)a == null || (object)b == null) {
				return true;
			}

			return !a.Equals(b);
		}
		#endregion

		#region Properties
		public PublishFileOperationType OperationType
		{
			get
			{
				return _operationType;
			}
			set
			{
				_operationType = value;
			}
		}

		/// <summary>
		/// Date of publish file operation.
		/// </summary>
		public DateTime Date
		{
			get
			{
				return _date;
			}
			set
			{
				_date = value;
			}
		}

		/// <summary>
		/// Relative path of file that is to be copied.
		/// In WebProject.Settings.BaseFolder
		/// </summary>
		public string RelativePath
		{
			get
			{
				return _path;
			}
			set
			{
				_path = value;
			}
		}

		/// <summary>
		/// Converts between the stored relative path and a full path under the project's base
		/// folder; the setter keeps only what PathHelper.GetRelativePath returns.
		/// </summary>
		public string AbsolutePath
		{
			get
			{
				return PathHelper.GetAbsolutePath(_path, this.WebProject.Settings.BaseFolder.FullName);
			}
			set
			{
				_path = PathHelper.GetRelativePath(this.WebProject.Settings.BaseFolder.FullName, value);
			}
		}

        public override string UserReadableName
        {
            get
            {
                // Falls back to the relative path when no readable name is set or the name is
                // empty.
                if(string.IsNullOrEmpty(base.UserReadableName))
                    return this.RelativePath;
                return base.UserReadableName;
            }
            set
            {
                base.UserReadableName = value;
            }
        }

        #region ICloneable Members

        public override object Clone()
        {
            // Creates a fresh instance for the same project and lets CopyFrom fill in the rest, so
            // any new field must be added to CopyFrom to be cloned.
            PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(this.WebProject);
            info.CopyFrom(this);
            return info;
        }
        #endregion
        #endregion

        #region IComparable Members
        int IComparable.CompareTo(object obj)
        {
            // The cast throws for an object of another type, while null reaches FieldCompare and
            // yields -1.
            return FieldCompare(this, (PublishFileOperationJobInfo)obj);
        }
        #endregion

        #region IComparable<PublishFileOperationJobInfo> Members
        int IComparable<PublishFileOperationJobInfo>.CompareTo(PublishFileOperationJobInfo other)
        {
            return FieldCompare(this, other);
        }
        #endregion

        #region IEqualityComparer<PublishFileOperationJobInfo> Members
        bool IEqualityComparer<PublishFileOperationJobInfo>.Equals(PublishFileOperationJobInfo x, PublishFileOperationJobInfo y)
        {
            return FieldCompare(x, y) == 0;
        }

        int IEqualityComparer<PublishFileOperationJobInfo>.GetHashCode(PublishFileOperationJobInfo obj)
        {
            // A null job hashes to 0, which matches FieldCompare treating two nulls as equal.
            if (obj == null) {
                return 0;
            }
            return obj.GetHashCode();
        }
        #endregion

        #region IEquatable<PublishFileOperationJobInfo> Members
        bool IEquatable<PublishFileOperationJobInfo>.Equals(PublishFileOperationJobInfo other)
        {
            return FieldCompare(this, other) == 0;
        }
        #endregion

        /// <summary>
        /// Read only by Store when it builds its select, so it must be set beforehand; CopyFrom and
        /// Clone carry it over.
        /// </summary>
        public bool AllowDuplicatesInDB
        {
            get { return _allowDuplicatesInDB; }
            set { _allowDuplicatesInDB = value; }
		}
	}
	#endregion
}
