using System;
using System.Linq;
using System.Xml;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV12
{
	/// <summary>
	/// Removes the item templates of an article style from the template projects that the web project
	/// links (its templates, not its layout), so that the style's layout item templates are the ones used.
	/// </summary>
	internal sealed class ArticleItemTemplateDeleter
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _project;

		public ArticleItemTemplateDeleter(IRuntimeBusinessLogicHost host, WebProject project)
		{
			_host = host;
			_project = project;
		}

		public void DeleteItemTemplateFromNonLayoutTemplates(string articleStyleName)
		{
			foreach (var templateLink in _project.SettingsTemplateLink.TemplateLinks)
			{
				var templateProject = templateLink.GetTemplateProject();
				var itemsNode = templateProject?.TemplateXmlDocument.SelectSingleNode("template/items");
				if (itemsNode == null) continue;

				// The template XML holds the style as the articlestyle attribute of each item (see the
				// template conversion).
				var itemNodes = itemsNode.ChildNodes.OfType<XmlElement>().Where(node =>
					string.Equals(node.GetAttribute("articlestyle"), articleStyleName, StringComparison.OrdinalIgnoreCase)).ToList();
				if (itemNodes.Count <= 0) continue;

				foreach (var itemNode in itemNodes)
				{
					itemsNode.RemoveChild(itemNode);
				}

				templateProject.Store();
			}
		}
	}
}
