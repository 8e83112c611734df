/*
 * Represents one configured use of a workflow store behaviour class: the class's ClassID, its own
 * InstanceID, a display name, category, description, a primary flag and string settings. It lives
 * in a parent WorkflowStoreBehaviourInstanceCollection, and Store and Delete only add it to or
 * remove it from that collection. LoadFromXml and StoreToXml carry it to and from an XML element.
 * GetClassForEntity turns the configuration into a working behaviour object by finding the
 * matching class among the factory's available types and creating a fresh instance of it.
 */
using System;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.CommonInterfaces;
using XmlHelper = Ralvenor.VoyagerLibrary.Common.XmlHelper;
using ConvertHelper = Ralvenor.VoyagerLibrary.Common.ConvertHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
	public class WorkflowStoreBehaviourInstance: ICloneable
	{
		#region ctor
		public WorkflowStoreBehaviourInstance(WebProject webProject, WorkflowStoreBehaviourInstanceCollection parent)
		{
			this._webProject = webProject;
			this._parent = parent;
		}
		#endregion ctor

		public void CopyFrom(WorkflowStoreBehaviourInstance source)
		{
			this._webProject = source._webProject;
			this._parent = source._parent;
            // Settings get a cloned dictionary rather than the source's reference; InstanceID is
            // copied too, so a copy shares the source's ID until ResetInstanceID is called.
            this._settings = (StringStringDictionary) source._settings.Clone();
			this._instanceID = source._instanceID;
			this._classID = source._classID;
			this._userReadableName = source._userReadableName;
			this._isPrimary = source._isPrimary;
			this._description = source._description;
			this._categoryName = source._categoryName;
		}

		public void Delete()
		{
			this._parent.Remove(this);
			this._parent = null;
		}

		public void Store()
		{
			// The Contains check keeps repeated Store calls from adding the instance again.
			if(!_parent.Contains(this))
			{
				_parent.Add(this);
			}
		}

		public void Validate()
		{
		}

		public WorkflowStoreBehaviourBase GetClassForEntity(WebWorkflowEnabledEntityBase entity)
		{
			WorkflowStoreBehaviourBase instance = Class;
			if(null == instance)
			{
				return null;
			}
			
			// Each call creates a new object of the matched class's runtime type, so every entity
			// gets its own behaviour, set up with this configuration, while the factory's instance
			// is not modified here.
			WorkflowStoreBehaviourBase result = (WorkflowStoreBehaviourBase) Activator.CreateInstance(instance.GetType ());
			result.WebProject = _webProject;
			result.Initialize(this, entity);
			return result;
		}

		public void ResetInstanceID()
		{
			this._instanceID = Guid.NewGuid();
		}

		#region Properties
		public Guid InstanceID { get { return this._instanceID; } }
        public Guid ClassID { get { return this._classID; } set { this._classID = value; } }
		private WorkflowStoreBehaviourBase Class 
		{
			get
			{
                // Linear search by ClassID in which the first match wins; a match that is not a
                // WorkflowStoreBehaviourBase gives null.
                IWorkflowStoreBehaviourVisualInformation[] allBehaviourTypes = _webProject.WorkflowManager.StoreBehaviourFactory.AllAvailableTypes;
				if(null == allBehaviourTypes)
				{
					return null;
				}
				foreach(IWorkflowStoreBehaviourVisualInformation availableType in allBehaviourTypes)
				{
					if(availableType.ClassID == this._classID)
					{
						return (availableType as WorkflowStoreBehaviourBase);
					}
				}
				return null;
			}
		}

        public string UserReadableName { get { return this._userReadableName; } set { this._userReadableName = value; } }
		public StringStringDictionary Settings { get { return this._settings; } }
		public bool IsPrimary { get { return this._isPrimary; } set { this._isPrimary = value; } }
		public string Description { get { return this._description; } set { this._description = value; } }
		/// <summary>
		/// An unset or empty category reads as the user manager's default, but StoreToXml writes
		/// the raw field, so the fallback is not persisted.
		/// </summary>
		public string CategoryName { get { return string.IsNullOrEmpty(_categoryName) ? UserManagement.WebUserManager.DefaultCategoryName : _categoryName; } set { this._categoryName = value; } }
		#endregion Properties

		#region internal methods
		internal void LoadFromXml(System.Xml.XmlNode node)
		{
			// attributes
			XmlHelper.ReadAttribute(out this._isPrimary, node.Attributes[@"isPrimary"]);
			XmlHelper.ReadAttribute(out this._instanceID, node.Attributes[@"instanceID"]);
			XmlHelper.ReadAttribute(out this._classID, node.Attributes[@"classID"]);
			XmlHelper.ReadAttribute(out this._userReadableName, node.Attributes[@"userReadableName"]);
			XmlHelper.ReadAttribute(out this._categoryName, node.Attributes[@"categoryName"]);

			// inner text - settings
			this._settings.Clear();
			// The settings were cleared first, so nothing from an earlier load survives. Each add
			// child's name attribute is the key and its inner text the value, and a repeated name
			// is assigned again.
			System.Xml.XmlNodeList nodes = node.SelectNodes(@"add");
			if(null != nodes)
			{
				string name;
				string value;
				foreach(System.Xml.XmlNode settingNode in nodes)
				{
					XmlHelper.ReadAttribute(out name, settingNode.Attributes[@"name"]);
					value = settingNode.InnerText;
					this._settings[name] = value;
				}
			}

			// inner text - description
			System.Xml.XmlNode descriptionNode = node.SelectSingleNode(@"description");
			// A missing description element leaves the current description unchanged.
			if(null != descriptionNode)
			{
				this._description = descriptionNode.InnerText;
			}
		}

		internal void StoreToXml(System.Xml.XmlElement rootElement)
		{
			System.Xml.XmlDocument doc = rootElement.OwnerDocument;

			// attributes
			rootElement.SetAttribute(@"isPrimary", this._isPrimary.ToString());
			// The GUIDs and the bool are written in their ToString forms, e.g. isPrimary="True".
			rootElement.SetAttribute(@"instanceID", this._instanceID.ToString());
			rootElement.SetAttribute(@"classID", _classID.ToString());
			rootElement.SetAttribute(@"userReadableName", this._userReadableName);
			rootElement.SetAttribute(@"categoryName", this._categoryName);

			// inner text - settings
			System.Xml.XmlElement settingElement;
			// Children are appended to whatever rootElement already holds, so calling this twice
			// on one element repeats the add and description nodes.
			foreach(string key in this._settings.Keys)
			{
				settingElement = doc.CreateElement(@"add");
				rootElement.AppendChild(settingElement);
				settingElement.SetAttribute(@"name", key);
				settingElement.InnerText = this._settings[key];
			}

			// inner text - description
			System.Xml.XmlElement descriptionElement = doc.CreateElement(@"description");
			rootElement.AppendChild(descriptionElement);
			descriptionElement.InnerText = this._description;
		}
		#endregion internal methods

		#region ICloneable Members

		public object Clone()
		{
			// The clone points at the same parent but is not added to it until its Store is
			// called.
			WorkflowStoreBehaviourInstance result = new WorkflowStoreBehaviourInstance(this._webProject, this._parent);
			result.CopyFrom(this);
			return result;
		}

		#endregion

		#region Fields
	    private WebProject _webProject;
	    private WorkflowStoreBehaviourInstanceCollection _parent;
	    /// <summary>
	    /// Every new instance gets a fresh ID, which LoadFromXml replaces with the stored one.
	    /// </summary>
	    private Guid _instanceID = Guid.NewGuid();
		private Guid _classID;
		private string _userReadableName;
		private StringStringDictionary _settings = new StringStringDictionary();
		private bool _isPrimary;
		private string _description;
		private string _categoryName;
		#endregion Fields

	}
}
