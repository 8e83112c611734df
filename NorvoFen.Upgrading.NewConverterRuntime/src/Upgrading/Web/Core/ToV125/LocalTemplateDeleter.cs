/*
 * Moves the template folder to the recycle bin; the folder is named by the templatefolder
 * attribute in the project's template link settings and is looked up below the project's web
 * folder. Missing settings, a missing attribute, an empty value or a nonexistent folder leave
 * everything as it is, while malformed XML makes LoadXml throw.
 */
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.NewConverterRuntime.Common;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125
{
	internal sealed class LocalTemplateDeleter
	{
		private readonly WebProject _webProject;

		public LocalTemplateDeleter(WebProject webProject)
		{
			_webProject = webProject;
		}

		public void DeleteTemplateFolder()
		{
			var templateLinkSettings = _webProject.SettingsDynamic["templateLinkSettings"].ToStringOrDefault();
			if (!string.IsNullOrEmpty(templateLinkSettings))
			{
				var doc = new XmlDocument();
				doc.LoadXml(templateLinkSettings);
				var templateFolderNode = doc.SelectSingleNode("/settings/link/@templatefolder");
				if (templateFolderNode != null)
				{
					var templateFolder = templateFolderNode.Value;
					if (!string.IsNullOrEmpty(templateFolder))
					{
						var sourceTemplateFolderPath = _webProject.BaseFolderPath.CombineDirectory("web", templateFolder);
						if (sourceTemplateFolderPath.Exists)
						{
							sourceTemplateFolderPath.MoveToRecycleBin();
						}
					}
				}
			}
		}
	}
}
