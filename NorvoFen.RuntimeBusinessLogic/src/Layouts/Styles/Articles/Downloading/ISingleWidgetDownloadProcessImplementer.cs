/*
 * Checked download of one widget for a web project, given the article style folder, with a
 * Cancelable; returns nothing.
 */
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public interface ISingleWidgetDownloadProcessImplementer
{
    void CheckDownloadWidget(WebProject webProject, DirectoryInfo articleStyleFolderPath, Cancelable progressAction);
}
