/*
 * Ping request: an action name with named values sent along with it.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class PingSendModel
    {
        public string Action { get; set; }

        public PingPair[] Values { get; set; }
    }
}
