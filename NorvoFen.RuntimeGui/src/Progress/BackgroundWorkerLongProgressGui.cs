/*
 * Runs a caller-supplied worker either directly on the calling thread or on a
 * BackgroundWorkerLongProgress. Asynchronous runs show a modal progress form. With a positive
 * ShowIfWorksLongerThan delay, the worker starts first and the calling thread polls in 100 ms
 * steps while pumping messages, so the form appears only if the work is still running after the
 * delay. Otherwise the form is shown at once and the worker starts from its Shown event. The
 * completion handler only stores sender and arguments, and handlePostCompleted later passes them
 * to the caller's callback or to a default handler that throws on errors.
 */
using System;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.WinForms.Common;
using SolsaRel.Specialized.MessageBox;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeGui.Properties;

namespace NorvoFen.RuntimeGui.Progress;

public class BackgroundWorkerLongProgressGui:  IDisposable
{
    private BackgroundWorkerLongProgressForm? _progressWindow;

    private static bool _wantForwardCancelExceptions;
    private BackgroundWorkerLongProgress _centralBackgroundWorker;

    private bool _finished;
    private object? _rwcSender;
    private RunWorkerCompletedEventArgs? _rwcE;
    private ExceptionDispatchInfo? _exception;
    private BackgroundWorkerLongProgressGuiParameters? _startInformation;

    /// <summary>
    /// If StartImmediately is set, the whole run, including any modal form, happens inside the
    /// constructor. Otherwise the parameters are kept for one later Start call.
    /// </summary>
    public BackgroundWorkerLongProgressGui(BackgroundWorkerLongProgressGuiParameters information)
    {
        if (information.StartImmediately)
            start(information);
        else
            _startInformation = information;
    }

    public void Start()
    {
        // Start clears the stored parameters before running, so a second call throws.
        if (_startInformation == null)
            throw new Exception("Keine Startinformationen angegeben.");

        var info = _startInformation;
        _startInformation = null;
        start(info!);
    }

    /// <summary>
    /// Closes and releases the progress form if one was created; the worker itself is not touched.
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

    private void start(BackgroundWorkerLongProgressGuiParameters information)
    {
        // The using declaration keeps the wait cursor until start returns, which in asynchronous
        // mode is after the modal form has closed and completion handling has run.
        using var activeCursor = information.UseWaitCursor is false
            ? null
            : new WaitCursor(information.OwnerForm!.GetEffectiveWin32Window(), information.WaitCursorOption);

        // This field is static and shared by every instance, so the most recently started instance
        // decides forwarding for all of them.
        _wantForwardCancelExceptions = information.WantForwardCancelExceptions;
        if (information.CallAsynchronWithGui)
        {
            _centralBackgroundWorker = new BackgroundWorkerLongProgress
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            // With forwarding on, the exception is captured and swallowed here, so the completed
            // arguments carry no error, and handlePostCompleted rethrows it with its original
            // stack trace. Without forwarding, it propagates and reaches RunWorkerCompleted as
            // e.Error.
            _centralBackgroundWorker.DoWork += (sender, e) =>
            {
                try
                {
                    information.Worker!(sender, e);
                }
                catch (Exception ex)
                {
                    if (_wantForwardCancelExceptions)
                    {
                        _exception = ExceptionDispatchInfo.Capture(ex);
                    }
                    else throw;
                }
            };
            if (information.ProgressChanged != null)
            {
                _centralBackgroundWorker.ProgressChanged += information.ProgressChanged;
            }

            // Only records the outcome; the actual handling is deferred to handlePostCompleted on
            // the calling thread.
            _centralBackgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                _finished = true;
                _rwcSender = sender;
                _rwcE = e;
            };
                
            if (information.ShowIfWorksLongerThan > TimeSpan.Zero)
            {
                doStart();
                    
                // For a delay of 1.5 s, cancelTime is 1500, giving at most 15 sleeps of 100 ms.
                // The loop leaves early once the worker has finished, is idle or has cancellation
                // pending. DoEvents lets queued messages, such as the completion callback, be
                // processed while waiting.
                var cancelTime = information.ShowIfWorksLongerThan.TotalMilliseconds;
                for (var doLoopTime=0.0; doLoopTime < cancelTime; doLoopTime += 100)
                {
                    System.Threading.Thread.Sleep(100);
                    Application.DoEvents();
                    if (!_finished && _centralBackgroundWorker.IsBusy && !_centralBackgroundWorker.CancellationPending) 
                        continue;
                    break;
                }

                // This is the same condition that ends the loop early: if the work already ended
                // or cancellation was requested, no form is shown.
                if (_finished || !_centralBackgroundWorker.IsBusy || _centralBackgroundWorker.CancellationPending)
                {
                    handlePostCompleted(information);
                }
                else
                {
                    // The finally block makes completion handling run even if showing the form
                    // throws.
                    try
                    {
                        doShowForm(information);
                    }
                    finally
                    {
                        handlePostCompleted(information);
                    }
                }
            }
            else
            {
                // Without a delay, doStart is passed as formShown, so the worker starts only once
                // the form is visible. Auto close defaults to false here but to true in
                // doShowForm.
                coreDoShowForm(information, doStart, information.AllowAutoCloseOnShown ?? false);
                handlePostCompleted(information);
            }
        }
        else
        {
            // In synchronous mode the worker runs on the calling thread with a null sender and
            // argument, and no form, progress events or completion handling are involved.
            information.Worker!(null, new DoWorkEventArgs(null));
        }
    }

    private void doStart()
    {
        _centralBackgroundWorker.RunWorkerAsync();
    }

    private void handlePostCompleted( BackgroundWorkerLongProgressGuiParameters information)
    {
        if (_wantForwardCancelExceptions)
        {
            // A forwarded exception is rethrown with its original stack, and the completion
            // callback below is then skipped.
            _exception?.Throw();
        }
            
        if ( information.RunWorkerCompleted == null )
        {
            defaultRunWorkerCompleted(_rwcE);
        } else
        {
            information.RunWorkerCompleted( _rwcSender, _rwcE);
        }
    }

    private void doShowForm(BackgroundWorkerLongProgressGuiParameters information)
    {
        // The owner is OwnerForm if it is a Form, otherwise the active form. formShown is null
        // because the worker is already running.
        FormHelper.SyncInvoke(
            (information.OwnerForm as Form ?? Form.ActiveForm)!.GetEffectiveWin32Window(),
            () => coreDoShowForm(information, null, information.AllowAutoCloseOnShown ?? true));
            
    }

    private void coreDoShowForm(BackgroundWorkerLongProgressGuiParameters information, Action? formShown, bool allowAutoCloseOnShown) 
    {
        _progressWindow = new BackgroundWorkerLongProgressForm(_centralBackgroundWorker, information)
        {
            IsCancelable = information.CancellationMode == ProgressCancellationMode.Cancelable,
            AllowAutoCloseOnShown = allowAutoCloseOnShown
        };
        if (information.Text != null)
            _progressWindow.SetProgressText(information.Text);
        if (information.TextVisible is false)
            _progressWindow.HideText();

        _progressWindow.CancelButtonClicked = information.CancelButtonClicked;
        _progressWindow.CenterMode = information.CenterMode;
        _progressWindow.CloseBox = information.AllowCloseOnFormCaption;
        _progressWindow.NeedCenterWindow = information.NeedCenterWindow;
        _progressWindow.TopMode = information.TopMode;
        _progressWindow.Closed += (_, _) =>
        {
            information.ProgressWindowClosed?.Invoke();
        };

        // Without an effective owner window, the dialog is shown unowned; both branches start the
        // worker from Shown when formShown is given.
        if (information.OwnerForm.GetEffectiveWin32Window() == null)
        {
            if ( formShown!=null)
                    _progressWindow.Shown += (_, _) => formShown();
            _progressWindow.ShowDialog();
        }
        else
        {
            if (formShown != null)
                _progressWindow.Shown += (_, _) => formShown();
            _progressWindow.ShowDialog(information.OwnerForm.GetEffectiveWin32Window()!);
        }
    }

    /// <summary>
    /// Cancellation errors are swallowed unless forwarding is on. Any other error is wrapped in
    /// BackgroundProcessingException, and a null argument or missing error does nothing.
    /// </summary>
    private static void defaultRunWorkerCompleted(AsyncCompletedEventArgs? e)
    {
        if (e?.Error != null)
        {
            var isCancel = e.Error.IsOperationCanceledException();
            if (!isCancel)
            {
                throw new BackgroundProcessingException(
                    Resources.SR_BackgroundWorkerLongProgressGui_DefaultRunWorkerCompleted_ErrorDuringProcessing, e.Error);
            }
            if ( _wantForwardCancelExceptions)
                throw e.Error;
        }
    }

    /// <summary>
    /// These members forward to the progress form and do nothing or return false while no form
    /// exists, for example during the initial delay or after Dispose.
    /// </summary>
    public string? ProgressText
    {
        set { _progressWindow?.SetProgressText(value); }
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

    public bool IsRunning() => _progressWindow?.IsRunning() ?? false;

    public bool CanCancel() => _progressWindow?.CanCancel() ?? false;
}
