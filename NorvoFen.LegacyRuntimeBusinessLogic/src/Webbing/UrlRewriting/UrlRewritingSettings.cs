/*
 * Reads and writes two URL-rewriting options, the active flag and the server type, in the
 * project's dynamic settings. The constructor sets the defaults, inactive and Apache, before
 * loading.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting {

	public class UrlRewritingSettings {

		private readonly WebProject _project;

		public UrlRewritingSettings( WebProject project) {
			_project = project;
			IsActive = false;
			ServerType = UrlRewritingServerType.Apache;
			Load();
		}

		public bool IsActive {get;set;}

		public UrlRewritingServerType ServerType {get;set;}

		public void Load() {
			IsActive = ConvertHelper.ToBoolean( _project.SettingsDynamic["UrlRewritingSettings-IsActive"], IsActive);
			ServerType = ConvertHelper.ToEnum<UrlRewritingServerType>( _project.SettingsDynamic["UrlRewritingSettings-ServerType"], ServerType);
		}

		/// <summary>
		/// Flushes the dynamic settings after writing both keys. ServerType is stored as its enum
		/// name, which Load converts back.
		/// </summary>
		public void Store() {
			_project.SettingsDynamic["UrlRewritingSettings-IsActive"] = IsActive;
			_project.SettingsDynamic["UrlRewritingSettings-ServerType"] = ServerType.ToString();
			_project.SettingsDynamic.Flush();
		}
	}
}
