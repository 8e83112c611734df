// Missing class of this part, written from its callers: the project's output and preview folders; the output folder is kept as XML in the dynamic setting "outputSettings" (the shape the upgrade step to version 152 writes).
using System.IO;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
	public class WebProjectSettingsOutput
	{
		private const string SettingName = @"outputSettings";
		private readonly WebProject _webProject;
		private string _outputBaseFolder;

		public WebProjectSettingsOutput(WebProject webProject)
		{
			_webProject = webProject;
		}

		/// <summary>
		/// The folder the published website is built into: the stored folder (macros expanded), else "Output"
		/// in the project folder.
		/// </summary>
		public DirectoryInfo GetOutputBaseFolder()
		{
			return string.IsNullOrEmpty(_outputBaseFolder)
				? _webProject.BaseFolderPath.CombineDirectory(@"Output")
				: new DirectoryInfo(_webProject.CompletePaths(_outputBaseFolder));
		}

		/// <summary>
		/// The folder the preview is built into: "Preview" in the project folder.
		/// </summary>
		public DirectoryInfo GetPreviewBaseFolder()
		{
			return _webProject.BaseFolderPath.CombineDirectory(@"Preview");
		}

		public DirectoryInfo GetOutputOrPreviewBaseFolder(StoreInformation storeInformation)
		{
			return storeInformation?.OutputFlavor == OutputFlavor.Preview ? GetPreviewBaseFolder() : GetOutputBaseFolder();
		}

		public DirectoryInfo GetOutputMediaImagesFolder(StoreInformation storeInformation)
		{
			return GetOutputOrPreviewBaseFolder(storeInformation).CombineDirectory(@"media\images");
		}

		public DirectoryInfo GetOutputMediaFilesFolder(StoreInformation storeInformation)
		{
			return GetOutputOrPreviewBaseFolder(storeInformation).CombineDirectory(@"media\files");
		}

		public DirectoryInfo GetOutputTemplateMediaFolder(StoreInformation storeInformation)
		{
			return GetOutputOrPreviewBaseFolder(storeInformation).CombineDirectory(@"assets");
		}

		public void SetOutputBaseFolder(DirectoryInfo folder)
		{
			_outputBaseFolder = folder?.FullName;
		}

		public void Load()
		{
			_outputBaseFolder = null;
			var xml = _webProject.SettingsDynamic[SettingName] as string;
			if (string.IsNullOrEmpty(xml)) return;

			var doc = new XmlDocument();
			doc.LoadXml(xml);
			_outputBaseFolder = doc.DocumentElement?.Attributes?[@"outputBaseFolder"]?.Value;
		}

		public void Store()
		{
			if (_webProject.ReadOnlyMode != ReadOnlyMode.Writable) return;

			var doc = new XmlDocument();
			var root = doc.CreateElement(@"settings");
			doc.AppendChild(root);
			if (!string.IsNullOrEmpty(_outputBaseFolder)) root.SetAttribute(@"outputBaseFolder", _outputBaseFolder);

			_webProject.SettingsDynamic[SettingName] = doc.OuterXml;
			_webProject.SettingsDynamic.Flush();
		}
	}
}
