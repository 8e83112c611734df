/*
 * Runs a caller-supplied asynchronous DoWork delegate on the thread pool and allows one run at a
 * time. It reports the outcome both as a returned result object and through optional Success,
 * Cancelled and Error callbacks. Each RunWorkerAsync call creates a fresh cancellation source,
 * which CancelAsync signals and which lives only until the run ends. Progress reports pass through
 * a Progress<T> created at the start of the run, so they are raised on the synchronization context
 * current at that call and then forwarded to ProgressChanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NorvoFen.RuntimeGui.TaskBackgroundWorkerReplacement;

public class TaskBackgroundWorker<TIn, TOut>
{
    /// <summary>
    /// Set at the start of each run and cleared in the finally block, so the properties and
    /// CancelAsync that read it throw InvalidOperationException between runs.
    /// </summary>
    private CancellationTokenSource? _cts;
    public Func<TIn?, IProgress<TaskBackgroundWorkerProgressInfo>, TaskBackgroundWorkerProgressContextInfo<TIn, TOut>?, CancellationToken, Task<TOut?>>? DoWork { get; set; }
    public Action<TaskBackgroundWorkerProgressInfo>? ProgressChanged { get; set; }
    public Func<Exception, Task>? Error { get; set; }
    public Func<Task>? Cancelled { get; set; }
    public Func<TaskBackgroundWorkerRunResult<TOut>, Task>? Success { get; set; }

    public CancellationTokenSource CancellationTokenSource => _cts ?? throw new InvalidOperationException("RunWorkerAsync must be called first.");
    public bool CancellationPending => CancellationTokenSource.IsCancellationRequested;
    public bool IsBusy { get; private set; }

    public async Task<TaskBackgroundWorkerRunResult<TOut>> RunWorkerAsync(TIn? parameter = default)
    {
        if(DoWork == null)
            throw new InvalidOperationException("Worker must be set.");
        if(IsBusy)
            throw new InvalidOperationException("IsBusy must be false.");

        _cts = new CancellationTokenSource();
        try
        {
            var token = _cts.Token;

            var progressHandler = new Progress<TaskBackgroundWorkerProgressInfo>(value => { ProgressChanged?.Invoke(value); });
            try
            {
                IsBusy = true;
                try
                {
                    var ci = new TaskBackgroundWorkerProgressContextInfo<TIn, TOut>
                    {
                        Parent = this,
                    };

                    // Passing the token to Task.Run means a cancellation before the delegate
                    // starts also surfaces as OperationCanceledException.
                    var result = await Task.Run(async () => { return await DoWork(parameter, progressHandler, ci, token); }, token);

                    IsBusy = false;

                    var dates = new TaskBackgroundWorkerRunResult<TOut>
                    {
                        Result = result,
                        IsCanceled = token.IsCancellationRequested
                    };
                    await OnSuccess(dates);
                    return dates;
                }
                finally
                {
                    IsBusy = false;
                }
            }
            catch (OperationCanceledException canceledEx)
            {
                await OnCancel(canceledEx);
                return new TaskBackgroundWorkerRunResult<TOut>
                {
                    Result = default,
                    IsCanceled = true,
                    Error = default
                };
            }
        }
        catch (Exception x)
        {
            // With no Error handler, OnError returns true and the exception is rethrown; with a
            // handler, the exception is returned in the result. Failures thrown inside OnSuccess
            // or OnCancel also reach this block.
            if (await OnError(x))
                throw;
            return new TaskBackgroundWorkerRunResult<TOut>
            {
                Result = default,
                IsCanceled = false,
                Error = x
            };
        }
        finally
        {
            _cts = null;
        }
    }

    public void CancelAsync()
    {
        CancellationTokenSource.Cancel();
    }

    protected virtual async Task<bool> OnError(Exception x)
    {
        if(Error != null)
            await Error(x);

        await Task.CompletedTask;

        return (Error == null);
    }
    protected virtual async Task OnCancel(OperationCanceledException x)
    {
        if(Cancelled != null)
            await Cancelled();
    }
    protected virtual async Task OnSuccess(TaskBackgroundWorkerRunResult<TOut> result)
    {
        if (Success != null)
            await Success(result);
    }
}
