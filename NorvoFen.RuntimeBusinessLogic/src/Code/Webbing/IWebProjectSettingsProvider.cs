/*
 * Hooks for reading and writing whether workflow is enabled for a given WebProjectSettings object.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing
{
    public interface IWebProjectSettingsProvider
    {
        /// <summary>
        /// Returns the enabled state that the provider holds for these settings.
        /// </summary>
        bool OnNeedGetWorkflowEnabled( WebProjectSettings settings );

        /// <param name="enable">passing true means enable. false means disable.</param>
        void OnNeedPutWorkflowEnabled( WebProjectSettings settings, bool enable );
    }
}
