/*
 * Settings read by the progress GUI: the worker and result callbacks, dialog appearance and
 * placement, the delay before showing, the wait cursor and exception forwarding. Several defaults
 * are computed when an instance is constructed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using Ralvenor.VoyagerLibrary.WinForms.Common;
using NorvoFen.RuntimeGui.TaskBackgroundWorkerReplacement;

namespace NorvoFen.RuntimeGui.TaskProgressReplacement;

public class TaskBackgroundWorkerLongProgressGuiParameters<TIn, TOut>
{
    /// <summary>
    /// Ready-made values for ShowIfWorksLongerThan; that property itself defaults to zero, which
    /// shows the dialog at once.
    /// </summary>
    public static readonly TimeSpan DefaultShowDelay = TimeSpan.FromSeconds(2);
    public static readonly TimeSpan LongShowDelay = TimeSpan.FromSeconds(4);
    public static readonly TimeSpan NoShowDelay = TimeSpan.Zero;

    public Func<TIn?, IProgress<TaskBackgroundWorkerProgressInfo>, TaskBackgroundWorkerProgressContextInfo<TIn, TOut>?, CancellationToken, Task<TOut?>>? Worker
    {
        get;
        set;
    }

    public Action<TaskBackgroundWorkerProgressInfo>? ProgressChanged
    {
        get;
        set;
    }

    public Func<Exception, Task>? Error
    {
        get;
        set;
    }

    public Func<Task>? Cancelled
    {
        get;
        set;
    }

    /// <summary>
    /// Receives only the run's Result value, not the whole result object.
    /// </summary>
    public Func<TOut?, Task>? Success
    {
        get;
        set;
    }

    public Func<ManualResetEventSlim>? CancelButtonClicked
    {
        get;
        set;
    }

    public Action? ProgressWindowClosed
    {
        get;
        set;
    }

    public string? Text
    {
        get;
        set;
    }

    /// <summary>
    /// When true, Create starts the run before returning; when false, the caller must call Start
    /// exactly once.
    /// </summary>
    public bool StartImmediately { get; set; } = true;

    public TaskBackgroundWorkerLongProgressCancellationMode CancellationMode
    {
        get;
        set;
    }

    public TimeSpan ShowIfWorksLongerThan
    {
        get;
        set;
    }

    public TaskBackgroundWorkerLongProgressCenterMode CenterMode
    {
        get;
        set;
    }

    /// <summary>
    /// Null lets the GUI choose: false when the dialog is shown immediately, true when it appears
    /// after the delay.
    /// </summary>
    public bool? AllowAutoCloseOnShown
    {
        get;
        set;
    }

    public bool TextVisible { get; set; } = true;

    /// <summary>
    /// Taken from the constructing thread: a pool or other background thread yields false, so the
    /// GUI then runs the worker inline without any dialog.
    /// </summary>
    public bool CallAsynchronWithGui { get; set; } =
        !Thread.CurrentThread.IsBackground
        ;

    private bool ImmediateWaitCursor
    {
        get;
        set;
    } =
        !Thread.CurrentThread.IsBackground;

    public Action<Form>? NeedCenterWindow
    {
        get;
        set;
    }

    public bool AllowCloseOnFormCaption { get; set; } = true;

    public bool WindowIsMovable { get; set; } = true;

    public bool WindowHasCloseButton { get; set; } = true;

    public TaskBackgroundWorkerLongProgressTopMode TopMode
    {
        get;
        set;
    }

    public bool UseWaitCursor { get; set; } = true;

    public WaitCursorOption WaitCursorOption { get; set; } = WaitCursorOptions.WithMinimalDelay;
    public Control? OwnerForm
    {
        get;
        set;
    }
    public TaskBackgroundWorkerLongProgressAllowHtml AllowHtmlText
    {
        get;
        set;
    }

    /// <summary>
    /// Ereignis für HTML-Hyperlinks. Wird von der WinFormen-GUI unterstützt. Wird intern gefeuert.
    /// </summary>
    public event EventHandler<HyperlinkClickEventArgs>? HyperlinkClick;

    /// <summary>
    /// Raises HyperlinkClick on behalf of this parameters object, passing the given sender through.
    /// </summary>
    internal void NotifyHyperlinkClick(object sender, HyperlinkClickEventArgs e)
    {
        HyperlinkClick?.Invoke(sender, e);
    }

    /// <summary>
    /// When true, exceptions thrown by the worker are captured and rethrown by the GUI, and
    /// cancellation exceptions are rethrown by the default error handler.
    /// </summary>
    public bool WantForwardCancelExceptions { get; set; } = true;
}
