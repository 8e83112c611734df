/*
 * Ping reply: the action name and the named values returned with it.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class PingReceiveModel
    {
        public string Action { get; set; }

        public PingPair[] Values { get; set; }
    }
}
