/*
 * Stores one workflow history entry, which records a move from one workflow state and user or
 * group to another. It is read from and written to the WorkflowHistoryItem table through a
 * DataRow. Users are held only as SamName strings and groups only as integer IDs. The User and
 * UserGroup properties look these up through the project's UserManager on every read, and their
 * setters reduce the given object back to a name or an ID. UsersComesFrom and UsersGoesTo merge
 * the single user with the group's members into one list without duplicates. Delete first removes
 * the linked WorkflowStackItem rows and then the history row itself.
 */
using System;
using System.Data;

using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow {
public class WebWorkflowHistoryItem : WebEntityBase, IDumpable {


	public WebWorkflowHistoryItem(WebProject webProject)
		: base(webProject) {
	}


	/// <summary>
	/// Items built this way keep a reference to their owning history; items built from a WebProject
	/// alone have a null Owner.
	/// </summary>
	public WebWorkflowHistoryItem(WebWorkflowHistory owner)
		: base(owner.WebProject) {

		this._owner = owner;
	}


	/// <summary>
	/// Both state columns are stored as text and parsed case-insensitively, so a stored name that
	/// differs only in letter case still parses. Enum.Parse throws on a null value or on a name
	/// that WorkflowState does not define.
	/// </summary>
	public override void Load(DataRow row) {
		base.Load(row);

		DBHelper.ReadField(out this._id, row["ID"]);
		DBHelper.ReadField(out this._date, row["Date"]);
		DBHelper.ReadField(out this._userSamNameComesFrom, row["UserSamNameComesFrom"]);
		DBHelper.ReadField(out this._userSamNameGoesTo, row["UserSamNameGoesTo"]);
		DBHelper.ReadField(out this._userGroupIDComesFrom, row["UserGroupIDComesFrom"]);
		DBHelper.ReadField(out this._userGroupIDGoesTo, row["UserGroupIDGoesTo"]);
		DBHelper.ReadField(out this._tableID, row["TableID"]);
		DBHelper.ReadField(out this._tableName, row["TableName"]);
		DBHelper.ReadField(out this._comment, row["Comment"]);
		DBHelper.ReadField(out this._userDefinedInfo, row["UserDefinedInfo"]);
		DBHelper.ReadField(out this._workflowClassID, row["WorkflowClassID"]);
		DBHelper.ReadField(out this._workflowInstanceID, row["WorkflowInstanceID"]);

		string stateComesFromAsString;
		DBHelper.ReadField(out stateComesFromAsString, row["stateComesFrom"]);
		this._stateComesFrom = (WorkflowState)Enum.Parse(typeof(WorkflowState), stateComesFromAsString, true);

		string stateGoesToAsString;
		DBHelper.ReadField(out stateGoesToAsString, row["StateGoesTo"]);
		this._stateGoesTo = (WorkflowState)Enum.Parse(typeof(WorkflowState), stateGoesToAsString, true);
	}


	/// <summary>
	/// ID is not written here; the key is handled by the updater in the public Store overload.
	/// </summary>
	protected override void Store(DataRow row, StoreInformation outputInformation) {
		base.Store(row, outputInformation);

		row["Date"] = DBHelper.WriteField(this._date);
		row["UserSamNameComesFrom"] = DBHelper.WriteField(this._userSamNameComesFrom);
		row["UserSamNameGoesTo"] = DBHelper.WriteField(this._userSamNameGoesTo);
		row["UserGroupIDComesFrom"] = DBHelper.WriteField(this._userGroupIDComesFrom);
		row["UserGroupIDGoesTo"] = DBHelper.WriteField(this._userGroupIDGoesTo);
		row["StateComesFrom"] = DBHelper.WriteField(this._stateComesFrom);
		row["StateGoesTo"] = DBHelper.WriteField(this._stateGoesTo);
		row["TableID"] = DBHelper.WriteField(this._tableID);
		row["TableName"] = DBHelper.WriteField(this._tableName);
		row["Comment"] = DBHelper.WriteField(this._comment);
		row["UserDefinedInfo"] = DBHelper.WriteField(this._userDefinedInfo);
		row["WorkflowClassID"] = DBHelper.WriteField(this._workflowClassID);
		row["WorkflowInstanceID"] = DBHelper.WriteField(this._workflowInstanceID);
	}


	public override void Store(StoreInformation outputInformation) {
		base.Store(outputInformation);

		// The query selects the row whose ID matches the current _id, and CheckGetOrAddNewRow
		// supplies the row that gets filled. Update takes _id by reference, so the field can
		// receive the key the database assigns.
		using (IAdoNetUpdater updater = this.WebProject.DataQuerier.CreateUpdater()) {
			updater.Open(new DataCacheInformation("WorkflowHistoryItem"), string.Format(@"SELECT * 
						FROM [WorkflowHistoryItem] 
						WHERE [ID]={0}", this._id));
			DataRow row = updater.CheckGetOrAddNewRow();

			this.Store(row, outputInformation);

			updater.Update(ref this._id, "WorkflowHistoryItem");
		}
	}


	public override void Delete(StoreInformation outputInformation) {
		base.Delete(outputInformation);

		// The subquery selects from WorkflowHistoryItem, so this runs before that row is deleted
		// below.
		this.WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE FROM [WorkflowStackItem] 
				WHERE [WorkflowHistoryItemID] IN
				(
					SELECT [WorkflowHistoryItem].[ID]
					FROM [WorkflowHistoryItem]
					WHERE [WorkflowHistoryItem].[ID]={0}
				)", this._id), new DataCacheInformation("WorkflowHistoryItem", "WorkflowStackItem"));

		// This second delete passes the ID as a parameter instead of formatting it into the SQL
		// text.
		this.WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [WorkflowHistoryItem] 
				WHERE [ID]=@ID", 
			this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@ID", this._id)), new DataCacheInformation("WorkflowHistoryItem"));
	}


	#region PROPERTIES
	/// <summary>
	/// An item that has never been loaded or stored keeps _id at 0, so it counts as empty.
	/// </summary>
	public override bool IsEmpty {
		get {
			return (this._id <= 0);
		}
	}


	public int ID {
		get {
			return this._id;
		}
	}


	public WebWorkflowHistory Owner {
		get {
			return this._owner;
		}
	}


	public DateTime Date {
		get {
			return this._date;
		}
		set {
			this._date = value;
		}
	}


	/// <summary>
	/// Returns null when no user resolves from the stored SamName; otherwise returns that user's
	/// NameIntelli.
	/// </summary>
	public string UserNameComesFromIntelligent {
		get {
			WebUser doneByUser = this.UserComesFrom;
			if (EmptyHelper.IsNullOrEmpty(doneByUser)) {
				return null;
			}

			return doneByUser.NameIntelli;
		}
	}


	public string UserNameGoesToIntelligent {
		get {
			WebUser doneByUser = this.UserGoesTo;
			if (EmptyHelper.IsNullOrEmpty(doneByUser)) {
				return null;
			}

			return doneByUser.NameIntelli;
		}
	}


	public string UserSamNameComesFrom {
		get {
			return this._userSamNameComesFrom;
		}
		set {
			this._userSamNameComesFrom = value;
		}
	}


	public string UserSamNameGoesTo {
		get {
			return this._userSamNameGoesTo;
		}
		set {
			this._userSamNameGoesTo = value;
		}
	}


	public int UserGroupIDComesFrom {
		get {
			return this._userGroupIDComesFrom;
		}
		set {
			this._userGroupIDComesFrom = value;
		}
	}


	public int UserGroupIDGoesTo {
		get {
			return this._userGroupIDGoesTo;
		}
		set {
			this._userGroupIDGoesTo = value;
		}
	}


	/// <summary>
	/// The user is looked up on every read and includes inactive users, so an entry still resolves
	/// its user after that user has been deactivated. The setter keeps only the SamName, and stores
	/// null for an empty or null user.
	/// </summary>
	public WebUser UserComesFrom {
		get {
			return this.WebProject.UserManager.GetUserBySamName(this._userSamNameComesFrom, UserRetrieveActiveMode.ActiveAndInactive);
		}
		set {
			this._userSamNameComesFrom = (EmptyHelper.IsNullOrEmpty(value)) ? null : value.SamName;
		}
	}


	public WebUser UserGoesTo {
		get {
			return this.WebProject.UserManager.GetUserBySamName(this._userSamNameGoesTo, UserRetrieveActiveMode.ActiveAndInactive);
		}
		set {
			this._userSamNameGoesTo = (EmptyHelper.IsNullOrEmpty(value)) ? null : value.SamName;
		}
	}


	/// <summary>
	/// A null or empty group is stored as ID 0.
	/// </summary>
	public WebUserGroup UserGroupComesFrom {
		get {
			return this.WebProject.UserManager.GetUserGroupByID(this._userGroupIDComesFrom);
		}
		set {
			this._userGroupIDComesFrom = (EmptyHelper.IsNullOrEmpty(value)) ? 0 : value.ID;
		}
	}


	/// <summary>
	/// Puts the direct user first, then adds group members whose ID is not already in the list. For
	/// example, a direct user 7 and a group holding users 7 and 9 give the list [7, 9]. If neither
	/// the user nor the group resolves, an empty collection is returned.
	/// </summary>
	public WebUserCollection UsersGoesTo {
		get {
			System.Collections.Generic.List<int> usersAlreadyCheckedList = new System.Collections.Generic.List<int>();
			WebUserCollection potentialEmails = new WebUserCollection();

			WebUser userGoesTo = this.UserGoesTo;
			if (EmptyHelper.IsNullOrEmpty(userGoesTo) == false) {
				potentialEmails.Add(userGoesTo);
				usersAlreadyCheckedList.Add(userGoesTo.ID);
			}

			WebUserGroup funcGroup = this.UserGroupGoesTo;
			if (funcGroup != null) {
				WebUserCollection funcUsers = funcGroup.Users;
				if (funcUsers != null) {
					foreach (WebUser funcUser in funcUsers) {
						if (usersAlreadyCheckedList.Contains(funcUser.ID) == false) {
							potentialEmails.Add(funcUser);
							usersAlreadyCheckedList.Add(funcUser.ID);
						}
					}
				}
			}

			return potentialEmails;
		}
	}


	/// <summary>
	/// Builds the same kind of merged list as UsersGoesTo, but from the users and groups of the
	/// comes-from side.
	/// </summary>
	public WebUserCollection UsersComesFrom {
		get {
			System.Collections.Generic.List<int> usersAlreadyCheckedList = new System.Collections.Generic.List<int>();
			WebUserCollection potentialEmails = new WebUserCollection();

			WebUser userComesFrom = this.UserComesFrom;
			if (EmptyHelper.IsNullOrEmpty(userComesFrom) == false) {
				potentialEmails.Add(userComesFrom);
				usersAlreadyCheckedList.Add(userComesFrom.ID);
			}

			WebUserGroup funcGroup = this.UserGroupComesFrom;
			if (funcGroup != null) {
				WebUserCollection funcUsers = funcGroup.Users;
				if (funcUsers != null) {
					foreach (WebUser funcUser in funcUsers) {
						if (usersAlreadyCheckedList.Contains(funcUser.ID) == false) {
							potentialEmails.Add(funcUser);
							usersAlreadyCheckedList.Add(funcUser.ID);
						}
					}
				}
			}

			return potentialEmails;
		}
	}


	public WebUserGroup UserGroupGoesTo {
		get {
			return this.WebProject.UserManager.GetUserGroupByID(this._userGroupIDGoesTo);
		}
		set {
			this._userGroupIDGoesTo = (EmptyHelper.IsNullOrEmpty(value)) ? 0 : value.ID;
		}
	}


	public WorkflowState StateComesFrom {
		get {
			return this._stateComesFrom;
		}
		set {
			this._stateComesFrom = value;
		}
	}


	public WorkflowState StateGoesTo {
		get {
			return this._stateGoesTo;
		}
		set {
			this._stateGoesTo = value;
		}
	}


	public int TableID {
		get {
			return this._tableID;
		}
		set {
			this._tableID = value;
		}
	}


	public string TableName {
		get {
			return this._tableName;
		}
		set {
			this._tableName = value;
		}
	}


	public string Comment {
		get {
			return this._comment;
		}
		set {
			this._comment = value;
		}
	}


	public Guid WorkflowClassID {
		get {
			return this._workflowClassID;
		}
		set {
			this._workflowClassID = value;
		}
	}


	public Guid WorkflowInstanceID {
		get {
			return this._workflowInstanceID;
		}
		set {
			this._workflowInstanceID = value;
		}
	}


	public string UserDefinedInfo {
		get {
			return this._userDefinedInfo;
		}
		set {
			// The limit is 250 characters: a 250-character string is accepted and a 251-character
			// string throws. Null and "" are accepted.
			if ((string.IsNullOrEmpty(value) == false) && (value.Length > 250)) {
				throw new ArgumentException(NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_WebWorkflowStackItem_UserDefinedInfo, "value");
			}

			this._userDefinedInfo = value;
		}
	}


	#endregion PROPERTIES


	//--------------------------------------------------------------------------------------------


	public string Dump() {
		return this.Dump(0, true);
	}


	public string Dump(int indentLevel, bool deep) {
		// Writes the ID, the table, the users, the groups, the states, the date and the text
		// fields, one line each, at the given indent level.
		DumpBuilder dumpBuilder = new DumpBuilder(indentLevel, deep, this.GetType());
		dumpBuilder.AddLine("ID", this._id);
		dumpBuilder.AddLine("TableID", this._tableID);
		dumpBuilder.AddLine("TableName", this._tableName);
		dumpBuilder.AddLine("UserSamNameComesFrom", this._userSamNameComesFrom);
		dumpBuilder.AddLine("UserSamNameGoesTo", this._userSamNameGoesTo);
		dumpBuilder.AddLine("UserGroupIDComesFrom", this._userGroupIDComesFrom);
		dumpBuilder.AddLine("UserGroupIDGoesTo", this._userGroupIDGoesTo);
		dumpBuilder.AddLine("StateComesFrom", this._stateComesFrom);
		dumpBuilder.AddLine("StateGoesTo", this._stateGoesTo);
		dumpBuilder.AddLine("Date", this._date);
		dumpBuilder.AddLine("Comment", this._comment);
		dumpBuilder.AddLine("UserDefinedInfo", this._userDefinedInfo);

		return dumpBuilder.ToString();
	}


	//--------------------------------------------------------------------------------------------


	#region FIELDS
	int _id;
	/// <summary>
	/// A new entry is stamped with the time it was constructed, unless Date is set or Load replaces
	/// the value.
	/// </summary>
	DateTime _date = DateTime.Now;
	string _userSamNameComesFrom;
	string _userSamNameGoesTo;
	int _userGroupIDComesFrom;
	int _userGroupIDGoesTo;
	WorkflowState _stateComesFrom;
	WorkflowState _stateGoesTo;
	int _tableID;
	string _tableName;
	string _comment;
	string _userDefinedInfo;
	Guid _workflowClassID;
	Guid _workflowInstanceID;

	readonly WebWorkflowHistory _owner;
	#endregion FIELDS


}
}
