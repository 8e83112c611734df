// Missing class of this part, written from its callers: the project's layout and variant, kept as XML in the dynamic setting "layoutSettings" (the shape the upgrade step to version 150 writes).
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
	public class WebProjectSettingsLayout
	{
		private const string SettingName = @"layoutSettings";
		private readonly WebProject _webProject;

		public WebProjectSettingsLayout(WebProject webProject)
		{
			_webProject = webProject;
		}

		public string LayoutFolderName { get; set; }

		public string VariantFolderName { get; set; }

		public string VariantFileName { get; set; }

		public bool IsLayoutDefined => !string.IsNullOrEmpty(LayoutFolderName);

		public bool ExistsLayout => IsLayoutDefined && Layout != null;

		/// <summary>
		/// The layout of the project, found by its folder name through the context's locator; null when
		/// none is defined or found.
		/// </summary>
		public Layout Layout =>
			IsLayoutDefined ? _webProject.Context?.LayoutAndVariantLocator?.GetLayoutByFolderName(LayoutFolderName) : null;

		public string LayoutFolderPath => Layout?.BaseFolderPath.FullName;

		public void Load()
		{
			LayoutFolderName = null;
			VariantFolderName = null;
			VariantFileName = null;

			var xml = _webProject.SettingsDynamic[SettingName] as string;
			if (string.IsNullOrEmpty(xml)) return;

			var doc = new XmlDocument();
			doc.LoadXml(xml);
			var root = doc.DocumentElement;
			LayoutFolderName = root?.Attributes?[@"layoutFolderName"]?.Value;
			VariantFolderName = root?.Attributes?[@"variantFolderName"]?.Value;
			VariantFileName = root?.Attributes?[@"variantFileName"]?.Value;
		}

		public void Store()
		{
			if (_webProject.ReadOnlyMode != ReadOnlyMode.Writable) return;

			var doc = new XmlDocument();
			var root = doc.CreateElement(@"settings");
			doc.AppendChild(root);
			if (!string.IsNullOrEmpty(LayoutFolderName)) root.SetAttribute(@"layoutFolderName", LayoutFolderName);
			if (!string.IsNullOrEmpty(VariantFolderName)) root.SetAttribute(@"variantFolderName", VariantFolderName);
			if (!string.IsNullOrEmpty(VariantFileName)) root.SetAttribute(@"variantFileName", VariantFileName);

			_webProject.SettingsDynamic[SettingName] = doc.OuterXml;
			_webProject.SettingsDynamic.Flush();
		}
	}
}
