/*
 * Reads and writes a project's template links in template-links.xml in the project root. Reading
 * turns each /templateLinks/templateLink element into a WebSettingsTemplateLink through
 * LoadValues. Writing replaces the file with a templateLinks root that holds one element per link,
 * filled by StoreValues. The overloads without a path use the same path as ExternalFilePath.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection {
	internal sealed class WebSettingsTemplateLinkExternalFileController {
		private readonly WebProject _webProject;

		public WebSettingsTemplateLinkExternalFileController(WebProject webProject) {
			_webProject = webProject;
		}

		public static string ExternalFileName {
			get { return "template-links.xml"; }
		}

		public bool HasExternalFile {
			get { return ZlpIOHelper.FileExists(ExternalFilePath); }
		}

		/// <summary>
		/// The path is rebuilt from the project root on every read, so it follows changes to that
		/// root.
		/// </summary>
		public string ExternalFilePath {
			get { return ZlpPathHelper.Combine(_webProject.SettingsGeneral.TryGetProjectRoot().FullName, ExternalFileName); }
		}

		public WebSettingsTemplateLink[] ReadFromExternalFile() {
			return ReadFromExternalFile(ZlpPathHelper.Combine(_webProject.SettingsGeneral.TryGetProjectRoot().FullName, ExternalFileName));
		}

		/// <summary>
		/// A missing file yields an empty array rather than an exception; the links keep the
		/// document order of their elements.
		/// </summary>
		public WebSettingsTemplateLink[] ReadFromExternalFile(string filePath) {
			List<WebSettingsTemplateLink> retVal = new List<WebSettingsTemplateLink>();

			if (ZlpIOHelper.FileExists(filePath)) {
				XmlDocument xmlDoc = XmlHelper.CreateDocument();
				xmlDoc.XmlResolver = null;

				xmlDoc.Load(filePath);

				XmlNodeList nodeList = xmlDoc.SelectNodes("/templateLinks/templateLink");

				if (nodeList != null) {
					foreach (XmlNode node in nodeList) {
						WebSettingsTemplateLink webSettingsTemplateLink = new WebSettingsTemplateLink(_webProject);

						webSettingsTemplateLink.LoadValues(node);

						retVal.Add(webSettingsTemplateLink);
					}
				}
			}

			return retVal.ToArray();
		}

		public void WriteToExternalFile(WebSettingsTemplateLink[] templateLinks) {
			WriteToExternalFile(templateLinks, ZlpPathHelper.Combine(_webProject.SettingsGeneral.TryGetProjectRoot().FullName, ExternalFileName));
		}

		/// <summary>
		/// Any existing file is deleted first, and its directory is created if absent, so the file
		/// ends up holding only the links passed now. A null array writes an empty templateLinks
		/// root.
		/// </summary>
		public void WriteToExternalFile(WebSettingsTemplateLink[] templateLinks, string filePath) {
			if (ZlpIOHelper.FileExists(filePath)) {
				ZlpIOHelper.DeleteFile(filePath);
			}

			if (!ZlpIOHelper.DirectoryExists(ZlpPathHelper.GetDirectoryPathNameFromFilePath(filePath))) {
				ZlpIOHelper.CreateDirectory(ZlpPathHelper.GetDirectoryPathNameFromFilePath(filePath));
			}

			// The document is created through XmlHelper with UTF-8 encoding before it is saved.
			XmlDocument xmlDoc = XmlHelper.CreateDocument(Encoding.UTF8);
			XmlElement mainNode = xmlDoc.CreateElement("templateLinks");

			xmlDoc.AppendChild(mainNode);

			if (templateLinks != null) {
				foreach (WebSettingsTemplateLink templateLink in templateLinks) {
					XmlElement node = xmlDoc.CreateElement("templateLink");

					mainNode.AppendChild(node);

					templateLink.StoreValues(node);
				}
			}

			xmlDoc.Save(filePath);
		}
	}
}
