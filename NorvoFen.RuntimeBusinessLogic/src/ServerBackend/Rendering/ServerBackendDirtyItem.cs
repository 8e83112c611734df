/*
 * Names the server backend as the one dirty item kind here.
 */
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Persistance;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Rendering
{
	public enum ServerBackendDirtyItem
	{
		ServerBackend
	}
}
