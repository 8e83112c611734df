/*
 * Raw notification to send: an action name plus an untyped dictionary of named values.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class NotifyRawSendModel
    {
        public string NotifyAction { get; set; }
        public Dictionary<string, object> Values { get; set; }
    }
}
