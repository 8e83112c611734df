/*
 * Collects what a workflow store behaviour decided: an optional workflow state to move to, whether
 * to store a new version, whether to check dependencies, a comment, and extra values kept by
 * string key.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours {
	#region Using Directives
	using System.Collections.Generic;
	using System.Collections;
	using NorvoFen.RuntimeBase.Code.Collections;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Conversion;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.SpecialControl;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
	#endregion
	
	/// <summary> Is passed from WorkflowStoreBehaviour to StoreNotify.</summary>
	public class WorkflowStoreBehaviourNotifyResult {
		#region private fields
		private readonly Dictionary<string, object> _data = new Dictionary<string, object>();
		#endregion

		#region public properties
		public WorkflowState? WorkflowStateToSetTo { get; set; }
		public bool WantStoreNewVersion { get; set; }
		public bool MustCheckDependencies { get; set; }
		public string Comment { get; set; }
		#endregion

		/// <summary>
		/// Returns the same dictionary as _data, so entries added through it are seen by GetData.
		/// </summary>
		public virtual IDictionary Data {
			get { return _data; }
		}

		/// <summary>
		/// Returns null both for a missing key and for a key stored with a null value, so callers
		/// cannot tell the two apart.
		/// </summary>
		public object GetData(string key) {
			object retVal;

			if (!_data.TryGetValue(key, out retVal))
				return null;

			return retVal;
		}

		/// <summary>
		/// Merges into the existing entries. A key already present is overwritten and a null
		/// argument changes nothing. A non-string key throws InvalidCastException, and any keys
		/// copied before it stay copied.
		/// </summary>
		public void SetData(IDictionary data) {
			if (data != null) {
				foreach (object key in data.Keys) {
					_data[(string)key] = data[key];
				}
			}
		}

	}
}
