/*
 * Contract for checking and downloading a layout for a web project, with a Cancelable passed
 * through to report progress.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Downloading;

public interface ILayoutDownloadProcessImplementer
{
	void CheckDownloadLayout(WebProject webProject, LayoutHeaderInformation layout, Cancelable progressAction);
}
