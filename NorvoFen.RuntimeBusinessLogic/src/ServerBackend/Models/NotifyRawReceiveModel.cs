/*
 * Raw notification received back, whose payload is an untyped dictionary of values keyed by name.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public sealed class NotifyRawReceiveModel
    {
        #region property region

        public Dictionary<string, object> Values { get; set; }

        #endregion
    }
}
