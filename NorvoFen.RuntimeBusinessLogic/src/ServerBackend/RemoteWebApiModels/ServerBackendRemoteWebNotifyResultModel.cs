/*
 * Notification answer: an action, a message and string values by key.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebNotifyResultModel
    {
        public string Action { get; set; }
        public string Message { get; set; }

        public Dictionary<string, string> Values { get; set; }
    }
}
