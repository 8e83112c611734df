using System;

namespace NorvoFen.RuntimeBusinessLogic.Publishing;

/// <summary>
/// Lets a handler ask for the operation to be cancelled by setting Cancel.
/// </summary>
public sealed class PublishingEventArgs : EventArgs
{
    /// <summary>
    /// The operation was (going to be) canceled.
    /// <br/>
    /// Don't touch it if you don't want to cancel…
    /// </summary>
    public bool Cancel { get; set; }
}
