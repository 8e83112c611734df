/*
 * Notification reply with an action, a message, up to five positional string results and named
 * PingPair values, matching the five-parameter layout of NotifySendModel.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class NotifyReceiveModel
    {
        public string Action { get; set; }
        public string Message { get; set; }

        public string Result1 { get; set; }
        public string Result2 { get; set; }
        public string Result3 { get; set; }
        public string Result4 { get; set; }
        public string Result5 { get; set; }

        public PingPair[] Values { get; set; }
    }
}
