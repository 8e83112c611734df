/*
 * Edits the template XML document held by a TemplateProject and writes it back to the project's
 * XmlFilePath after each change. Two static predicates match a node by its "name" and "type"
 * attributes, compared case-insensitively with the invariant culture. The instance methods use
 * them to find text entries under template/texts, or nodes picked by an XPath, before adding,
 * revaluing or retyping them.
 */
using System;
using System.Xml;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV09
{
  internal sealed class TemplateProjectUpgradeHelper
  {
    private readonly TemplateProject _templateProject;

    public TemplateProjectUpgradeHelper(TemplateProject templateProject)
    {
      _templateProject = templateProject;
    }

    /// <summary>
    /// Returns true only when the name argument is non-empty, the node's "name" equals it, and the
    /// node's "type" is non-empty and equals the type argument; a null node or one without
    /// attributes gives false.
    /// </summary>
    public static bool IsTemplateWithNameAndType(XmlNode node, string name, string type)
    {
      if (node != null && node.Attributes != null)
      {
        string strRead;

        XmlHelper.ReadAttribute(out strRead, node.Attributes["name"]);
        if (!string.IsNullOrEmpty(name) && (string.Compare(strRead, name, StringComparison.InvariantCultureIgnoreCase) == 0))
        {
          XmlHelper.ReadAttribute(out strRead, node.Attributes["type"]);
          if (!string.IsNullOrEmpty(strRead) && (string.Compare(strRead, type, StringComparison.InvariantCultureIgnoreCase) == 0))
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// The same type test as above, without the name check; a missing or empty "type" attribute
    /// gives false.
    /// </summary>
    public static bool IsTemplateWithType(XmlNode node, string type)
    {
      if (node != null && node.Attributes != null)
      {
        string strRead;

        XmlHelper.ReadAttribute(out strRead, node.Attributes["type"]);
        if (!string.IsNullOrEmpty(strRead) &&
            string.Compare(strRead, type, StringComparison.InvariantCultureIgnoreCase) == 0)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Appends &lt;text name type&gt;&lt;value&gt;CDATA&lt;/value&gt;&lt;/text&gt; as the last
    /// child of template/texts and throws if that node is absent. CDATA keeps any markup in the
    /// value as text. An entry with the same name and type is not looked for first.
    /// </summary>
    public void AddTextTemplate(string name, string type, string value)
    {
      var xmlNode = _templateProject.TemplateXmlDocument.SelectSingleNode("template/texts");
      if (xmlNode == null) throw new Exception(TemplateUpgradingResources.NoTextsXmlNode);

      XmlElement xmlTextTemplate = _templateProject.TemplateXmlDocument.CreateElement("text");
      xmlNode.AppendChild(xmlTextTemplate);

      XmlAttribute xmlNameAttribute = _templateProject.TemplateXmlDocument.CreateAttribute("name");
      xmlNameAttribute.InnerText = name;
      xmlTextTemplate.Attributes.Append(xmlNameAttribute);

      xmlNameAttribute = _templateProject.TemplateXmlDocument.CreateAttribute("type");
      xmlNameAttribute.InnerText = type;
      xmlTextTemplate.Attributes.Append(xmlNameAttribute);

      XmlElement xmlTextTemplateValueElement = _templateProject.TemplateXmlDocument.CreateElement("value");
      xmlTextTemplateValueElement.AppendChild(_templateProject.TemplateXmlDocument.CreateCDataSection(value));
      xmlTextTemplate.AppendChild(xmlTextTemplateValueElement);

      _templateProject.TemplateXmlDocument.Save(_templateProject.XmlFilePath);
    }

    /// <summary>
    /// Only the first entry that matches the template's name and type string is changed: its old
    /// value element is dropped, a new CDATA value is appended and the file is saved. If no entry
    /// matches, an exception naming the template is thrown.
    /// </summary>
    public void ChangeTextTemplate(TextTemplate template, string newValue)
    {
      var xmlNodeList = _templateProject.TemplateXmlDocument.SelectNodes("template/texts/text");
      if (xmlNodeList != null)
      {
        foreach (XmlNode xmlNode in xmlNodeList)
        {
          if (IsTemplateWithNameAndType(xmlNode, template.Name, template.Type.ToString()))
          {
            var xmlValueNode = xmlNode.SelectSingleNode("value");
            if (xmlValueNode != null) xmlNode.RemoveChild(xmlValueNode);

            XmlElement xmlValueElement = _templateProject.TemplateXmlDocument.CreateElement("value");
            xmlValueElement.AppendChild(_templateProject.TemplateXmlDocument.CreateCDataSection(newValue));
            xmlNode.AppendChild(xmlValueElement);

            _templateProject.TemplateXmlDocument.Save(_templateProject.XmlFilePath);

            return;
          }
        }
      }

      throw new Exception(string.Format(TemplateUpgradingResources.TextTemplateNameTypeNotFound, template.Name, template.Type));
    }

    public void ChangeType(string xpath, string oldType, string newType)
    {
      // The file is written only if at least one node was retyped.
      var wasChanged = false;

      var xmlNodeList = _templateProject.TemplateXmlDocument.SelectNodes(xpath);
      if (xmlNodeList != null)
      {
        foreach (XmlNode xmlNode in xmlNodeList)
        {
          if (xmlNode.Attributes != null && IsTemplateWithType(xmlNode, oldType))
          {
            xmlNode.Attributes["type"].InnerText = newType;
            wasChanged = true;
          }
        }
      }

      if (wasChanged)
      {
        _templateProject.TemplateXmlDocument.Save(_templateProject.XmlFilePath);
      }
    }
  }
}
