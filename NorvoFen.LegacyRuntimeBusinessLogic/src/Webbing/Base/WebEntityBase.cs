/*
 * Base class for web objects tied to a WebProject, adding XML serialization helpers on top of
 * WebObjectBase. Entity values are stored as an XML document with a /root element, whose content
 * subclasses read and write through the virtual LoadValues and StoreValues node overloads. Dynamic
 * settings are a flat name-to-text map stored as <settings><add name="…">text</add></settings>.
 * The project reference can be replaced through the setter, ChangeWebProject or CopyFrom.
 */
using System.Xml;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base
{
	using LegacyRuntimeBase.Sys;
	using Projects;
	using Ralvenor.VoyagerLibrary.Common;
	using CommonInterfaces;
	using Rendering.Flavoring;

	/// <summary>
	/// is flavored Object (has a reference to WebProject, where all flavors are defined)
	/// </summary>
	public class WebEntityBase : WebObjectBase
	{
		private WebProject _webProject;

		protected WebEntityBase(WebProject webProject)
		{
			_webProject = webProject;
		}

		public WebProject WebProject
		{
			get { return _webProject; }
			set { _webProject = value; }
		}

		/// <summary>
		/// Base state is copied first. The project reference is taken only when source is also a
		/// WebEntityBase; otherwise the current project stays.
		/// </summary>
		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			WebEntityBase webSource = source as WebEntityBase;
			if (webSource != null)
			{
				_webProject = webSource._webProject;
			}
		}

		protected void LoadValues(string values)
		{
			if (!string.IsNullOrEmpty(values))
			{
				// A null XmlResolver stops external entities and DTDs from being fetched while
				// loading.
				XmlDocument myValueDocument = new XmlDocument { XmlResolver = null };
				// Characters that XML does not allow are removed first, so such characters in
				// stored text don't make LoadXml throw.
				myValueDocument.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
				// Without a root element nothing is loaded. A null or empty string likewise leaves
				// the current values untouched.
				XmlNode myRootNode = myValueDocument.SelectSingleNode("/root");
				if (myRootNode != null)
				{
					this.LoadValues(myRootNode);
				}
			}
		}

		protected virtual string StoreValues()
		{
			XmlDocument myValueDocument = XmlHelper.CreateDocument();
			XmlElement myRootElement = myValueDocument.CreateElement("root");
			myValueDocument.AppendChild(myRootElement);
			this.StoreValues(myRootElement);
			return myValueDocument.OuterXml;
		}

		internal protected static StringStringDictionary LoadDynamicSettings(string values)
		{
			// A null or empty input returns an empty dictionary, never null.
			StringStringDictionary result = new StringStringDictionary();
			if (!string.IsNullOrEmpty(values))
			{
				XmlDocument myValueDocument = new XmlDocument { XmlResolver = null };
				myValueDocument.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
				XmlNodeList myNodeList = myValueDocument.SelectNodes("/settings/add");
				if (myNodeList != null)
				{
					foreach (XmlNode myNode in myNodeList)
					{
						if (myNode.Attributes != null)
						{
							string name;
							XmlHelper.ReadAttribute(out name, myNode.Attributes["name"]);
							string value = myNode.InnerText;
							// A name that appears twice keeps the text of its last occurrence.
							result[name] = value;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Settings with null or empty values are dropped, so a round trip through
		/// LoadDynamicSettings loses them. A null dictionary yields an empty settings element.
		/// </summary>
		internal protected static string StoreDynamicSettings(StringStringDictionary dynamicSettings)
		{
			XmlDocument myValueDocument = XmlHelper.CreateDocument();
			XmlElement rootElement = myValueDocument.CreateElement("settings");
			myValueDocument.AppendChild(rootElement);
			if (dynamicSettings != null)
			{
				foreach (string name in dynamicSettings.Keys)
				{
					string value = dynamicSettings[name];
					if (!string.IsNullOrEmpty(value))
					{
						XmlElement addElement = myValueDocument.CreateElement("add");
						addElement.SetAttribute("name", name);
						addElement.InnerText = value;
						rootElement.AppendChild(addElement);
					}
				}
			}
			return myValueDocument.OuterXml;
		}

		public void ChangeWebProject(WebProject webProject)
		{
			_webProject = webProject;
		}
	}
}
