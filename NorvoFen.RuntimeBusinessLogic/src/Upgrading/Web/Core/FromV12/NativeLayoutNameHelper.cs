/*
 * An extension method that finds the layout name a web project natively uses. It returns null for
 * a missing, unloaded or widget project. When no layout is defined or the layout does not exist,
 * it returns the configured layout folder name. Otherwise it returns the trimmed layout value from
 * the layout's template XML, and falls back to the folder name when that XML is absent or has no
 * non-blank value.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	internal static class NativeLayoutNameHelper
	{
		public static string GetNativeLayoutName(this WebProject project)
		{
			if (project == null || !project.IsLoaded || project.IsWidgetWebProject)
			{
				return null;
			}

			if (!project.SettingsLayout.IsLayoutDefined || !project.SettingsLayout.ExistsLayout)
			{
				return project.SettingsLayout.LayoutFolderName;
			}

			string rawTemplateXml = getLayoutTemplateXmlContent(project);
			string layoutName;
			if (coreProcessTemplateContent(rawTemplateXml, out layoutName))
			{
				return layoutName;
			}
			return project.SettingsLayout.LayoutFolderName;
		}

		private static bool coreProcessTemplateContent(string rawTemplateXml, out string layoutName)
		{
			if (rawTemplateXml.IsEmpty())
			{
				layoutName = null;
				return false;
			}

			var doc = new XmlDocument();
			doc.LoadXml(rawTemplateXml);
			// Example: <template><texts><text name="layout"><value> Basic
			// </value></text></texts></template> yields "Basic" after trimming.
			XmlNode templateXmlNode = doc.SelectSingleNode("/template/texts/text[@name='layout']/value");
			if (templateXmlNode == null || String.IsNullOrWhiteSpace(templateXmlNode.InnerText))
			{
				layoutName = null;
				return false;
			}
			layoutName = templateXmlNode.InnerText.Trim();
			return !layoutName.IsEmpty();
		}

		private static string getLayoutTemplateXmlContent(WebProject project)
		{
			var foundFiles = new List<ZlpFileInfo>();
			// *.zptpl files are added to the list before template.xml, so a .zptpl file wins when
			// both kinds exist. Only the first file in the list is read.
			foundFiles.AddRange(ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "*.zptpl"));
			foundFiles.AddRange(ZlpIOHelper.GetFiles(project.SettingsLayout.LayoutFolderPath, "template.xml"));
			if (foundFiles.Count > 0)
			{
				return foundFiles[0].ReadAllText();
			}
			return null;
		}
	}
}
