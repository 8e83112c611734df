using System;

namespace SolsaRel.Specialized.NotifyBar
{
    /// <summary>
    /// A handler sets WantCloseNotifyBar to close the bar after its button or link was clicked.
    /// </summary>
    public sealed class NotifyBarButtonClickEventArgs : EventArgs
    {
        public bool WantCloseNotifyBar { get; set; }
    }
}
