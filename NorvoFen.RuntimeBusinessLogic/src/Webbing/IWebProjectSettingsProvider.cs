/*
 * Getter and setter callbacks for the workflow-enabled flag of WebProjectSettings.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
	public interface IWebProjectSettingsProvider
	{
		bool OnNeedGetWorkflowEnabled(WebProjectSettings settings);

		void OnNeedPutWorkflowEnabled(WebProjectSettings settings, bool enable);

	}

}
