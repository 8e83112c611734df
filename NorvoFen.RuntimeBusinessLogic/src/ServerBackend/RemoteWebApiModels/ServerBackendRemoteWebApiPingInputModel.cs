/*
 * Ping request to the server: an action with its thread ID, the local database version, the
 * project token, free remarks and extra key-value pairs.
 */
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiPingInputModel
    {
        public string Action { get; set; }
        public string ThreadId { get; set; }
        public int DatabaseVersion { get; set; }

        public string ProjectToken { get; set; }

        public string Remarks { get; set; }
        public PingPair[] Values { get; set; }
    }
}
