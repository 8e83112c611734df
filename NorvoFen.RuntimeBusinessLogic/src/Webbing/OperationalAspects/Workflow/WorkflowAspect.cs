/*
 * An abstract base for web entities that take part in workflow and versioning, together with a
 * small value type that describes a version. The store methods do nothing here, and subclasses
 * override the ones they support. The workflow stack and history are created the first time they
 * are read, and only if IsWorkflowEnabled is true at that moment. The top stack and history items
 * are found by looking up abstract IDs in those objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow
{
    public abstract class WebWorkflowEnabledEntityBase : WebEntityBase,IWorkflowEnabledItem,Versioning.IVersioningEnabledItem
    {
        #region Constructors
        protected WebWorkflowEnabledEntityBase(Projects.WebProject webProject) : base(webProject) { }
        protected WebWorkflowEnabledEntityBase() { }
        #endregion

        #region Functions
        /// <summary>
        /// The default does nothing. Only an overriding subclass stores or moves the entity through
        /// the workflow.
        /// </summary>
        public virtual void StoreAndForward(string forwardComment,IDictionary workflowData,Rendering.Flavoring.StoreInformation outputInformation)  {}
        public virtual void StoreAndReject(string rejectComment,IDictionary workflowData, Rendering.Flavoring.StoreInformation outputInformation) {}
        public virtual void StoreAndRelease(string releaseComment,IDictionary workflowData, Rendering.Flavoring.StoreInformation outputInformation) {}
        public virtual void StoreAndStay(string stayComment,IDictionary workflowData, Rendering.Flavoring.StoreInformation outputInformation) {}
        public virtual void SimpleStore(Rendering.Flavoring.StoreInformation outputInformation) {}
        #endregion

        #region Properties
        private WebWorkflowStack _workflowStack;
        public WebWorkflowStack WorkflowStack
        {
            get
            {
                // If workflow is disabled, this returns null and no stack is created. Once a stack
                // exists, it is cached and returned even if IsWorkflowEnabled later becomes false.
                if (_workflowStack == null && IsWorkflowEnabled)
                {
                    _workflowStack = new WebWorkflowStack(this);
                }
                return _workflowStack;
            }
        }
        private WebWorkflowHistory _workflowHistory;
        public WebWorkflowHistory WorkflowHistory
        {
            get
            {
                // This follows the same lazy rule as WorkflowStack: it is null while workflow is
                // disabled and no history has been created yet.
                if (_workflowHistory == null && IsWorkflowEnabled)
                {
                    _workflowHistory = new WebWorkflowHistory(this);
                }
                return _workflowHistory;
            }
        }
        public abstract bool IsWorkflowEnabled { get; }
        public abstract int ID { get;protected set; }
        public abstract string TableName { get; }
        /// <summary>
        /// This reads WorkflowStack, which can be null, so it needs workflow to be enabled, or it
        /// throws NullReferenceException.
        /// </summary>
        public WebWorkflowStackItem TopWorkflowStackItem { get { return WorkflowStack.GetItemByID(TopWorkflowStackItemID); } }
        public abstract int TopWorkflowStackItemID { get; set; }

        /// <summary>
        /// This has the same requirement as TopWorkflowStackItem, but for WorkflowHistory.
        /// </summary>
        public WebWorkflowHistoryItem TopWorkflowHistoryItem { get { return WorkflowHistory.GetItemByID(TopWorkflowHistoryItemID); } }
        public abstract int TopWorkflowHistoryItemID { get; set; }
        public abstract WorkflowStoreBehaviours.WorkflowStoreBehaviourInstance GetWorkflowInstance(Rendering.Flavoring.StoreInformation outputInformation);
        public abstract WorkflowState WorkflowState { get; set; }
        public abstract string WorkflowStateName { get; }
        public abstract WorkflowState InitialWorkflowState { get; }
        #endregion

        #region Implementation of IVersioningEnabledItem

        public abstract int VersionCurrentID { get; set; }

        public abstract int VersionLatestID { get; set; }

        public abstract NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning.WebVersionInformation VersionInfo
        {
            get;
        }

        public abstract NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning.WebVersionInformation VersionInfoLatest
        {
            get;
        }

        public abstract NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning.WebVersionInformationCollection GetVersions();

        #endregion
    }
    /// <summary>
    /// Pairs a versioning version with a version number. Because it is a struct, assigning it
    /// copies both fields, and the default value has version number 0.
    /// </summary>
    public struct WorkflowContext : ICloneable
    {
        private Versioning.VersioningVersion _versioningVersion;
        public Versioning.VersioningVersion VersioningVersion
        {
            get { return _versioningVersion; }
            set { _versioningVersion = value; }
        }
        private int _versionNumber;
        public int VersionNumber
        {
            get { return _versionNumber; }
            set { _versionNumber = value; }
        }

        /// <summary>
        /// The version number starts at 0.
        /// </summary>
        public WorkflowContext(Versioning.VersioningVersion versioningVersion)
        {
            _versioningVersion = versioningVersion;
            _versionNumber = 0;
        }
        public WorkflowContext(Versioning.VersioningVersion versioningVersion, int versionNumber)
        {
            _versioningVersion = versioningVersion;
            _versionNumber = versionNumber;
        }
        /// <summary>
        /// A context made from a number alone always uses DiscreteVersion.
        /// </summary>
        public WorkflowContext(int versionNumber)
        {
            _versioningVersion = NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning.VersioningVersion.DiscreteVersion;
            _versionNumber = versionNumber;
        }

        /// <summary>
        /// Returns a boxed copy holding the same two field values.
        /// </summary>
        public object Clone()
        {
            WorkflowContext clone = new WorkflowContext(_versioningVersion, _versionNumber);
            return clone;
        }
    }
}
