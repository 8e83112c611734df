/*
 * Wraps a long-progress background worker with a modal WinForms progress window. Create either
 * starts at once or stores the parameters for one later Start call. start builds the worker around
 * the caller's Worker delegate and records the run result in fields through the Success callback.
 * It shows the dialog either at once or after a delay, then handlePostCompleted waits for the
 * result and routes it to the caller's Success, Cancelled or Error callback or to a default. The
 * window reference is kept so the text and cancel-button members can reach it while it exists, and
 * Dispose tears it down.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeGui.Properties;
using NorvoFen.RuntimeGui.TaskBackgroundWorkerReplacement;
using Ralvenor.VoyagerLibrary.WinForms.Common;

namespace NorvoFen.RuntimeGui.TaskProgressReplacement;

public class TaskBackgroundWorkerLongProgressGui<TIn, TOut> : IDisposable, IAsyncDisposable
{
    /// <summary>
    /// Static, so it is shared by every instance with the same type arguments; each start
    /// overwrites it with the flag from its own parameters.
    /// </summary>
    private static bool _wantForwardCancelExceptions;
    private bool _finished;
    /// <summary>
    /// Set only by the worker's Success callback; handlePostCompleted treats it staying null as
    /// having no result.
    /// </summary>
    private TaskBackgroundWorkerRunResult<TOut>? _rwcE;
    /// <summary>
    /// Holds an exception the worker swallowed while forwarding is on, so handlePostCompleted can
    /// rethrow it with its original stack.
    /// </summary>
    private ExceptionDispatchInfo? _exception;
    private TaskBackgroundWorkerLongProgress<TIn, TOut>? _centralBackgroundWorker;
    private TaskBackgroundWorkerLongProgressGuiParameters<TIn, TOut>? _startInformation;
    private TaskBackgroundWorkerLongProgressForm<TIn, TOut>? _progressWindow;

    protected TaskBackgroundWorkerLongProgressGui()
    {
    }

    public static async Task<TaskBackgroundWorkerLongProgressGui<TIn, TOut>> Create(TaskBackgroundWorkerLongProgressGuiParameters<TIn, TOut> information)
    {
        var result = new TaskBackgroundWorkerLongProgressGui<TIn, TOut>();
        if (information.StartImmediately)
            await result.start(information);
        else
            result._startInformation = information;
        return result;
    }

    /// <summary>
    /// Usable once after a deferred Create: the stored parameters are cleared before starting, so a
    /// second call, or any call after an immediate start, throws.
    /// </summary>
    public async Task Start()
    {
        if (_startInformation == null)
            throw new Exception("Keine Startinformationen angegeben.");

        var information = _startInformation;
        _startInformation = null;
        await start(information);
    }

    #region IDisposable

    /// <summary>
    /// A second call finds the field null and does nothing.
    /// </summary>
    public void Dispose()
    {
        if (_progressWindow != null)
        {
            _progressWindow.Hide();
            _progressWindow.Close();
            _progressWindow.Dispose();
            _progressWindow = null;
        }

        GC.SuppressFinalize(this);
    }

    public ValueTask DisposeAsync()
    {
        Dispose();
        return default;
    }

    #endregion

    /// <summary>
    /// Write-only. This member and the cancel-button members below do nothing, or return false,
    /// when no window exists.
    /// </summary>
    public string? ProgressText
    {
        set => _progressWindow?.SetProgressText(value);
    }

    public void DisableCancelButton()
    {
        _progressWindow?.DisableCancelButton();
    }

    public void EnableCancelButton()
    {
        _progressWindow?.EnableCancelButton();
    }

    public void RequestCancel()
    {
        _progressWindow?.RequestCancel();
    }

    public bool IsRunning()
    {
        if (_progressWindow == null)
            return false;

        return _progressWindow.IsRunning();
    }

    public bool CanCancel()
    {
        if (_progressWindow == null)
            return false;

        return _progressWindow.CanCancel();
    }

    private async Task start(TaskBackgroundWorkerLongProgressGuiParameters<TIn, TOut> information)
    {
        // The wait cursor, if requested, covers the whole method, including the shown dialog and
        // the result handling.
        using var waitCursor = information.UseWaitCursor
            ? new WaitCursor(information.OwnerForm?.GetEffectiveWin32Window(), information.WaitCursorOption)
            : null;

        _wantForwardCancelExceptions = information.WantForwardCancelExceptions;
        if (information.CallAsynchronWithGui)
        {
            _centralBackgroundWorker = new TaskBackgroundWorkerLongProgress<TIn, TOut>
            {
                DoWork = async (parameter, progressHandler, contextInfo, token) =>
                {
                    try
                    {
                        if (information.Worker != null)
                        {
                            return await information.Worker.Invoke(parameter, progressHandler, contextInfo, token);
                        }
                    }
                    catch (Exception x)
                    {
                        // With forwarding on, the exception is kept instead of thrown, so the run
                        // still ends through Success with a default value, and handlePostCompleted
                        // rethrows the exception first.
                        if (_wantForwardCancelExceptions)
                            _exception = ExceptionDispatchInfo.Capture(x);
                        else
                            throw;
                    }

                    return default(TOut);
                }
            };
            // Using += combines the caller's handler with any delegate already held by the
            // worker's property.
            if (information.ProgressChanged != null) _centralBackgroundWorker.ProgressChanged += information.ProgressChanged;

            _centralBackgroundWorker.Success = (e) =>
            {
                _finished = true;
                _rwcE = e;
                return Task.CompletedTask;
            };

            // Delayed path: the work is started first, and the dialog appears only if the worker
            // is still busy after the delay. With a zero or negative delay, the else branch shows
            // the dialog at once and starts the work from its Shown event.
            if (information.ShowIfWorksLongerThan > TimeSpan.Zero)
            {
                await doStart();
                var end = information.ShowIfWorksLongerThan.TotalMilliseconds;
                // Checks in 100 ms steps, pumping messages between them, and stops early once the
                // worker has finished, is no longer busy or has been asked to cancel; a 2 second
                // delay gives at most 20 steps.
                for (var i = 0; i < end; i += 100)
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                    if (_finished || !_centralBackgroundWorker.IsBusy || _centralBackgroundWorker.CancellationPending)
                        break;
                }

                if (_finished || !_centralBackgroundWorker.IsBusy || _centralBackgroundWorker.CancellationPending)
                {
                    await handlePostCompleted(information);
                }
                else
                {
                    // An error raised while showing the window is held back so the run's result is
                    // still handled first; it is then rethrown with its original stack.
                    Exception? exception = null;
                    try
                    {
                        doShowForm(information);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }

                    await handlePostCompleted(information);
                    if (exception != null)
                        ExceptionDispatchInfo.Capture(exception).Throw();
                }
            }
            else
            {
                // AllowAutoCloseOnShown defaults to false here, but to true in doShowForm.
                coreDoShowForm(information, doStart, information.AllowAutoCloseOnShown ?? false);
                await handlePostCompleted(information);
            }
        }
        else if (information.Worker != null)
        {
            // Without the GUI path, the worker runs inline with no input, a no-op progress sink,
            // no context and no token; its result and the Success, Error and Cancelled callbacks
            // go unused.
            await information.Worker.Invoke(default(TIn), new Progress<TaskBackgroundWorkerProgressInfo>(_ => { }), null, CancellationToken.None);
        }
    }

    private async Task doStart()
    {
        if (_centralBackgroundWorker != null)
            await _centralBackgroundWorker.RunWorkerAsync();
    }

    private async Task handlePostCompleted(TaskBackgroundWorkerLongProgressGuiParameters<TIn, TOut> information)
    {
        // A forwarded exception takes precedence over whatever result the run produced.
        if (_wantForwardCancelExceptions && _exception != null)
        {
            _exception?.Throw();
        }
        // A cancel closes the form while the worker still winds down; its result comes when it ends.
        while (_rwcE == null && _centralBackgroundWorker is { IsBusy: true })
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        // Reached when the worker is no longer busy and Success was never called.
        if (_rwcE == null) throw new InvalidOperationException("No result");

        // Cancellation is checked before error, so a run marked both ways is handled only as
        // cancelled.
        if (_rwcE.IsCanceled)
        {
            if (information.Cancelled == null)
                await defaultCancelled();
            else
                await information.Cancelled();
        }
        else if (_rwcE.Error != null)
        {
            if (information.Error == null)
                await defaultError(_rwcE.Error);
            else
                await information.Error(_rwcE.Error);
        }
        else
        {
            // The default handler receives the whole result object, while a caller's Success
            // receives only its Result value.
            if (information.Success == null)
                await defaultSuccess(_rwcE);
            else
                await information.Success(_rwcE == null ? default! : _rwcE.Result!);
        }
    }

    private void doShowForm(TaskBackgroundWorkerLongProgressGuiParameters<TIn, TOut> information)
    {
        // Falls back to the active form; with neither, no dialog is shown and the method returns.
        var owner = information.OwnerForm as Form ?? Form.ActiveForm;
        if (owner == null)
            return;
        // Runs the dialog creation and display through FormHelper against the owner's window.
        FormHelper.InvokeBlockingOnUiThread(owner.GetEffectiveWin32Window(), () =>
        {
            coreDoShowForm(information, null, information.AllowAutoCloseOnShown ?? true);
        });
    }

    private void coreDoShowForm(
        TaskBackgroundWorkerLongProgressGuiParameters<TIn, TOut> information,
        Func<Task>? formShown,
        bool allowAutoCloseOnShown)
    {
        // Requires the worker built in start; without it, InvalidOperationException is thrown.
        _progressWindow = new TaskBackgroundWorkerLongProgressForm<TIn, TOut>(_centralBackgroundWorker ?? throw new InvalidOperationException(), information)
        {
            AllowAutoCloseOnShown = allowAutoCloseOnShown
        };
        if (information.Text != null)
            _progressWindow.SetProgressText(information.Text);
        if (!information.TextVisible)
            _progressWindow.HideText();
        _progressWindow.CancelButtonClicked = information.CancelButtonClicked;
        _progressWindow.CenterMode = information.CenterMode;
        _progressWindow.CloseBox = information.AllowCloseOnFormCaption;
        _progressWindow.NeedCenterWindow = information.NeedCenterWindow;
        _progressWindow.TopMode = information.TopMode;

        _progressWindow.Closed += (_, _) => { information.ProgressWindowClosed?.Invoke(); };

        // Shown on its own when no owner window resolves, otherwise modal to the owner. When
        // formShown is given, it starts the work once the dialog is visible. In both cases
        // ShowDialog returns only after the window closes.
        if (information.OwnerForm?.GetEffectiveWin32Window() == null)
        {
            if (formShown != null)
                _progressWindow.Shown += async (_, _) => { await formShown(); };
            _progressWindow.ShowDialog();
        }
        else
        {
            if (formShown != null)
                _progressWindow.Shown += async (_, _) => { await formShown(); };
            var owner = information.OwnerForm.GetEffectiveWin32Window();
            if (owner == null)
            {
                _progressWindow.ShowDialog();
            }
            else
            {
                _progressWindow.ShowDialog(owner);
            }
        }
    }

    /// <summary>
    /// Cancellation exceptions are rethrown only when forwarding is on and are swallowed otherwise.
    /// Any other error is wrapped in the processing exception with a resource message, keeping the
    /// original as inner exception.
    /// </summary>
    private static Task defaultError(Exception e)
    {
        if (CancelHelper.IsOperationCanceledException(e))
        {
            if (_wantForwardCancelExceptions)
                throw e;
        }
        else
        {
            throw new TaskBackgroundWorkerLongProgressProcessingException(Resources.ErrorDuringProcessing, e);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Default handlers used when the caller supplies none: cancel and success do nothing.
    /// </summary>
    private static Task defaultCancelled()
    {
        return Task.CompletedTask;
    }

    private static Task defaultSuccess(TaskBackgroundWorkerRunResult<TOut> e)
    {
        return Task.CompletedTask;
    }
}
