/*
 * Forces every template linked in a web project's settings to be loaded by asking each link for
 * its template project.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects
{
    public static class WebProjectTemplateExtensions
    {
        public static void EnsureTemplatesLoaded(this WebProject project)
        {
            // Load templates:
            foreach (WebSettingsTemplateLink templateLink in project.SettingsTemplateLink.TemplateLinks)
            {
                // The returned project is discarded; the call is made for its loading effect.
                templateLink.GetTemplateProject();
            }
        }
    }
}
