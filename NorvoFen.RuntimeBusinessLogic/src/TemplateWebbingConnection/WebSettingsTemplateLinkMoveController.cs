/*
 * Moves the template folders listed in the project's external template-links file to the locations
 * given by each link's tag, then deletes that file.
 */
using System.Xml.Serialization;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection
{
    internal sealed class WebSettingsTemplateLinkMoveController
    {
        private readonly WebProject _webProject;

        public WebSettingsTemplateLinkMoveController(WebProject webProject)
        {
            _webProject = webProject;
        }

        public void MoveExternalTemplatesFromLocal()
        {
            // Holds the parent of the last folder moved. It stays empty when there is no file or
            // no links, and then no folder is deleted.
            string deleteProjectRootParentFolder = string.Empty;
            var helper = new WebSettingsTemplateLinkExternalFileController(_webProject);
            if (helper.HasExternalFile)
            {
                var templateLinks = helper.ReadFromExternalFile();
                foreach (var templateLink in templateLinks)
                {
                    deleteProjectRootParentFolder = doMoveExternalTemplatesFromLocal(templateLink);
                }
                // The links file is deleted only after every link has been moved.
                ZlpSafeFileOperations.SafeDeleteFile(helper.ExternalFilePath);
            }
            if (!string.IsNullOrEmpty(deleteProjectRootParentFolder))
            {
                ZlpSafeFileOperations.SafeDeleteDirectory(deleteProjectRootParentFolder);
            }
        }

        private static string doMoveExternalTemplatesFromLocal(WebSettingsTemplateLink templateLink)
        {
            // Reads the current folder, then points the raw folder setting at the tag so
            // TemplateFolder resolves to the new place. It copies the content across, deletes the
            // old folder and returns the old folder's parent path.
            string oldTag = templateLink.Tag;
            var oldPath = templateLink.TemplateFolder;
            templateLink.RawTemplateFolder = oldTag;
            var newPath = templateLink.TemplateFolder;
            LayoutCloneController.CopyFolderContent(oldPath, newPath);
            string deleteProjectRootParentFolder = oldPath.Parent.FullName;
            ZlpSafeFileOperations.SafeDeleteDirectory(oldPath);
            return deleteProjectRootParentFolder;
        }
    }
}
