using System.Collections;
using System.Data.Common;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Users;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Sql;
using Zeta.EnterpriseLibrary.ExceptionHandling;
using Zeta.EnterpriseLibrary.Windows;
using Zeta.EnterpriseLibrary.Windows.Actions;
using Zeta.EnterpriseLibrary.Windows.Gui.Drawing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using Zeta.EnterpriseLibrary.Xml;
using NorvoFen.RuntimeBusinessLogic.Code.Diagnostics;
using Zeta.EnterpriseLibrary.Windows.Sql;
using Zeta.EnterpriseLibrary.Windows.Gui.Extension;
using NorvoFen.RuntimeBase.Code.Security;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.StaticFiles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Configurations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow
{
    #region WebWorkflowEnabledEntityBase


    /// <summary>
    /// a common base class for entities supporting workflow features
    /// </summary>
    [ComVisible(true)]
    public abstract class WebWorkflowEnabledEntityBase
        : WebEntityBase, IWorkflowEnabledItem, IVersioningEnabledItem
    {
        #region private fields

        /// <summary>
        /// Both collections are created lazily and stay null while workflow is disabled.
        /// </summary>
        private WebWorkflowStack _workflowStack;
        private WebWorkflowHistory _workflowHistory;

        #endregion
        #region C'tors

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="webProject">The <see cref="WebProject"/> containing the current
        /// entity</param>
        protected WebWorkflowEnabledEntityBase(WebProject webProject)
            : base(webProject)
        {
        }

        /// <summary>
        /// Default c'tor for serialization
        /// </summary>
        protected WebWorkflowEnabledEntityBase()
        {
        }
        #endregion

        #region IWorkflowEnabledItem Members

        /// <summary>
        /// Indicates whether the object supports workflow or not
        /// </summary>
        public abstract bool IsWorkflowEnabled { get; }

        /// <summary>
        /// Gets/sets the id of the current entity
        /// </summary>
        public abstract int ID { get; protected set; }

        /// <summary>
        /// Gets the table name of the current entity
        /// </summary>
        public abstract string TableName { get; }

        public abstract int TopWorkflowStackItemID { get; set; }

        public abstract int TopWorkflowHistoryItemID { get; set; }

        public abstract WorkflowStoreBehaviourInstance WorkflowInstance
        {
            get;
        }

        public abstract WorkflowState WorkflowState
        {
            get;
            set;
        }

        public abstract string WorkflowStateName
        {
            get;
        }

        public abstract WorkflowState InitialWorkflowState
        {
            get;
        }

        public abstract int VersionCurrentID
        {
            get;
            set;
        }

        public abstract int VersionLatestID
        {
            get;
            set;
        }

        public abstract WebVersionInformation VersionInfo
        {
            get;
        }

        public abstract WebVersionInformation VersionInfoLatest
        {
            get;
        }

        public abstract VersioningVersion VersioningVersion
        {
            get;
        }

        public abstract WebVersionInformationCollection GetVersions();

        #endregion


        #region IQueryWorkflow Members

        /// <summary>
        /// Saves the current object including workflow state to the database.
        /// </summary>
        /// <param name="forwardComment">An optional comment to describe
        /// who is the unser workflow state or what changes has been made wit the
        /// forward state</param>
        /// <param name="workflowData">An optional dictionary, containing additional information for the
        /// next state</param>
        public virtual void StoreAndForward(string forwardComment, IDictionary workflowData)
        {
        }

        /// <summary>
        /// Saves the current object including changed workflow state to the database.
        /// </summary>
        /// <param name="rejectComment">A comment about the rejection of the
        /// workflow state or suggestions about corrections</param>
        /// <param name="workflowData">An optional dictionary, containing additional information for the
        /// next state</param>
        public virtual void StoreAndReject(string rejectComment, IDictionary workflowData)
        {
        }

        /// <summary>
        /// Saves the current object and releases the workflowstate to the database.
        /// </summary>
        /// <param name="releaseComment">A comment about the releasing of the
        /// workflow state</param>
        /// <param name="workflowData">An optional dictionary, containing additional information for the
        /// next state</param>
        public virtual void StoreAndRelease(string releaseComment, IDictionary workflowData)
        {
        }

        /// <summary>
        /// Saves the current object and does not change and reset the workflow.
        /// </summary>
        /// <param name="stayComment">A comment about the stay of the
        /// workflow state</param>
        /// <param name="workflowData">An optional dictionary, containing additional information for the
        /// next state</param>
        public virtual void StoreAndStay(string stayComment, IDictionary workflowData)
        {
        }

        /// <summary>
        /// used on import, performs a simple store, but without
        /// any workflow related operation, since for import there
        /// is a special web publication that was created before and
        /// must be referenced all the time (do not create a historic
        /// entry for new web publication here)
        /// Additionally we need special checks for import here, that
        /// should just affect the import itself (prevent tags getting
        /// deleted, that are part of webarticles within a side menu)
        /// </summary>
        public virtual void SimpleStore()
        {
        }

        /// <summary>
        /// Returns a stack item containing modified states
        /// </summary>
        public WebWorkflowStack WorkflowStack
        {
            get
            {
                // A workflow-disabled entity gets null here, and it will get a stack later only if
                // IsWorkflowEnabled becomes true.
                if (_workflowStack == null && IsWorkflowEnabled)
                {
                    _workflowStack = new WebWorkflowStack(this);
                }
                return _workflowStack;
            }

        }

        /// <summary>
        /// Returns a stack item containing released states
        /// </summary>
        public WebWorkflowHistory WorkflowHistory
        {
            get
            {
                // This follows the same lazy rule as the stack: null while workflow is disabled.
                if (_workflowHistory == null && IsWorkflowEnabled)
                {
                    _workflowHistory = new WebWorkflowHistory(this);
                }
                return _workflowHistory;
            }

        }

        /// <summary>
        /// Returns the current workflow stack item with the current entity's modifies state
        /// or null if the entity doesnt supports workflow or has no state
        /// </summary>
        public WebWorkflowStackItem TopWorkflowStackItem
        {
            get
            {
                // WorkflowStack is null when workflow is disabled, so null is returned in
                // that case.
                WebWorkflowStack stack = WorkflowStack;
                return stack == null ? null : stack.GetItemByID(TopWorkflowStackItemID);
            }
        }

        /// <summary>
        /// Returns the current workflow history item with the current entity's released state
        /// or null if the entity doesnt supports workflow or has no released states
        /// </summary>
        public WebWorkflowHistoryItem TopWorkflowHistoryItem
        {
            get
            {
                // WorkflowHistory is null when workflow is disabled, so this getter returns
                // null in that case.
                WebWorkflowHistory history = WorkflowHistory;
                return history == null ? null : history.GetItemByID(TopWorkflowHistoryItemID);
            }
        }

        #endregion

    }
    #endregion
}
