/*
 * Caller-side settings for one queued work item: a tag, the PostExecute callback and its tag, a
 * Finished event to wait on, and a combined WantCancel flag that long-running callbacks can poll.
 * The work-item group signals Finished and calls PostExecute when the item ends, and its CancelAll
 * sets the internal cancel action.
 */
using System.Threading;

namespace NorvoFen.RuntimeBase.ThreadPooling
{
  public class ThreadQueueWorkItemCallbackParameters
  {
    private readonly ThreadPoolManager? _threadPoolManager;
    private readonly WantCancelThreadQueueWorkItemAction? _wantCancelThreadQueueWorkItemAction;
    private WantCancelThreadQueueWorkItemAction? _internalWantCancelAction;
    private readonly object _thisLock = new();
    /// <summary>
    /// Starts unsignaled, so WaitFinished blocks until the group sets the event after the item
    /// ends.
    /// </summary>
    private ManualResetEventSlim? _finishedResetEvent = new(false);

    public ThreadQueueWorkItemCallbackParameters()
    {
    }

    public ThreadQueueWorkItemCallbackParameters(ThreadPoolManager? threadPoolManager)
    {
      _threadPoolManager = threadPoolManager;
    }

    public ThreadQueueWorkItemCallbackParameters(WantCancelThreadQueueWorkItemAction? wantCancelThreadQueueWorkItemAction)
    {
      _wantCancelThreadQueueWorkItemAction = wantCancelThreadQueueWorkItemAction;
    }

    public ThreadQueueWorkItemCallbackParameters(ThreadPoolManager? threadPoolManager, WantCancelThreadQueueWorkItemAction? wantCancelThreadQueueWorkItemAction)
    {
      _threadPoolManager = threadPoolManager;
      _wantCancelThreadQueueWorkItemAction = wantCancelThreadQueueWorkItemAction;
    }

    public object? Tag { get; set; }
    public object? PostExecuteTag { get; set; }
    public ThreadQueuePostExecuteCallback? PostExecute { get; set; }

    /// <summary>
    /// True if any source asks to stop, checked in this order: the cancel helper's current work
    /// item, the manager's shut-down request, the caller's action, then the internal action that
    /// CancelAll sets. Once an earlier source is true, the later ones are not invoked.
    /// </summary>
    public bool WantCancel =>
      AsynchronousCancelHelper.IsWorkItemCanceled() ||
      (this._threadPoolManager?.WantShutDown ?? false) ||
      (_wantCancelThreadQueueWorkItemAction?.Invoke() ?? false) ||
      (InternalWantCancelAction?.Invoke() ?? false);

    /// <summary>
    /// Locked because CancelAll writes this value on one thread while a running callback may read
    /// WantCancel on another.
    /// </summary>
    internal WantCancelThreadQueueWorkItemAction? InternalWantCancelAction
    {
      get
      {
        lock (_thisLock)
        {
          return _internalWantCancelAction;
        }
      }
      set
      {
        lock (_thisLock)
        {
          _internalWantCancelAction = value;
        }
      }
    }

    public ManualResetEventSlim? Finished
    {
      get => _finishedResetEvent;
      // Assigning an event resets it, so a reused event does not report an earlier item as
      // finished. Null turns signaling off; if PostExecute is also null, the pool path then skips
      // the post-execute adapter.
      set
      {
        _finishedResetEvent = value;
        _finishedResetEvent?.Reset();
      }
    }

    public void WaitFinished()
    {
      ThreadingHelper.SafeWaitOne(Finished);
    }

    /// <summary>
    /// Waits at most the given time, 5000 ms by default.
    /// </summary>
    public void WaitFinishedTimeout(int millisecondsTimeout = 5000)
    {
      ThreadingHelper.SafeWaitOne(Finished, millisecondsTimeout);
    }
  }
}
