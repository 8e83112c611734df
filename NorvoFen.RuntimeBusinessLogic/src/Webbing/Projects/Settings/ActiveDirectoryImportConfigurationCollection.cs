/*
 * Keeps a project's Active Directory import configurations as a list, filled from one XML string
 * in the project's dynamic settings when constructed. load parses that string, creates one
 * configuration per node through its Load method, and sorts the list by name. Store reverses this
 * when the project is writable: it builds a configurations document, asks each item to write its
 * element, and saves the XML text, or clears the setting when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;

// ReSharper disable CheckNamespace

#pragma warning disable 693

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
    public class ActiveDirectoryImportConfigurationCollection : List<ActiveDirectoryImportConfiguration>
    {
        readonly WebProject _project;
        /// <summary>
        /// Read from the root attribute by load and written back by Store; nothing else in this
        /// class uses it.
        /// </summary>
        Guid _selectedConfigurationUniqueID;

        /// <summary>
        /// Loading runs here, so the list reflects the project settings as soon as the collection
        /// exists.
        /// </summary>
        public ActiveDirectoryImportConfigurationCollection(WebProject project)
        {
            _project = project;
            load();
        }

        [JsonIgnore]
        public WebProject WebProject
        {
            [DebuggerStepThrough]
            get => _project;
        }

        public ActiveDirectoryImportConfiguration FactoryNewConfiguration()
        {
            return new ActiveDirectoryImportConfiguration(this);
        }

        /// <summary>
        /// Hides List.Add and forwards to it; a call through a List&lt;T&gt; reference goes
        /// straight to the base method.
        /// </summary>
        public new void Add(ActiveDirectoryImportConfiguration item)
        {
            base.Add(item);
        }

        /// <summary>
        /// Compares names ignoring case and returns the first match in list order, or null when
        /// none matches.
        /// </summary>
        public ActiveDirectoryImportConfiguration GetByName(string name)
        {
            return this.FirstOrDefault(configuration => String.Compare(name, configuration.Name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        void load()
        {
            var xml = ConvertHelper.ToString(_project.SettingsDynamic["ActiveDirectoryImportConfigurations"]);

            // Cleared even when the setting is empty, so an absent setting always gives an empty
            // list.
            Clear();

            if (!string.IsNullOrEmpty(xml))
            {
                var doc = new XmlDocument();
                // Characters are cleaned by NorvoFenXmlHelper before parsing, and the cleaned text
                // is what LoadXml reads.
                doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(xml));
                var configurationsElem = doc.SelectSingleNode("/configurations");
                if (configurationsElem?.Attributes != null)
                {
                    XmlHelper.ReadAttribute(out _selectedConfigurationUniqueID, configurationsElem.Attributes["selectedConfigurationUniqueID"]);
                }

                var configurationNodeList = doc.SelectNodes("/configurations/configuration");
                if (configurationNodeList != null)
                    foreach (XmlNode node in configurationNodeList)
                    {
                        var configuration = new ActiveDirectoryImportConfiguration(this);
                        configuration.Load(node);
                        Add(configuration);
                    }
            }
            // The sort is ordinal and case-sensitive, unlike the case-insensitive lookup in
            // GetByName.
            Sort((a, b) => String.CompareOrdinal(a.Name, b.Name));
        }

        internal void Store()
        {
            if (_project.ReadOnlyMode == ReadOnlyMode.Writable)
            {
                if (Count <= 0)
                {
                    // An empty list removes the stored XML by setting the value to null instead of
                    // writing an empty root element.
                    _project.SettingsDynamic["ActiveDirectoryImportConfigurations"] = null;
                }
                else
                {
                    var xml = XmlHelper.CreateDocument();

                    var rootElem = xml.CreateElement("configurations");
                    xml.AppendChild(rootElem);
                    rootElem.SetAttribute("selectedConfigurationUniqueID", _selectedConfigurationUniqueID.ToString());

                    foreach (var item in this)
                    {
                        var elem = xml.CreateElement("configuration");
                        rootElem.AppendChild(elem);
                        item.Store(elem);
                    }
                    _project.SettingsDynamic["ActiveDirectoryImportConfigurations"] = xml.OuterXml;
                }
            }
        }
    }
}
