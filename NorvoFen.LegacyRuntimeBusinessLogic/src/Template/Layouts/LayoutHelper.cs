/*
 * Reports whether a web project shows a layout header: true only for a non-null, non-widget
 * project whose layout is defined, exists and has a header configured.
 */
using ZetaLongPaths;
using ZetaLongPaths.Native;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts
{
    internal static class LayoutHelper
    {
        public static bool HasHeader(WebProject project)
        {
            return project != null && !project.IsWidgetWebProject &&
                   project.SettingsLayout.IsLayoutDefined &&
                   project.SettingsLayout.ExistsLayout && project.SettingsLayout.Layout.Configuration.HasHeader;
        }
    }
}
