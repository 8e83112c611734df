/*
 * Gets a project's base folder path, returning null when the project, its general settings or its
 * base folder is null.
 */
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper
{
    static class WebProjectComfortHelper
    {
        public static string SafeGetBaseFolderPath(this WebProject webProject)
        {
            return webProject?.SettingsGeneral?.BaseFolder?.FullName;
        }
    }
}
