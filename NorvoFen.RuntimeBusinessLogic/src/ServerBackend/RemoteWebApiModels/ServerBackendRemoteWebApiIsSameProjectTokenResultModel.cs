/*
 * Result of a project token comparison: whether the tokens matched, plus extra key-value pairs.
 */
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiIsSameProjectTokenResultModel
    {
        public bool DoesMatch { get; set; }
        public PingPair[] Values { get; set; }
    }
}
