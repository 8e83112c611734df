// Missing class of this part, written from its callers: the project's output folder, kept as XML in the dynamic setting "outputSettings" (the shape the upgrade step to version 152 writes).
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	public class WebProjectSettingsOutput
	{
		private const string SettingName = "outputSettings";
		private readonly WebProject _webProject;
		private string _outputBaseFolder;

		public WebProjectSettingsOutput(WebProject webProject)
		{
			_webProject = webProject;
		}

		/// <summary>
		/// The stored folder with its macros expanded; without one, the "Output" folder of the project.
		/// </summary>
		public ZlpDirectoryInfo GetOutputBaseFolder()
		{
			if (string.IsNullOrEmpty(_outputBaseFolder))
				return new ZlpDirectoryInfo(ZlpPathHelper.Combine(_webProject.SettingsGeneral.BaseFolder.FullName, "Output"));
			return new ZlpDirectoryInfo(_webProject.CompletePaths(_outputBaseFolder));
		}

		/// <summary>
		/// Previews are written to the "Preview" folder of the project.
		/// </summary>
		public ZlpDirectoryInfo GetPreviewBaseFolder()
		{
			return new ZlpDirectoryInfo(ZlpPathHelper.Combine(_webProject.SettingsGeneral.BaseFolder.FullName, "Preview"));
		}

		public void SetOutputBaseFolder(ZlpDirectoryInfo folder)
		{
			_outputBaseFolder = folder?.FullName;
		}

		public WebProjectSettingsOutput Clone(WebProject webProject)
		{
			return new WebProjectSettingsOutput(webProject) { _outputBaseFolder = _outputBaseFolder };
		}

		public void Load()
		{
			_outputBaseFolder = XmlHelper.ReadAttributeValue(WebProjectSettingsXml.Read(_webProject, SettingName), "outputBaseFolder");
		}

		public void Store()
		{
			WebProjectSettingsXml.Write(_webProject, SettingName, root => WebProjectSettingsXml.SetAttribute(root, "outputBaseFolder", _outputBaseFolder));
		}
	}
}
