/*
 * Runs a delegate that talks to the server backend web API.
 */
using NorvoFen.RuntimeBase.Http;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi;

public interface IServerBackendWebApiCallingExecutor
{
	void DoCallServerBackendWebApi(ServerBackendWebApiCalleeDelegate del);
}
