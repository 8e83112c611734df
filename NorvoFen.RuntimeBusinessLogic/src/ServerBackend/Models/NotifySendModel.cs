/*
 * Notification request naming an action, with up to five positional string parameters and a list
 * of named PingPair values.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class NotifySendModel
    {
        public string NotifyAction { get; set; }
        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Param5 { get; set; }
        public PingPair[] Values { get; set; }
    }
}
