/*
 * Raw notification answer holding loosely typed values by key.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebNotifyRawResultModel
    {
        public Dictionary<string, object> Values { get; set; }
    }
}
