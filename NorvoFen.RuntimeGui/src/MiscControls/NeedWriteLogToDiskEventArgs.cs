using System;

namespace NorvoFen.RuntimeGui.MiscControls;

/// <summary>
///     Custom EventArgs class to pass string content to the event handler.
/// </summary>
public class NeedWriteLogToDiskEventArgs : EventArgs
{
    /// <summary>
    ///     Property to hold the string content.
    /// </summary>
    public string Content { get; private set; }

    /// <summary>
    ///     Constructor to initialize the event arguments with string content.
    /// </summary>
    /// <param name="content">String content to be passed to the event handler.</param>
    public NeedWriteLogToDiskEventArgs(string content)
    {
        // Content is stored exactly as passed, with no null check or trimming, so handlers must
        // handle null or empty text themselves.
        Content = content;
    }
}
