/*
 * Decides whether a project's layout belongs to a fixed set of layout names for which the headline
 * conversion applies. Infos lists those names. IsProcessableProject rejects null projects, widget
 * projects and projects without an existing layout. It then compares the project's native layout
 * name with each entry.
 */
#region -using directives--------------------------------------------------------
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
#endregion ---------------------------------------------------------------------

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.PageHeadlineConverter
{
    internal sealed class HeadlineLookupInfo
    {
        /// <summary>
        /// Twenty-four entries. Matching ignores case, so the casing here need not match what the
        /// template files record.
        /// </summary>
        public static readonly HeadlineLookupInfo[] Infos = new[]
            {
                new HeadlineLookupInfo("Boxes"),
                new HeadlineLookupInfo("Clean Style"),
                new HeadlineLookupInfo("Contemporary Responsive"),
                new HeadlineLookupInfo("Dokumentation"),
                new HeadlineLookupInfo("Dokumentation Responsive"),
                new HeadlineLookupInfo("Golf"),
                new HeadlineLookupInfo("Info"),
                new HeadlineLookupInfo("Kommunal"),
                new HeadlineLookupInfo("Magazin"),
                new HeadlineLookupInfo("Metro Responsive"),
                new HeadlineLookupInfo("Mobile"),
                new HeadlineLookupInfo("Modern Responsive"),
                new HeadlineLookupInfo("Outdoor"),
                new HeadlineLookupInfo("Panorama Responsive"),
                new HeadlineLookupInfo("Portfolio Responsive"),
                new HeadlineLookupInfo("Quartett Responsive"),
                new HeadlineLookupInfo("Simple Responsive"),
                new HeadlineLookupInfo("Smart Responsive"),
                new HeadlineLookupInfo("Spring"),
                new HeadlineLookupInfo("Square"),
                new HeadlineLookupInfo("Technical"),
                new HeadlineLookupInfo("Textile Responsive"),
                new HeadlineLookupInfo("Travel"),
                new HeadlineLookupInfo("Tweet"),
        };

        public static bool IsProcessableProject(WebProject project)
        {
            if (project == null ||
                project.IsWidgetWebProject ||
                !project.SettingsLayout.IsLayoutDefined ||
                !project.SettingsLayout.ExistsLayout)
            {
                return false;
            }

            // GetNativeLayoutName is called inside the lambda, so it runs once per entry until one
            // matches, reading the layout's template file each time. "metro responsive" matches
            // "Metro Responsive", and a null name matches no entry.
            return Infos.Any(info => string.Equals(info.LayoutName, project.GetNativeLayoutName(), System.StringComparison.InvariantCultureIgnoreCase));
        }

        public HeadlineLookupInfo(string layoutName)
        {
            LayoutName = layoutName;
        }

        public string LayoutName {get;private set;}

    }
}
