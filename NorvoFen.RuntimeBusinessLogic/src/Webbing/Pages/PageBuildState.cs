/*
 * Whether a page is built or has changed; Built is 0, the default.
 */
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

public enum PageBuildState
{
	Built = 0,

	Changed = 1
}
