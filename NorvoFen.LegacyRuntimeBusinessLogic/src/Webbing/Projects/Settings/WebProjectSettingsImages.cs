// Missing class of this part, written from its callers: the image settings of a project.
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	public class WebProjectSettingsImages
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _webProject;

		public WebProjectSettingsImages(IRuntimeBusinessLogicHost host, WebProject webProject)
		{
			_host = host;
			_webProject = webProject;
		}

		public WebProjectSettingsImages Clone(WebProject webProject) => new WebProjectSettingsImages(_host, webProject);

		/// <summary>
		/// The value is read from the dynamic settings on every access: nothing to load or store here.
		/// </summary>
		public void Load()
		{
		}

		public void Store()
		{
		}

		/// <summary>
		/// Imported originals wider than this are scaled down; without the dynamic setting
		/// "MaxOriginalImageWidth" they are kept as they are.
		/// </summary>
		public int MaxOriginalImageWidth => ConvertHelper.ToInt32(_webProject.SettingsDynamic["MaxOriginalImageWidth"], int.MaxValue);
	}
}
