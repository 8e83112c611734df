/*
 * Checked download of widgets for a web project with a Cancelable; returns a bool.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;

public interface IWidgetDownloadProcessImplementer
{
    bool CheckDownloadWidgets(WebProject webProject, Cancelable progressAction);
}
