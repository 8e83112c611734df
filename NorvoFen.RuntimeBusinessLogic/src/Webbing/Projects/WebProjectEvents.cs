/*
 * Holds the weak events for a web project's open check, load, closing and closed stages, and the
 * internal Notify methods that raise them. The load, closing and closed notifications also write a
 * trace line first. Assign makes this instance reuse another instance's Loaded, Closing and Closed
 * event objects.
 */
using System;
using System.Diagnostics;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

public sealed class WebProjectEvents
{
    /// <summary>
    /// Has no setter, so Assign cannot replace it and it keeps its own subscribers.
    /// </summary>
    public FastSmartWeakEvent<EventHandler<WebProjectCheckOpenEventArgs>> CheckOpen { get; } = new();
    public FastSmartWeakEvent<EventHandler> Loaded { get; private set; } = new();
    public FastSmartWeakEvent<EventHandler> Closing { get; private set; } = new();
    public FastSmartWeakEvent<EventHandler> Closed { get; private set; } = new();

    internal void NotifyCheckOpen(object sender, WebProjectCheckOpenEventArgs e)
    {
        this.CheckOpen.Raise(sender, e);
    }

    internal void NotifyLoaded(object sender, EventArgs e)
    {
        // A null sender logs empty values, but a non-null sender that is not a WebProject makes
        // the cast throw before the event is raised.
        Trace.TraceInformation("[WEBPROJECT] Loaded - {0} - {1}.", sender?.GetHashCode(), ((WebProject)sender)?.BaseFolderPath);
        this.Loaded.Raise(sender, e);
    }

    internal void NotifyClosing(object sender, EventArgs e)
    {
        Trace.TraceInformation("[WEBPROJECT] Closing - {0} - {1}.", sender?.GetHashCode(), ((WebProject)sender)?.BaseFolderPath);
        this.Closing.Raise(sender, e);
    }

    internal void NotifyClosed(object sender, EventArgs e)
    {
        Trace.TraceInformation("[WEBPROJECT] Closed - {0} - {1}.", sender?.GetHashCode(), ((WebProject)sender)?.BaseFolderPath);
        this.Closed.Raise(sender, e);
    }


    /// <summary>
    /// Replaces the references rather than copying handlers, so handlers already added here are no
    /// longer raised.
    /// </summary>
    public void Assign(WebProjectEvents other)
    {
        this.Closed = other.Closed;
        this.Closing = other.Closing;
        this.Loaded = other.Loaded;
    }
}
