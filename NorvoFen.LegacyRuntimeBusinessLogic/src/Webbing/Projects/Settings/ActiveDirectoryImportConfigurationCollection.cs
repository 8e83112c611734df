/*
 * Keeps all directory import configurations of one web project as a list, and moves them between
 * that list and a single XML string held under the ActiveDirectoryImportConfigurations key of the
 * project's dynamic settings. The constructor loads at once, creating each entry with this
 * collection as owner and handing it its XML node. Store builds a fresh document and lets each
 * entry write its own element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
  public class ActiveDirectoryImportConfigurationCollection
    : List<ActiveDirectoryImportConfiguration>
  {
    private readonly WebProject _webProject;
    /// <summary>
    /// Read from the root element's attribute and written back to it; nothing else here sets it.
    /// </summary>
    private Guid _selectedConfigurationUniqueID;

    public ActiveDirectoryImportConfigurationCollection(
      WebProject webProject)
    {
      _webProject = webProject;
      load();
    }

    public WebProject WebProject
    {
      get { return _webProject; }
    }

    public ActiveDirectoryImportConfiguration FactoryNewConfiguration()
    {
      var configuration = new ActiveDirectoryImportConfiguration(this);
      return configuration;
    }

    public new void Add(ActiveDirectoryImportConfiguration item)
    {
      base.Add(item);
    }

    /// <summary>
    /// Compares names by ordinal value ignoring case and returns the first match, or null when none
    /// matches.
    /// </summary>
    public ActiveDirectoryImportConfiguration GetByName(string name)
    {
      return
        this.FirstOrDefault(
          configuration =>
            string.Compare(name, configuration.Name, StringComparison.OrdinalIgnoreCase) == 0);
    }

    private void load()
    {
      string rawValue = ConvertHelper.ToString(_webProject.SettingsDynamic["ActiveDirectoryImportConfigurations"]);
      // Clears first so the list holds only what the stored string contains; an empty or missing
      // setting leaves the list empty.
      Clear();
      if (!string.IsNullOrEmpty(rawValue))
      {
        var xml = new XmlDocument();
        xml.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(rawValue));

        // read all additional information
        XmlNode node = xml.SelectSingleNode("/configurations");
        if (node != null && node.Attributes != null)
          XmlHelper.ReadAttribute(out _selectedConfigurationUniqueID,
                                  node.Attributes["selectedConfigurationUniqueID"]);

        // read all configurations
        XmlNodeList nodes = xml.SelectNodes("/configurations/configuration");
        if (nodes != null)
        {
          foreach (XmlNode subNode in nodes)
          {
            var configuration = new ActiveDirectoryImportConfiguration(this);
            configuration.Load(subNode);
            Add(configuration);
          }
        }
      }
      // Sorts by name in case-sensitive ordinal order once, after loading; entries added later
      // through Add are appended unsorted.
      Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
    }

    internal void Store()
    {
      if (!_webProject.IsReadOnly)
      {
        // if not sources, then null it (do not store)
        if (Count <= 0)
        {
          _webProject.SettingsDynamic["ActiveDirectoryImportConfigurations"] = null;
          return;
        }

        // create new document
        XmlDocument xmlDocument = XmlHelper.CreateDocument();
        XmlElement rootElement = xmlDocument.CreateElement("configurations");
        xmlDocument.AppendChild(rootElement);
        rootElement.SetAttribute("selectedConfigurationUniqueID", _selectedConfigurationUniqueID.ToString());

        // store sources
        foreach (ActiveDirectoryImportConfiguration configuration in this)
        {
          XmlElement element = xmlDocument.CreateElement("configuration");
          rootElement.AppendChild(element);
          configuration.Store(element);
        }

        // store all to configuration
        _webProject.SettingsDynamic["ActiveDirectoryImportConfigurations"] =
          xmlDocument.OuterXml;
      }
    }
  }
}
