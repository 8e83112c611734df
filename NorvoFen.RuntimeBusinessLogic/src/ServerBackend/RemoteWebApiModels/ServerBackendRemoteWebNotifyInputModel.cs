/*
 * Notification to the server: an action name, the project token and key-value pairs.
 */
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebNotifyInputModel
    {
        public string NotifyAction { get; set; }

        public string ProjectToken { get; set; }

        public PingPair[] Values { get; set; }
    }
}
