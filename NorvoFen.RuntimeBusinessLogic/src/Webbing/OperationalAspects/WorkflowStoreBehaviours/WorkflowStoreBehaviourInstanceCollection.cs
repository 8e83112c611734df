/*
 * Holds the workflow store behaviour instances of one workflow manager and keeps them as an XML
 * string in the project's SettingsDynamic under the key WorkflowStoreBehaviourInstanceCollection.
 * The constructor reads and parses that string at once. Initialize hooks the general settings'
 * ItemStoring event so the list is written back as XML each time the settings are stored.
 * StoreToXml and LoadFromXml use the same element names, so the written XML can be read back by
 * LoadFromXml.
 */
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Template;

using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow;

using Ralvenor.EnterpriseLibrary.Common;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours {

public class WorkflowStoreBehaviourInstanceCollection : System.Collections.Generic.List<WorkflowStoreBehaviourInstance> {

	/// <summary>
	/// The list is filled from the stored settings as soon as the collection is constructed, so
	/// callers get the saved instances at once.
	/// </summary>
	public WorkflowStoreBehaviourInstanceCollection(WebWorkflowManager workflowManager) {
		this._workflowManager = workflowManager;
		this.FetchFromWebProjectSettings();
	}


	/// <summary>
	/// Clears first, so loading replaces the current contents instead of adding to them. A document
	/// with no matching nodes leaves the list empty.
	/// </summary>
	public void LoadFromXml(XmlDocument doc) {
		this.Clear();

		XmlNodeList workflowStoreBehavioursNodeList = doc.SelectNodes(@"/workflowStoreBehaviourInstances/workflowStoreBehaviourInstance");
		if (workflowStoreBehavioursNodeList != null) {
			foreach (XmlNode workflowStoreBehaviourNodeList in workflowStoreBehavioursNodeList) {
				WorkflowStoreBehaviourInstance storeBehaviour = new WorkflowStoreBehaviourInstance(this._workflowManager.WebProject, this);
				storeBehaviour.LoadFromXml(workflowStoreBehaviourNodeList);
				this.Add(storeBehaviour);
			}
		}
	}


	/// <summary>
	/// Writes one workflowStoreBehaviourInstance element under the root for each item, in list
	/// order, matching the path that LoadFromXml selects.
	/// </summary>
	public XmlDocument StoreToXml() {
		XmlDocument doc = XmlHelper.CreateDocument();
		XmlElement storeBehavioursNode = doc.CreateElement("workflowStoreBehaviourInstances");
		doc.AppendChild(storeBehavioursNode);

		foreach (WorkflowStoreBehaviourInstance storeBehaviour in this) {
			XmlElement storeBehaviourNode = doc.CreateElement("workflowStoreBehaviourInstance");
			storeBehavioursNode.AppendChild(storeBehaviourNode);

			storeBehaviour.StoreToXml(storeBehaviourNode);
		}

		return doc;
	}



	// Register all the events
	internal void Initialize() {
		// we haven't implemented a ItemStoringCompleted, because we
		// want the changes to be stored first, so we store it in item storing.
		this._workflowManager.WebProject.SettingsGeneral.ItemStoring += (sender, e) => {
			XmlDocument tmpDoc = this.StoreToXml();
			// Uses the same key that FetchFromWebProjectSettings reads, so the list is restored
			// the next time a collection is constructed.
			this._workflowManager.WebProject.SettingsDynamic["WorkflowStoreBehaviourInstanceCollection"] = tmpDoc.OuterXml;
		};
	}


	void FetchFromWebProjectSettings() {
		this.Clear();

		string workflowStoreBehavioursAsString = ConvertHelper.ToString(this._workflowManager.WebProject.SettingsDynamic["WorkflowStoreBehaviourInstanceCollection"]);
		// When no setting is stored, or it is stored as "", the list stays empty.
		if (string.IsNullOrEmpty(workflowStoreBehavioursAsString) == false) {
			XmlDocument xml = new XmlDocument();
			// With no XmlResolver set, external resources are not resolved while the stored string
			// is parsed.
			xml.XmlResolver = null;
			xml.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(workflowStoreBehavioursAsString));
			this.LoadFromXml(xml);
		}
	}


	#region FIELDS
	readonly WebWorkflowManager _workflowManager;
	#endregion FIELDS
}
}
