/*
 * Carries the choices for creating a web project as plain settable properties with no logic:
 * layout, variant snapshot, content file, web name and two flags.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create
{
    /// <summary>
    /// Is used after the creation of a new web project
    /// </summary>
    public class WebProjectCreateInformation
    {
        public LayoutHeaderInformation Layout { get; set; }

        public LayoutSnapshot Variant { get; set; }

        public ContentFile Branch { get; set; }

        public string WebName { get; set; }

        public bool UseNewImportAsTemplate { get; set; }

        public bool AllowLayoutAndVariantFromWebProject { get; set; }
    }
}
