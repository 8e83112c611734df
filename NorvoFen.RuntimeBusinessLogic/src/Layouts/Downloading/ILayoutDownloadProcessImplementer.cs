/*
 * Two checked downloads for a web project, one for a given layout and one for the shared layout,
 * each taking a Cancelable and returning a bool.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;

public interface ILayoutDownloadProcessImplementer
{
    bool CheckDownloadLayout(WebProject webProject, Layout layout, Cancelable progressAction);

    bool CheckDownloadSharedLayout(WebProject webProject, Cancelable progressAction);
}
