// Missing class of this part, written from its callers: the project's layout and variant, kept as XML in the dynamic setting "layoutSettings" (the shape the upgrade step to version 150 writes).
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	public class WebProjectSettingsLayout
	{
		private const string SettingName = "layoutSettings";
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _webProject;

		public WebProjectSettingsLayout(IRuntimeBusinessLogicHost host, WebProject webProject)
		{
			_host = host;
			_webProject = webProject;
		}

		public string LayoutFolderName { get; set; }

		public string VariantFileName { get; set; }

		public bool IsLayoutDefined => !string.IsNullOrEmpty(LayoutFolderName);

		/// <summary>
		/// The project's own layouts folder is searched before the host's.
		/// </summary>
		public bool ExistsLayout => IsLayoutDefined && findLayout(false) != null;

		public Layout Layout => findLayout(true);

		public string LayoutFolderPath => Layout.BaseFolderPath.FullName;

		public LayoutSnapshot Variant => LayoutSnapshotManager.GetSnapshotByName(_host, _webProject, LayoutFolderName, VariantFileName, _webProject.SettingsGeneral.LocalLayoutsFolder);

		private Layout findLayout(bool throwIfNotFound) => _host.LayoutManager.GetLayoutByFolderName(LayoutFolderName, _webProject.SettingsGeneral.LocalLayoutsFolder, throwIfNotFound);

		/// <summary>
		/// The values are the same for the clone; lookups go through the clone's project.
		/// </summary>
		public WebProjectSettingsLayout Clone(WebProject webProject)
		{
			return new WebProjectSettingsLayout(_host, webProject) { LayoutFolderName = LayoutFolderName, VariantFileName = VariantFileName };
		}

		public void Load()
		{
			var root = WebProjectSettingsXml.Read(_webProject, SettingName);
			LayoutFolderName = XmlHelper.ReadAttributeValue(root, "layoutFolderName");
			VariantFileName = XmlHelper.ReadAttributeValue(root, "variantFileName");
		}

		public void Store()
		{
			WebProjectSettingsXml.Write(_webProject, SettingName, root =>
			{
				WebProjectSettingsXml.SetAttribute(root, "layoutFolderName", LayoutFolderName);
				WebProjectSettingsXml.SetAttribute(root, "variantFileName", VariantFileName);
			});
		}
	}
}
