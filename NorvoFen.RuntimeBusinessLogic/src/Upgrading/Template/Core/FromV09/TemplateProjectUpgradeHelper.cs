/*
 * Edits a template project's XML document, adding a text template, replacing a text template's
 * value or renaming type attributes, and writes the whole document back to the project's XML file
 * after each change. The two static predicates compare a node's "name" and "type" attributes
 * case-insensitively, and the instance methods use them to pick nodes. AddTextTemplate saves
 * unless it throws, ChangeTextTemplate saves on its first match, and ChangeType saves only when it
 * changed something.
 */
using System;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV09
{
	internal sealed class TemplateProjectUpgradeHelper
	{
		/// <summary>
		/// Project whose TemplateXmlDocument every instance method edits and whose XmlFilePath it
		/// saves to.
		/// </summary>
		private readonly TemplateProject _templateProject;

		public TemplateProjectUpgradeHelper(TemplateProject templateProject)
		{
			_templateProject = templateProject;
		}

		public static bool IsTemplateWithNameAndType(XmlNode node, string name, string type)
		{
			if (node != null)
			{
				if (node.Attributes != null)
				{
					string nameOfTemplate;
					XmlHelper.ReadAttribute(out nameOfTemplate, node.Attributes["name"]);
					// A null or empty name argument makes the method return false without looking
					// at the type.
					if (!String.IsNullOrEmpty(name))
					{
						// Matching ignores case, so a "name" attribute of "Header" matches the
						// argument "HEADER"; a missing attribute gives a null nameOfTemplate,
						// which never equals a non-empty name.
						if (String.Compare(nameOfTemplate, name, StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							string typeOfTemplate;
							XmlHelper.ReadAttribute(out typeOfTemplate, node.Attributes["type"]);
							// A missing or empty "type" attribute never matches, even when the
							// type argument is also empty.
							if (!String.IsNullOrEmpty(typeOfTemplate))
							{
								if (String.Compare(typeOfTemplate, type, StringComparison.InvariantCultureIgnoreCase) == 0)
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		public static bool IsTemplateWithType(XmlNode node, string type)
		{
			if (node != null)
			{
				if (node.Attributes != null)
				{
					string typeOfTemplate;
					XmlHelper.ReadAttribute(out typeOfTemplate, node.Attributes["type"]);
					if (!String.IsNullOrEmpty(typeOfTemplate))
					{
						if (String.Compare(typeOfTemplate, type, StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Weil alle Templates in Version 0.9-Projekten vom Typ <see cref="StaticTemplate"/>, d. h.
		/// auch alle Text-Templates, ist es nötig, bestimmte Text-Templates für die Umwandlung zu "outen"
		/// </summary>
		public void AddTextTemplate(string name, string type, string value)
		{
			// Text-Template hinzufügen.
			XmlNode textsNode = _templateProject.TemplateXmlDocument.SelectSingleNode("template/texts");
			// Throws before anything is created, so the document stays unchanged when there is no
			// texts element.
			if (textsNode == null)
			{
				throw new Exception(TemplateUpgradingResources.NoTextsXmlNode);
			}
			XmlElement newElement = _templateProject.TemplateXmlDocument.CreateElement("text");
			textsNode.AppendChild(newElement);
			// Attribut: "name".
			XmlAttribute newAttr = _templateProject.TemplateXmlDocument.CreateAttribute("name");
			newAttr.InnerText = name;
			newElement.Attributes.Append(newAttr);
			// Attribut: "type".
			newAttr = _templateProject.TemplateXmlDocument.CreateAttribute("type");
			newAttr.InnerText = type;
			newElement.Attributes.Append(newAttr);
			// "value"-Element hinzufügen.
			XmlElement valueElement = _templateProject.TemplateXmlDocument.CreateElement("value");
			// Storing the value as CDATA lets markup in it be kept as written.
			valueElement.AppendChild(_templateProject.TemplateXmlDocument.CreateCDataSection(value));
			newElement.AppendChild(valueElement);
			// Datei speichern.
			_templateProject.TemplateXmlDocument.Save(_templateProject.XmlFilePath);
		}

		public void ChangeTextTemplate(TextTemplate template, string newValue)
		{
			XmlNodeList nodes = _templateProject.TemplateXmlDocument.SelectNodes("template/texts/text");
			if (nodes != null)
			{
				foreach (XmlNode node in nodes)
				{
					// The enum value is compared as its ToString() text, ignoring case.
					if (IsTemplateWithNameAndType(node, template.Name, template.Type.ToString()))
					{
						// ZetaHtmlPage: Alle Text-Ressource-Felder referenzieren das "value"-Element. Darum
						// wird der alte Inhalt durch Löschung des "value"-Elements entfernt. Anschließend wird
						// durch einen zweiten Schritt mit selbigem Namen das neue "value"-Element erstellt.
						XmlNode deleteNode = node.SelectSingleNode("value");
						// A text without a value element is still updated; it simply gains one.
						if (deleteNode != null)
						{
							node.RemoveChild(deleteNode);
						}
						XmlElement valueElement = _templateProject.TemplateXmlDocument.CreateElement("value");
						valueElement.AppendChild(_templateProject.TemplateXmlDocument.CreateCDataSection(newValue));
						// The new value element goes in as the last child, so its position can
						// differ from the old one.
						node.AppendChild(valueElement);
						// Datei speichern.
						_templateProject.TemplateXmlDocument.Save(_templateProject.XmlFilePath);
						// Only the first matching text is changed; later texts with the same name
						// and type stay as they are.
						return;
					}
				}
			}

			// Reached when the document has no texts or none of them match.
			throw new Exception(String.Format(TemplateUpgradingResources.TextTemplateNameTypeNotFound, template.Name, template.Type));
		}

		public void ChangeType(string xpath, string oldType, string newType)
		{
			bool changedContent = false;
			XmlNodeList nodes = _templateProject.TemplateXmlDocument.SelectNodes(xpath);
			if (nodes != null)
			{
				foreach (XmlNode node in nodes)
				{
					if (node.Attributes != null)
					{
						if (IsTemplateWithType(node, oldType))
						{
							// The indexer cannot be null here, because IsTemplateWithType returned
							// true only after reading a non-empty "type" attribute.
							node.Attributes["type"].InnerText = newType;
							changedContent = true;
						}
					}
				}
			}
			// When no node matched, the file is not rewritten.
			if (changedContent)
			{
				// Datei speichern.
				_templateProject.TemplateXmlDocument.Save(_templateProject.XmlFilePath);
			}
		}
	}
}
