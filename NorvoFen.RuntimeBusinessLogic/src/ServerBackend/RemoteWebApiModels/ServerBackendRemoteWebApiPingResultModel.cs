/*
 * Ping answer: the action and thread ID, whether any action applies, a result text and loosely
 * typed values by key.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiPingResultModel
    {
        public string Action { get; set; }
        public string ThreadId { get; set; }
        public bool AnyAction { get; set; }
        public string Result { get; set; }
        public Dictionary<string, object> Values { get; set; }
    }
}
