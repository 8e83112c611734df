using System.Collections;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
    /// <summary>
    /// A workflow store behaviour notify result.
    /// </summary>
    public class WorkflowStoreBehaviourNotifyResult
    {
        /// <summary>
        /// Gets or sets the workflow state set to.
        /// If <c>null</c> workflow store behaviour will take default action.
        /// </summary>
        /// <value>
        /// The workflow state to set to.
        /// If <c>null</c> workflow store behaviour will take default action.
        /// </value>
        public WorkflowState? WorkflowStateToSetTo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether store behaviour suggests a store of a new version.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if store behaviour is suggesting store of a new version; otherwise, <c>false</c>.
        /// </value>
        public bool WantStoreNewVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether store behaviour suggests dependencies are to be re-computed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if store suggests dependency re-computation; otherwise, <c>false</c>.
        /// </value>
        public bool MustCheckDependencies { get; set; }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>The comment.</value>
        public string Comment { get; set; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The data.</value>
        public virtual IDictionary Data
        {
            // Exposes the same dictionary that GetData and SetData use. Adding a non-string key
            // through this interface throws.
            get { return _data; }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public object GetData(string key)
        {
            object value;
            // A missing key and a stored null both yield null. A null key throws.
            return !_data.TryGetValue(key, out value) ? null : value;
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="data">The data.</param>
        public void SetData(IDictionary data)
        {
            // A null dictionary is ignored. Entries are merged: existing keys are overwritten and
            // none are removed.
            if (data != null)
            {
                foreach (object key in data.Keys)
                {
                    // Every key must be a string. Any other key type throws an
                    // InvalidCastException partway through the merge.
                    _data[(string)key] = data[key];
                }
            }
        }

        #region Fields

        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        #endregion Fields
    }
}
