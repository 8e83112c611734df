// Missing member of this part, written from its callers: the project's own folder of layout variants (snapshots), created on first access.
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots
{
    public static class WebProjectSettingsGeneralVariantsExtensions
    {
        extension(WebProjectSettingsGeneral settings)
        {
            /// <summary>
            /// The "Variants" folder below the project's base folder.
            /// </summary>
            public ZlpDirectoryInfo LocalVariantsFolder =>
                new ZlpDirectoryInfo(ZlpPathHelper.Combine(settings.BaseFolder.FullName, "Variants")).CheckCreate();
        }
    }
}
