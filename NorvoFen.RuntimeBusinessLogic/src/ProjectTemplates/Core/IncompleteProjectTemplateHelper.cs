/*
 * Treats a project template as incomplete when its base folder has no content subdirectory; a null
 * template counts as not incomplete.
 */
#nullable enable
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core
{
    public static class IncompleteProjectTemplateHelper
    {
        public static bool IsProjectTemplateIncomplete(ProjectTemplate projectTemplate)
        {
            if (projectTemplate == null)
            {
                return false;
            }

            var contentDir = projectTemplate.BaseFolderPath.CombineDirectory("content");

            return contentDir.Exists == false;
        }
    }
}
