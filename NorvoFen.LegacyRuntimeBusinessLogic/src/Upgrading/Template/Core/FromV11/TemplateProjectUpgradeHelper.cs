/*
 * Holds upgrade steps for a template project: regular-expression rewrites of template content,
 * edits to the project's template XML file, and a warning pass over file encodings. The
 * XML-editing methods load the file from XmlFilePath, save it back and then call Reload so the
 * in-memory project matches the file.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV11
{
	internal sealed class TemplateProjectUpgradeHelper
	{
		#region methods

		/// <summary>
		/// Logs a warning for each file in the templates folder whose detected encoding is not
		/// UTF-8; with a null sink, encodings are still detected but nothing is logged.
		/// </summary>
		internal void CheckWarnNonUtf8(
			IUpgradeInfoSink infoSink, IRuntimeBusinessLogicHost host, TemplateProject templateProject)
		{
			ZlpDirectoryInfo version10ConversionTemplateDesignFolder = templateProject.Settings.TemplatesFolder;
			ZlpFileInfo[] tplFiles = version10ConversionTemplateDesignFolder.GetFiles();
			Encoding encoding;
			foreach (ZlpFileInfo tplFile in tplFiles)
			{
				encoding = UnicodeString.DetectHtmlEncoding(tplFile);
				if ((infoSink != null)
					&& !Equals(encoding, Encoding.UTF8))
				{
					infoSink.LogWarning(
						string.Format(
							TemplateUpgradingResources.WrongEncoding,
							tplFile.Name, encoding.EncodingName));
				}
			}
		}

		/// <summary>
		/// Removes each noscript element with its content; lazy matching stops at the nearest
		/// closing tag, and Singleline lets a block span lines.
		/// </summary>
		internal static string RemoveNoScript(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				return content;
			}

			content = Regex.Replace(
				content,
				"<noscript[^>]*>.*?</noscript>",
				string.Empty,
				RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return content;
		}

		/// <summary>
		/// Turns tests on StyleName = "News" into tests on AreaName = "2 - News" for the variables
		/// newsitem and item. The second pattern starts with if, so it leaves newsitem conditions
		/// alone.
		/// </summary>
		internal static string ChangeNewsArea(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				return content;
			}

			content = Regex.Replace(
				content,
				"if\\s+newsitem\\.IsActive\\s+and\\s+newsitem\\.StyleName\\s+=\\s+\"News\"\\s+then",
				"if newsitem.IsActive and newsitem.AreaName = \"2 - News\" then",
				RegexOptions.IgnoreCase | RegexOptions.Singleline);

			content = Regex.Replace(
				content,
				"if\\s+item\\.IsActive\\s+and\\s+item\\.StyleName\\s+=\\s+\"News\"\\s+then",
				"if item.IsActive and item.AreaName = \"2 - News\" then",
				RegexOptions.IgnoreCase | RegexOptions.Singleline);

			return content;
		}

		/// <summary>
		/// Strips a one-digit prefix from area-name parameters, e.g. value="2 - News" /&gt; becomes
		/// value="News" /&gt;.
		/// </summary>
		public static void RenameAreas(TemplateProject templateProject)
		{
			FromV10.TemplateProjectUpgradeHelper.IterateTemplateHtmlFiles(
				templateProject,
				delegate(string fileContent)
				{
					string newFileContent = Regex.Replace(
						fileContent, "(<zp:param name=\"area-name\" value=\")\\d - (\\w+\" />)", "$1$2",
						RegexOptions.IgnoreCase | RegexOptions.Singleline);
					return newFileContent;
				});
		}

		/// <summary>
		/// Each name loads, edits and saves the file anew, so every pass sees the previous one's
		/// removals.
		/// </summary>
		public static void DeleteAreaGrids(TemplateProject templateProject, params string[] gridNames)
		{
			XmlDocument xmlDocumentTemplateXml;
			XmlNodeList nodes;
			foreach (string gridName in gridNames)
			{
				xmlDocumentTemplateXml = new XmlDocument();
				xmlDocumentTemplateXml.Load(templateProject.XmlFilePath);
				nodes =
					xmlDocumentTemplateXml.SelectNodes(
						string.Format("/template/grids/grid[@name='{0}' and @type='Area']", gridName));
				if (nodes != null)
				{
					foreach (XmlNode node in nodes)
					{
						if (node.ParentNode != null)
						{
							node.ParentNode.RemoveChild(node);
						}
					}

					xmlDocumentTemplateXml.Save(templateProject.XmlFilePath);
				}
			}

			templateProject.Reload();
		}

		/// <summary>
		/// Turns legacy font tags in node values into a heading element named by #data(name_level)
		/// or a span with class bildunterschrift.
		/// </summary>
		public static void ReplaceLegacyFontTagTemplates(TemplateProject templateProject)
		{
			var templateXml = new XmlDocument();
			templateXml.Load(templateProject.XmlFilePath);

			templateXml.IterateThroughAllNodes(
				delegate(XmlNode node)
				{
					if (!string.IsNullOrEmpty(node.Value))
					{
						node.Value = node.Value.Replace("<zp:tag name=\"font_Überschrift\">#data(name)</zp:tag>", "<#data(name_level) style=\"text-align:#data(name_align)\">#data(name)</#data(name_level)>");
						node.Value = node.Value.Replace("<zp:tag name=\"font_Überschrift\">#data(name)</zp:tag>", "<#data(name_level) style=\"text-align:#data(name_align)\">#data(name)</#data(name_level)>");
						node.Value = node.Value.Replace("<zp:tag name=\"font_Bildunterschrift\">#data(Titel)</zp:tag>", "<span class=\"bildunterschrift\">#data(Titel)</span>");

					}
				});

			templateXml.Save(templateProject.XmlFilePath);
			templateProject.Reload();
		}

		#endregion
	}
}
