// Missing helper of this part, beside the settings classes that keep their values as one XML text each in the project's dynamic settings (<settings .../>).
using System;
using System.Xml;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	internal static class WebProjectSettingsXml
	{
		/// <summary>
		/// The root element of the stored XML, or null when the setting is empty.
		/// </summary>
		public static XmlElement Read(WebProject webProject, string settingName)
		{
			var xml = webProject.SettingsDynamic[settingName] as string;
			if (string.IsNullOrEmpty(xml))
				return null;
			var doc = new XmlDocument { XmlResolver = null };
			doc.LoadXml(xml);
			return doc.DocumentElement;
		}

		/// <summary>
		/// Writes a new &lt;settings&gt; root filled by the caller; a read-only project stores nothing.
		/// </summary>
		public static void Write(WebProject webProject, string settingName, Action<XmlElement> fill)
		{
			if (webProject.IsReadOnly)
				return;
			var doc = new XmlDocument();
			var root = doc.CreateElement("settings");
			doc.AppendChild(root);
			fill(root);
			webProject.SettingsDynamic[settingName] = doc.OuterXml;
			webProject.SettingsDynamic.Flush();
		}

		public static void SetAttribute(XmlElement element, string name, string value)
		{
			if (value != null)
				element.SetAttribute(name, value);
		}
	}
}
