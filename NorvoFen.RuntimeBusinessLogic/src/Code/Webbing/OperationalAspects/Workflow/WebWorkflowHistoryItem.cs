/*
 * Stores one workflow transition as a row of the WorkflowHistoryItem table: the user, group and
 * state it came from and goes to, a table ID and name, a date, a comment, free text and two
 * workflow GUIDs. Load copies a DataRow into the fields, Store(DataRow) writes them back, and
 * Store() selects the row by ID, fills it through Store(DataRow) and hands _id to the updater by
 * reference. Delete removes the WorkflowStackItem rows that point at this item before the item's
 * own row. Users and groups are kept only as SAM names and group IDs, and the UserManager resolves
 * them again on every get.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Windows.Controls;
using NorvoFen.RuntimeBase.Code.Model;
using Res = NorvoFen.RuntimeBusinessLogic.Properties.Resources;
using Web = NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using Ctrl = Zeta.EnterpriseLibrary.Windows.Controls;
using Drw = System.Drawing;
using Wf = NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using Zeta.EnterpriseLibrary.Windows.Forms;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow
{
    /// <summary>
    /// An entity with no ID yet (IsEmpty) is saved by Store() and gets its key through the updater;
    /// it can be dumped through IDumpable.
    /// </summary>
    [Serializable]
    public class WebWorkflowHistoryItem : Web.Entities.WebEntityBase, IDumpable
    {
        private int _id;
        private string _userSamNameComesFrom;
        private string _userSamNameGoesTo;
        private int _userGroupIDComesFrom;
        private int _userGroupIDGoesTo;
        private WorkflowState _stateComesFrom;
        private WorkflowState _stateGoesTo;
        private int _tableID;
        private string _tableName;
        /// <summary>
        /// A new item starts with the local time of its construction, so a transition stored
        /// without setting Date keeps that moment; Load replaces it with the stored value.
        /// </summary>
        private DateTime _date = DateTime.Now;
        private string _comment;
        private string _userDefinedInfo;
        private Guid _workflowClassID;
        private Guid _workflowInstanceID;

        /// <summary>
        /// Set only by the owner-based constructor; an item built from a project alone returns null
        /// from Owner.
        /// </summary>
        private readonly WebWorkflowHistory _owner;

        #region -- Constructor Code

        public WebWorkflowHistoryItem(Web.Projects.WebProject webProject) : base(webProject)
        {
        }

        /// <summary>
        /// Takes the project from the owner, so owner must not be null here or owner.WebProject
        /// throws before the base constructor runs.
        /// </summary>
        public WebWorkflowHistoryItem(WebWorkflowHistory owner) : base(owner.WebProject)
        {
            _owner = owner;
        }

        #endregion

        #region -- DBObject Abstract and Virtual Implementation Code

        public override void Load(DataRow row)
        {
            // Base fields are read first; the columns below are the ones this type adds.
            base.Load(row);

            DBHelper.ReadField(out _id, row["ID"]);
            DBHelper.ReadField(out _date, row["Date"]);
            DBHelper.ReadField(out _userSamNameComesFrom, row["UserSamNameComesFrom"]);
            DBHelper.ReadField(out _userSamNameGoesTo, row["UserSamNameGoesTo"]);
            DBHelper.ReadField(out _userGroupIDComesFrom, row["UserGroupIDComesFrom"]);
            DBHelper.ReadField(out _userGroupIDGoesTo, row["UserGroupIDGoesTo"]);
            DBHelper.ReadField(out _tableID, row["TableID"]);
            DBHelper.ReadField(out _tableName, row["TableName"]);
            DBHelper.ReadField(out _comment, row["Comment"]);
            DBHelper.ReadField(out _userDefinedInfo, row["UserDefinedInfo"]);
            DBHelper.ReadField(out _workflowClassID, row["WorkflowClassID"]);
            DBHelper.ReadField(out _workflowInstanceID, row["WorkflowInstanceID"]);

            // Custom fields:
            string temp;
            // The states are kept as text and parsed case-insensitively, so "approved" and
            // "Approved" give the same member; Enum.Parse throws on null, empty or unknown text,
            // which aborts the whole Load.
            DBHelper.ReadField(out temp, row["stateComesFrom"]);
            _stateComesFrom = (WorkflowState) Enum.Parse(typeof (WorkflowState), temp, true);
            DBHelper.ReadField(out temp, row["StateGoesTo"]);
            _stateGoesTo = (WorkflowState) Enum.Parse(typeof (WorkflowState), temp, true);
        }

        public override void Store(DataRow row)
        {
            // Mirrors Load column for column, except ID, which only the updater sets through the
            // ref in Store().
            base.Store(row);

            row["Date"] = DBHelper.WriteField(_date);
            row["UserSamNameComesFrom"] = DBHelper.WriteField(_userSamNameComesFrom);
            row["UserSamNameGoesTo"] = DBHelper.WriteField(_userSamNameGoesTo);
            row["UserGroupIDComesFrom"] = DBHelper.WriteField(_userGroupIDComesFrom);
            row["UserGroupIDGoesTo"] = DBHelper.WriteField(_userGroupIDGoesTo);
            // The cast to object picks the object overload of WriteField for the enum values,
            // which Load later parses back from text.
            row["StateComesFrom"] = DBHelper.WriteField((object) _stateComesFrom);
            row["StateGoesTo"] = DBHelper.WriteField((object) _stateGoesTo);
            row["TableID"] = DBHelper.WriteField(_tableID);
            row["TableName"] = DBHelper.WriteField(_tableName);
            row["Comment"] = DBHelper.WriteField(_comment);
            row["UserDefinedInfo"] = DBHelper.WriteField(_userDefinedInfo);
            row["WorkflowClassID"] = DBHelper.WriteField(_workflowClassID);
            row["WorkflowInstanceID"] = DBHelper.WriteField(_workflowInstanceID);
        }

        public override void Store()
        {
            // Base storing runs before this type's row is selected and written.
            base.Store();

            using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
            {
                // ID is an int formatted into the SQL, so the query can only contain a number;
                // while the item is empty that number is zero or below.
                updater.Open(new DataCacheInformation("WorkflowHistoryItem"),
                             String.Format(@"SELECT * 
						FROM [WorkflowHistoryItem] 
						WHERE [ID]={0}", ID));

                // Whatever row the updater returns is filled completely from the fields, so a
                // stale value in memory overwrites the stored one.
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);
                // Passing _id by ref lets the updater write the row's key back into the field,
                // which is what makes IsEmpty and ID reflect the stored row afterwards.
                updater.Update(ref _id, "WorkflowHistoryItem");
            }
        }

        /// <summary>
        /// Removes the stack items that point to this item and then the history row.
        /// </summary>
        public override void Delete()
        {
            // Base deletion runs first, then the stack items, then the row itself.
            base.Delete();

            // This runs before the history row is deleted, so the subquery still matches that ID.
            string sql = String.Format(@"DELETE FROM [WorkflowStackItem] 
				WHERE [WorkflowHistoryItemID] IN
				(
					SELECT [WorkflowHistoryItem].[ID]
					FROM [WorkflowHistoryItem]
					WHERE [WorkflowHistoryItem].[ID]={0}
				)", ID);
            // Both tables are named in the cache information because this statement reads
            // WorkflowHistoryItem and changes WorkflowStackItem.
            WebProject.DataQuerier.ExecuteNonQuery(sql,
                                                   new DataCacheInformation("WorkflowHistoryItem",
                                                                            "WorkflowStackItem"));

            // Runs last so that the stack-item subquery above could still find this ID; here the
            // ID goes in as the @ID parameter.
            sql = @"DELETE FROM [WorkflowHistoryItem] 
				WHERE [ID]=@ID";
            WebProject.DataQuerier.ExecuteNonQuery(sql,
                                                   WebProject.DataQuerier.CreateParameterCollection(
                                                       WebProject.DataQuerier.CreateParameter("@ID", ID)),
                                                   new DataCacheInformation("WorkflowHistoryItem"));
        }

        public override bool IsEmpty
        {
            // A new item has _id 0 and counts as empty until Store() fills in a key; any negative
            // value counts as empty too.
            get { return _id <= 0; }
        }

        #endregion

        #region -- Public Properties

        /// <summary>
        /// ID of the <see cref="WebWorkflowHistoryItem"/>.
        /// </summary>
        public int ID
        {
            get { return _id; }
        }

        public WebWorkflowHistory Owner
        {
            get { return _owner; }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public string UserNameComesFromIntelli
        {
            get
            {
                Web.UserManagement.WebUser user = UserComesFrom;
                // Goes through UserComesFrom, so each read costs a user lookup; no resolvable user
                // gives null instead of a name.
                return DBObjectBase.IsNullOrEmpty(user) ? null : user.NameIntelli;
            }
        }

        public string UserNameGoesToIntelli
        {
            get
            {
                Web.UserManagement.WebUser user = UserGoesTo;
                return DBObjectBase.IsNullOrEmpty(user) ? null : user.NameIntelli;
            }
        }

        public string UserSamNameComesFrom
        {
            get { return _userSamNameComesFrom; }
            set { _userSamNameComesFrom = value; }
        }

        public string UserSamNameGoesTo
        {
            get { return _userSamNameGoesTo; }
            set { _userSamNameGoesTo = value; }
        }

        public int UserGroupIDComesFrom
        {
            get { return _userGroupIDComesFrom; }
            set { _userGroupIDComesFrom = value; }
        }

        public int UserGroupIDGoesTo
        {
            get { return _userGroupIDGoesTo; }
            set { _userGroupIDGoesTo = value; }
        }

        /// <summary>
        /// The lookup includes inactive users, so a history entry still resolves someone who was
        /// deactivated after the transition.
        /// </summary>
        public Web.UserManagement.WebUser UserComesFrom
        {
            get
            {
                return WebProject.UserManager.GetUserBySamName(_userSamNameComesFrom,
                                                               Web.UserManagement.UserRetrieveActiveMode.
                                                                   ActiveAndInactive);
            }
            set
            {
                // Only the SAM name is kept; a null or empty user clears it to null, which later
                // makes the getter look up a null name.
                if (DBObjectBase.IsNullOrEmpty(value))
                    _userSamNameComesFrom = null;
                else
                    _userSamNameComesFrom = value.SamName;
            }
        }

        public Web.UserManagement.WebUser UserGoesTo
        {
            get
            {
                return WebProject.UserManager.GetUserBySamName(_userSamNameGoesTo,
                                                               Web.UserManagement.UserRetrieveActiveMode.
                                                                   ActiveAndInactive);
            }
            set
            {
                if (DBObjectBase.IsNullOrEmpty(value))
                    _userSamNameGoesTo = null;
                else
                    _userSamNameGoesTo = value.SamName;
            }
        }

        public Web.UserManagement.WebUserGroup UserGroupComesFrom
        {
            // A cleared group is stored as ID 0, and the getter passes that 0 unchanged to
            // GetUserGroupByID.
            get { return WebProject.UserManager.GetUserGroupByID(_userGroupIDComesFrom); }
            set
            {
                if (DBObjectBase.IsNullOrEmpty(value))
                    _userGroupIDComesFrom = 0;
                else
                    _userGroupIDComesFrom = value.ID;
            }
        }

        /// <summary>
        /// Builds a new collection on each call: the direct target user first, then the target
        /// group's members whose ID is not yet present; for user 7 and group members 7 and 9 the
        /// result is 7, 9.
        /// </summary>
        public Web.UserManagement.WebUserCollection UsersGoesTo
        {
            get
            {
                // Deduplication is by user ID, not by object reference, so two instances of the
                // same user are added once.
                List<int> idCache = new List<int>();
                Web.UserManagement.WebUserCollection users = new Web.UserManagement.WebUserCollection();

                // user command is master:
                Web.UserManagement.WebUser uc = UserGoesTo;
                if (!DBObjectBase.IsNullOrEmpty(uc))
                {
                    users.Add(uc);
                    idCache.Add(uc.ID);
                }

                // plus the same from without a group:

                Web.UserManagement.WebUserGroup ug = UserGroupGoesTo;
                // A missing group or a group whose Users is null adds nobody, leaving only the
                // direct user or an empty collection.
                if (ug != null)
                {
                    Web.UserManagement.WebUserCollection ugUsers = ug.Users;
                    if (ugUsers != null)
                    {
                        foreach (Web.UserManagement.WebUser user in ugUsers)
                        {
                            if (!idCache.Contains(user.ID))
                            {
                                users.Add(user);
                                idCache.Add(user.ID);
                            }
                        }
                    }
                }

                return users;
            }
        }

        /// <summary>
        /// Same union as UsersGoesTo for the source side: the direct user first, then source-group
        /// members whose ID is not yet present.
        /// </summary>
        public Web.UserManagement.WebUserCollection UsersComesFrom
        {
            get
            {
                List<int> idCache = new List<int>();
                Web.UserManagement.WebUserCollection users = new Web.UserManagement.WebUserCollection();

                // user command is master:
                Web.UserManagement.WebUser uc = UserComesFrom;
                if (!DBObjectBase.IsNullOrEmpty(uc))
                {
                    users.Add(uc);
                    idCache.Add(uc.ID);
                }

                // plus the same from without a group:
                Web.UserManagement.WebUserGroup ug = UserGroupComesFrom;
                if (ug != null)
                {
                    Web.UserManagement.WebUserCollection ugUsers = ug.Users;
                    if (ugUsers != null)
                    {
                        foreach (Web.UserManagement.WebUser user in ugUsers)
                        {
                            // The same ID check keeps a user who is both the direct source and a
                            // group member from appearing twice.
                            if (!idCache.Contains(user.ID))
                            {
                                users.Add(user);
                                idCache.Add(user.ID);
                            }
                        }
                    }
                }

                return users;
            }
        }

        public Web.UserManagement.WebUserGroup UserGroupGoesTo
        {
            get { return WebProject.UserManager.GetUserGroupByID(_userGroupIDGoesTo); }
            set
            {
                // Mirrors UserGroupComesFrom: null or empty clears the ID to 0, otherwise the
                // group's ID is kept.
                if (DBObjectBase.IsNullOrEmpty(value))
                    _userGroupIDGoesTo = 0;
                else
                    _userGroupIDGoesTo = value.ID;
            }
        }

        public WorkflowState StateComesFrom
        {
            get { return _stateComesFrom; }
            set { _stateComesFrom = value; }
        }

        public WorkflowState StateGoesTo
        {
            get { return _stateGoesTo; }
            set { _stateGoesTo = value; }
        }

        public int TableID
        {
            get { return _tableID; }
            set { _tableID = value; }
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// This <see cref="Guid"/> is used to identify an instance of a certaind <see cref="IWorkflowDefinition"/>.
        /// </summary>
        /// <remarks>This field is used fort the custom workflow engine. It identifies the concrete <see cref="IWorkflowDefinition"/> which has to be executed.</remarks>
        public Guid WorkflowClassID
        {
            get { return _workflowClassID; }
            set { _workflowClassID = value; }
        }

        /// <summary>
        /// Gets and sets the <see cref="Guid"/> of the current workflow instance.
        /// </summary>
        /// <remarks>This field is used fort the custom workflow engine. It identifies the concrete workflow instance.</remarks>
        public Guid WorkflowInstanceID
        {
            get { return _workflowInstanceID; }
            set { _workflowInstanceID = value; }
        }

        public string UserDefinedInfo
        {
            get { return _userDefinedInfo; }
            set
            {
                // Null and empty pass; up to 250 characters is accepted, 251 throws
                // ArgumentException with a resource message, and the field keeps its old value.
                if (!String.IsNullOrEmpty(value) && value.Length > 250)
                    throw new ArgumentException(Res.Str_WebWorkflowStackItem_UserDefinedInfo, "value");
                _userDefinedInfo = value;
            }
        }

        #endregion

        #region IDumpable Member Code

        /// <summary>
        /// Returns a dump of this instance and its child classes.
        /// </summary>
        /// <returns>A dump of this instance.</returns>
        public String Dump()
        {
            // The parameterless form starts at indent level 0 with deep set.
            return Dump(0, true);
        }

        /// <summary>
        /// Returns a dump of this instance and its child classes.
        /// </summary>
        /// <returns>A dump of this instance.</returns>
        public String Dump(int indentLevel, bool deep)
        {
            // Lists twelve fields in a fixed order; WorkflowClassID and WorkflowInstanceID are
            // stored but not part of the dump.
            DumpBuilder builder = new DumpBuilder(indentLevel, deep, GetType());

            builder.AddLine("ID", _id);
            builder.AddLine("TableID", _tableID);
            builder.AddLine("TableName", _tableName);
            builder.AddLine("UserSamNameComesFrom", _userSamNameComesFrom);
            builder.AddLine("UserSamNameGoesTo", _userSamNameGoesTo);
            builder.AddLine("UserGroupIDComesFrom", _userGroupIDComesFrom);
            builder.AddLine("UserGroupIDGoesTo", _userGroupIDGoesTo);
            builder.AddLine("StateComesFrom", _stateComesFrom);
            builder.AddLine("StateGoesTo", _stateGoesTo);
            builder.AddLine("Date", _date);
            builder.AddLine("Comment", _comment);
            builder.AddLine("UserDefinedInfo", _userDefinedInfo);

            return builder.ToString();
        }

        #endregion
    }
}
