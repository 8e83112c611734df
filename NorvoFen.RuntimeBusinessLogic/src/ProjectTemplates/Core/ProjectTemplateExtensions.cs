/*
 * Finds a template's preview image as the first file matching preview.* in its infos folder, and
 * returns null for a null template or when no file matches.
 */
#nullable enable
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core
{
    public static class ProjectTemplateExtensions
    {
        [return: MaybeNull]
        public static FileInfo GetPreviewLargeImageFilePath(this ProjectTemplate projectTemplate)
        {
            if (projectTemplate == null)
            {
                return null;
            }

            var files =
              projectTemplate.BaseFolderPath.CombineDirectory("infos").SafeGetFiles("preview.*");

            return files.FirstOrDefault();
        }
    }
}
