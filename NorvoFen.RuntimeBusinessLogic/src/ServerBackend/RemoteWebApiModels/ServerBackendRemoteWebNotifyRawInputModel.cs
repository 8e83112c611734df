/*
 * Raw notification with an action, the project token and loosely typed values; Values starts as an
 * empty dictionary, so callers can add entries without creating one first.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebNotifyRawInputModel
    {
        public string NotifyAction { get; set; }

        public string ProjectToken { get; set; }

        public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();
    }
}
