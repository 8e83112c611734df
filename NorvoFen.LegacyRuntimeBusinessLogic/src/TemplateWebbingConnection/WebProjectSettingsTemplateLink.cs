// Missing class of this part, written from its callers: the project's template links, kept as XML in the dynamic setting "templateLinkSettings" (<settings><link .../></settings>, the shape the upgrade step to version 149 writes).
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection
{
    public class WebProjectSettingsTemplateLink
    {
        private const string SettingName = "templateLinkSettings";
        private readonly WebProject _webProject;
        private readonly List<WebSettingsTemplateLink> _links = new List<WebSettingsTemplateLink>();

        public WebProjectSettingsTemplateLink(WebProject webProject)
        {
            _webProject = webProject;
        }

        public WebSettingsTemplateLink[] TemplateLinks => _links.ToArray();

        /// <summary>
        /// Null when no link is marked primary.
        /// </summary>
        public WebSettingsTemplateLink PrimaryTemplateLink => _links.FirstOrDefault(l => l.IsPrimary);

        public TemplateProject PrimaryTemplateProject => PrimaryTemplateLink?.GetTemplateProject();

        /// <summary>
        /// The link whose template project has the same project file.
        /// </summary>
        public WebSettingsTemplateLink LookupTemplateLink(TemplateProject templateProject)
        {
            if (templateProject == null)
                return null;
            return _links.FirstOrDefault(l => string.Equals(l.GetTemplateProject()?.XmlFilePath, templateProject.XmlFilePath, StringComparison.OrdinalIgnoreCase));
        }

        public WebSettingsTemplateLink GetTemplateLinkBySymbolicName(string symbolicName)
        {
            return _links.FirstOrDefault(l => string.Equals(l.SymbolicName, symbolicName, StringComparison.OrdinalIgnoreCase));
        }

        public void AddTemplateLink(WebSettingsTemplateLink link)
        {
            _links.Add(link);
        }

        public void RemoveTemplateLink(WebSettingsTemplateLink link)
        {
            _links.Remove(link);
        }

        public WebProjectSettingsTemplateLink Clone(WebProject webProject)
        {
            var clone = new WebProjectSettingsTemplateLink(webProject);
            foreach (var link in _links)
                clone._links.Add((WebSettingsTemplateLink)link.Clone(webProject, Rendering.Flavoring.StoreInformation.All));
            return clone;
        }

        public void Load()
        {
            _links.Clear();
            var root = WebProjectSettingsXml.Read(_webProject, SettingName);
            var nodes = root?.SelectNodes("link");
            if (nodes == null)
                return;
            foreach (System.Xml.XmlNode node in nodes)
            {
                var link = new WebSettingsTemplateLink(_webProject);
                link.LoadValues(node);
                _links.Add(link);
            }
        }

        public void Store()
        {
            WebProjectSettingsXml.Write(_webProject, SettingName, root =>
            {
                foreach (var link in _links)
                {
                    var element = root.OwnerDocument.CreateElement("link");
                    link.StoreValues(element);
                    root.AppendChild(element);
                }
            });
        }
    }
}
