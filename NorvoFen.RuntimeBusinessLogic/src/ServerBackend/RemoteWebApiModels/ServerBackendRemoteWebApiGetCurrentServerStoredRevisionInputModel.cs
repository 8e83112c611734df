/*
 * Input asking for the stored revision: project token, a force flag and a message to go with it.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class ServerBackendRemoteWebApiGetCurrentServerStoredRevisionInputModel
	{
		public string ProjectToken { get; set; }

		public bool Force { get; set; }

		public string ForceMessage { get; set; }
	}
}
