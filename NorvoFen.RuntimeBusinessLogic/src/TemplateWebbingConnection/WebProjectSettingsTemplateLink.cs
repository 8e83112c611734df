// Missing class of this part, written from its callers: the project's template links, kept as XML in the project's dynamic setting "templateLinkSettings" (<settings><link .../></settings>).
using System;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection
{
    public class WebProjectSettingsTemplateLink
    {
        private const string SettingName = "templateLinkSettings";
        private readonly WebProject _webProject;
        private readonly WebSettingsTemplateLinkCollection _links = new WebSettingsTemplateLinkCollection();

        public WebProjectSettingsTemplateLink(WebProject webProject)
        {
            _webProject = webProject;
        }

        public WebSettingsTemplateLinkCollection TemplateLinks => _links;

        /// <summary>
        /// Null when no link is marked primary.
        /// </summary>
        public WebSettingsTemplateLink PrimaryTemplateLink => _links.FirstOrDefault(l => l.IsPrimary);

        public TemplateProject PrimaryTemplateProject => PrimaryTemplateLink?.GetTemplateProject();

        /// <summary>
        /// The link whose template project has the same project file; null when none has.
        /// </summary>
        public WebSettingsTemplateLink LookupTemplateLink(TemplateProject templateProject)
        {
            if (templateProject == null)
                return null;
            return _links.FirstOrDefault(l => string.Equals(l.GetTemplateProject()?.XmlFilePath, templateProject.XmlFilePath, StringComparison.OrdinalIgnoreCase));
        }

        public void AddTemplateLink(WebSettingsTemplateLink link)
        {
            _links.Add(link);
        }

        public void RemoveTemplateLink(WebSettingsTemplateLink link)
        {
            _links.Remove(link);
        }

        public void Load()
        {
            _links.Clear();
            var xml = _webProject.SettingsDynamic[SettingName] as string;
            if (string.IsNullOrEmpty(xml))
                return;
            var document = new XmlDocument();
            document.LoadXml(xml);
            var nodes = document.DocumentElement?.SelectNodes("link");
            if (nodes == null)
                return;
            foreach (XmlNode node in nodes)
            {
                var link = new WebSettingsTemplateLink(_webProject);
                link.LoadValues(node);
                _links.Add(link);
            }
        }

        public void Store()
        {
            var document = new XmlDocument();
            var root = document.CreateElement("settings");
            document.AppendChild(root);
            foreach (var link in _links)
            {
                var element = document.CreateElement("link");
                link.StoreValues(element);
                root.AppendChild(element);
            }
            _webProject.SettingsDynamic[SettingName] = document.OuterXml;
        }
    }
}
