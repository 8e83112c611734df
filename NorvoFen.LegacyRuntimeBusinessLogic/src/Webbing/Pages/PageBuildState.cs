/*
 * Two build states for a page, Built (zero, the default) and Changed.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public enum PageBuildState
	{
		Built,
		Changed,
	}
}
