/*
 * Runs described callbacks for one named group, either on the SmartThreadPool or inline on the
 * calling thread, and reports the outcome through the caller's Finished event and PostExecute
 * callback. Pool items go into a lazily created work-items group with a concurrency of one. They
 * stay in a tracked list, guarded by _thisLock, until the wrapper removes them when they finish.
 * Reading that list at most every 120 seconds prunes finished items and rethrows the first stored
 * failure. A second lock guards the descriptions of running items and an optional log of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amib.Threading;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App; 
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.ThreadPooling
{
  public class ThreadPoolWorkItemGroup
  {
    private readonly ThreadPoolManager _manager;
    private readonly object _queueDescriptionLock = new();
    /// <summary>
    /// Keyed by each pool item's Unique value; holds the time-stamped descriptions of items queued
    /// with a post-execute callback and not yet finished.
    /// </summary>
    private readonly Dictionary<int, string> _queueDescriptions = new();
    /// <summary>
    /// Grows with every started description while file logging is enabled, and only
    /// ClearQueueItemLog empties it.
    /// </summary>
    private readonly List<string> _queueDescriptionsLog = new();

    /// <summary>
    /// Volatile, so the unlocked first check in the lazy getters sees a value that was published
    /// under _thisLock.
    /// </summary>
    private volatile IWorkItemsGroup? _workItemsGroup;
    /// <summary>
    /// Stays null until the first access through queuedWorkItems; CancelAll and the wrapper's
    /// finally block treat null as nothing to do.
    /// </summary>
    private volatile List<InternalThreadQueueWorkItemCallbackParameters>? _queuedWorkItems;

    private readonly object _thisLock = new();
    /// <summary>
    /// MinValue makes the first prune check run at once, since the gap to now is far above 120
    /// seconds.
    /// </summary>
    private DateTime _lastTimeQueuedWorkItemsChecked = DateTime.MinValue;

    internal ThreadPoolWorkItemGroup(bool isMain, ThreadPoolManager manager, string groupName)
    {
      LogAndTraceHelper.LogInfo("Created work item group „" + groupName + "“.");

      _manager = manager;
      IsMain = isMain;
      GroupName = groupName;
    }

    /// <summary>
    /// Double-checked lazy creation: the pool group is made once, on the first pool-mode enqueue or
    /// CancelAll, with a concurrency of one, so the items of this group run one after another. It
    /// stays null when there is no manager.
    /// </summary>
    private IWorkItemsGroup? workItemsGroup
    {
      get
      {
        if (this._workItemsGroup is null)
        {
          lock (_thisLock)
          {
            if (this._workItemsGroup is null)
            {
              LogAndTraceHelper.LogInfo("[ZP-STP] Creating new main thread pool work items group.");
              var startInfo = new WIGStartInfo();

              this._workItemsGroup = _manager?.ThreadPool.CreateWorkItemsGroup(1, startInfo);
            }
          }
        }

        return this._workItemsGroup;
      }
    }

    /// <summary>
    /// The count is read through queuedWorkItems, so reading it can run the periodic prune and
    /// throw a stored work-item failure.
    /// </summary>
    public int QueuedWorkItemSize
    {
      get
      {
        lock (_thisLock)
        {
          return queuedWorkItems.Count;
        }
      }
    }

    public bool IsMain { get; }
    public string GroupName { get; }

    /// <summary>
    /// Every access also runs checkProcessQueuedWorkItems, whether or not the caller already holds
    /// _thisLock; the lock is re-entrant, so callers that hold it do not block.
    /// </summary>
    private IList<InternalThreadQueueWorkItemCallbackParameters> queuedWorkItems
    {
      get
      {
        if (this._queuedWorkItems is null)
        {
          lock (_thisLock)
          {
            if (this._queuedWorkItems is null)
            {
              this._queuedWorkItems = new();
            }
          }
        }

        checkProcessQueuedWorkItems();

        return this._queuedWorkItems;
      }
    }

    /// <summary>
    /// Where the overloads leave a value out, they use Auto mode, no parameters and Normal
    /// priority.
    /// </summary>
    public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description,
      ThreadQueueWorkItemCallback callback)
    {
      return QueueWorkItem(description, AsynchronousMode.Auto, callback, null,
        ThreadQueueWorkItemPriority.Normal);
    }

    public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description,
      ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters? parameters)
    {
      return QueueWorkItem(description, AsynchronousMode.Auto, callback, parameters, ThreadQueueWorkItemPriority.Normal);
    }

    public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description,
      ThreadQueueWorkItemCallback callback,
      ThreadQueueWorkItemPriority priority)
    {
      return QueueWorkItem(description, AsynchronousMode.Auto, callback, null, priority);
    }

    public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description,
      ThreadQueueWorkItemCallback callback,
      ThreadQueueWorkItemCallbackParameters? parameters, ThreadQueueWorkItemPriority priority)
    {
      return QueueWorkItem(description, AsynchronousMode.Auto, callback, parameters, priority);
    }

    /// <summary>
    /// Resolves the mode, then either queues the item on the pool or runs it inline. It returns the
    /// caller's parameters object, which is null when none was passed. Throws
    /// ThreadPoolNotInitializedException when the manager does not accept new work.
    /// </summary>
    public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description,
      AsynchronousMode asynchronousMode,
      ThreadQueueWorkItemCallback callback,
      ThreadQueueWorkItemCallbackParameters? parameters, ThreadQueueWorkItemPriority priority)
    {
      LogAndTraceHelper.LogInfo("Received request to enqueue work item „" + description + "“.");

      if (_manager.CanEnqueueWorkItems)
      {
        // The time-stamped label, for example „[14:03:07 512] Export“, is what the description
        // registry and log store.
        var startTime = $"[{DateTime.Now:HH:mm:ss fff}] {description}";

        // An int key for this item in _queueDescriptions, taken from the hash of a new GUID.
        var unique = Guid.NewGuid().GetHashCode();

        var internalParameters = new InternalThreadQueueWorkItemCallbackParameters(description, callback, parameters, unique);

        // A background thread that explicitly asks for the pool is switched to running inline, and
        // a warning with the stack trace is logged.
        if (asynchronousMode == AsynchronousMode.UseBackgroundThreadPool &&
            System.Threading.Thread.CurrentThread.IsBackground)
        {
          // ReSharper disable once StringLiteralTypo
          LogAndTraceHelper.LogWarn("Fixing background job trying to launch another background job. Description: „" +
                                    description + "“.");
          LogAndTraceHelper.LogWarn(Environment.StackTrace);
          asynchronousMode = AsynchronousMode.Synchronously;
        }

        // Auto picks by caller: a background thread runs the item inline, and any other thread
        // hands it to the pool.
        if (asynchronousMode == AsynchronousMode.Auto)
        {
          asynchronousMode = System.Threading.Thread.CurrentThread.IsBackground
            ? AsynchronousMode.Synchronously
            : AsynchronousMode.UseBackgroundThreadPool;
        }

        switch (asynchronousMode)
        {
          case AsynchronousMode.UseBackgroundThreadPool:
          {
            // The post-execute adapter is built only if the caller gave a Finished event or a
            // PostExecute callback. Finished is non-null by default in the parameters class, so
            // the adapter is skipped when no parameters are passed or when both were set to null.
            var realFinished = parameters is null ? null : parameters.Finished;

            var realPostExecute = parameters?.PostExecute;

            PostExecuteWorkItemCallback? cb = realPostExecute is null && realFinished is null
              ? null
              : new(wir =>
            {
              LogAndTraceHelper.LogInfo("Work item post-execute method for „" + description + "“ called.");

              try
              {
                realFinished?.Set();

                var pars = new ThreadQueuePostExecuteCallbackParameters()
                {
                  Exception = wir.Exception, IsCanceled = internalParameters.WasCanceled || wir.IsCanceled,
                  IsCompleted = !internalParameters.WasCanceled && wir.IsCompleted,
                  Result = internalParameters.WasCanceled || wir.IsCanceled ? null : wir.Result, State = wir.State,
                  Tag = parameters?.PostExecuteTag, Description = description,
                };

                LogAndTraceHelper.LogInfo("Work item post-execute method for „" + description + "“ parameters:");
                LogAndTraceHelper.LogInfo($"    - Exception: {pars.Exception},");
                LogAndTraceHelper.LogInfo($"    - IsCanceled: {pars.IsCanceled},");
                LogAndTraceHelper.LogInfo($"    - IsCompleted: {pars.IsCompleted},");
                LogAndTraceHelper.LogInfo($"    - Result: {pars.Result},");
                LogAndTraceHelper.LogInfo($"    - State: {pars.State},");
                LogAndTraceHelper.LogInfo($"    - Tag: {pars.Tag},");
                LogAndTraceHelper.LogInfo("    - Description: " + pars.Description);
                LogAndTraceHelper.LogInfo(".");

                realPostExecute?.Invoke(pars);
              }
              catch (Exception ex)
              {
                // Exceptions thrown by PostExecute are logged and then rethrown into the pool's
                // post-execute handling.
                LogAndTraceHelper.LogError(ex, "Work item post-execute method for „" + description + "“ EXCEPTION.");
                throw;
              }
            });

            // Queuing, storing the result and adding the item to the tracked list happen under one
            // lock. The wrapper's removal also takes this lock, so it cannot run before the item
            // has been added.
            lock (_thisLock)
            {
              IWorkItemResult queueResult;

              if (cb is null)
              {
                // Without an adapter, an empty post-execute delegate is passed and the item is not
                // entered in the description registry.
                queueResult = workItemsGroup!.QueueWorkItem(this.workItemCallbackWrapper, internalParameters,
                  _ =>
                  {
                  }, mapWorkItemPriority(priority));
              }
              else
              {
                rememberQueueItemStarted(startTime, unique);

                // CallToPostExecute.Always makes the adapter run for canceled items as well, so
                // Finished is signaled either way.
                queueResult = workItemsGroup!.QueueWorkItem(this.workItemCallbackWrapper, internalParameters, cb,
                  CallToPostExecute.Always, mapWorkItemPriority(priority));
              }

              internalParameters.QueueResult = queueResult;
              queuedWorkItems.Add(internalParameters);
            }

            break;
          }

          // Inline mode runs the wrapper on the calling thread. The wrapper swallows a
          // cancellation, which then shows only as WasCanceled. Any other exception is rethrown
          // after Finished and PostExecute have received it.
          case AsynchronousMode.Synchronously:
            LogAndTraceHelper.LogInfo("Synchronously calling work item for „" + description + "“.");
            Exception? syncException = null;
            try
            {
              this.workItemCallbackWrapper(internalParameters);
            }
            catch (Exception ex)
            {
              syncException = ex;
              throw;
            }
            finally
            {
              parameters?.Finished?.Set();
              // Unlike the pool path, State and Result stay unset here.
              parameters?.PostExecute?.Invoke(new ThreadQueuePostExecuteCallbackParameters()
              {
                Exception = syncException, IsCanceled = internalParameters.WasCanceled,
                IsCompleted = !internalParameters.WasCanceled,
                Tag = parameters.PostExecuteTag, Description = description,
              });
            }
            break;

          default:
            throw new ArgumentOutOfRangeException(nameof(asynchronousMode));
        }

        return parameters!;
      }

      throw new ThreadPoolNotInitializedException();
    }

    /// <summary>
    /// Returns one line per item still registered as running, in dictionary order.
    /// </summary>
    internal string GetQueueItemDescriptions()
    {
      lock (_queueDescriptionLock)
      {
        return string.Join(Environment.NewLine,
          this._queueDescriptions.Select<KeyValuePair<int, string>, string>(description => description.Value).ToArray());
      }
    }

    internal string GetQueueItemLog()
    {
      lock (_queueDescriptionLock)
      {
        return String.Join(Environment.NewLine, _queueDescriptionsLog);
      }
    }

    internal void ClearQueueItemLog()
    {
      lock (_queueDescriptionLock)
      {
        _queueDescriptionsLog.Clear();
      }
    }

    private void rememberQueueItemStarted(string description, int hashCode)
    {
      lock (_queueDescriptionLock)
      {
        // A repeated key overwrites the earlier description instead of throwing.
        _queueDescriptions[hashCode] = description;

        if (Ralvenor.VoyagerLibrary.Logging.LogCentral.IsConfigured &&
            Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.IsLoggingEnabled(Ralvenor.VoyagerLibrary.Logging.LogType.FileLog))
        {
          _queueDescriptionsLog.Add(description);
        }
      }
    }

    private void rememberQueueItemFinished(int hashCode)
    {
      lock (_queueDescriptionLock)
      {
        _queueDescriptions.Remove(hashCode);
      }
    }

    /// <summary>
    /// Runs at most once per 120 seconds. It removes items whose result is canceled or completed
    /// and drops their descriptions. If any tracked item holds an exception, it logs the first one
    /// found in list order and throws it wrapped in ZpRuntimeBaseException. Because the check runs
    /// during enqueueing and counting, one item's failure surfaces on a later, unrelated call.
    /// </summary>
    private void checkProcessQueuedWorkItems()
    {
      lock (_thisLock)
      {
        if (_queuedWorkItems is not null)
        {
          // Example: if the last check was at 10:00:00, a read at 10:01:30 (90 s later) skips,
          // while one at 10:02:01 (121 s later) runs and resets the timestamp.
          if ((DateTime.Now - _lastTimeQueuedWorkItemsChecked).TotalSeconds > 120)
          {
            _lastTimeQueuedWorkItemsChecked = DateTime.Now;

            // Removal waits for a second loop because the list cannot be changed while it is being
            // enumerated.
            var remove = new List<InternalThreadQueueWorkItemCallbackParameters>();
            InternalThreadQueueWorkItemCallbackParameters? threw = null;

            foreach (var qwi in _queuedWorkItems)
            {
              if (qwi.QueueResult.IsCanceled || qwi.QueueResult.IsCompleted)
              {
                remove.Add(qwi);
              }

              if (qwi.QueueResult.Exception is not null && threw is null)
              {
                threw = qwi;
              }
            }

            foreach (var qwi in remove)
            {
              _queuedWorkItems.Remove(qwi);
              rememberQueueItemFinished(qwi.Unique);
            }

            if (threw is not null)
            {
              LogAndTraceHelper.LogError(threw.QueueResult.Exception as Exception,
                $"About to throw exception from thread pool work item with state „{threw.QueueResult.State}“.");

              if (threw.QueueResult.Exception is Exception ex)
              {
                throw new ZpRuntimeBaseException("Fehler während der Hintergrundverarbeitung.", ex);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Entry point for both pool and inline items. It unwraps the internal parameters, runs the
    /// caller's callback with the caller's parameters, and turns an OperationCanceledException into
    /// WasCanceled. Its finally block removes the item from tracking and from the registry. Other
    /// exceptions are logged, reported to the manager and rethrown, so the pool result carries them
    /// for the prune check.
    /// </summary>
    private object? workItemCallbackWrapper(object? state)
    {
      try
      {
        LogAndTraceHelper.LogInfo("[ZP-STP] [Asynchronous start] workItemCallbackWrapper().");

        // A state of any other type is only logged, and no callback runs.
        if (state is not InternalThreadQueueWorkItemCallbackParameters wip)
        {
          LogAndTraceHelper.LogInfo(
            $"[ZP-STP] [Asynchronous inside] No InternalThreadQueueWorkItemCallbackParameters in state parameter found (is: „{state?.GetType()}“).");
        }
        else
        {
          LogAndTraceHelper.LogInfo("[ZP-STP] [Asynchronous inside] workItemCallbackWrapper() for „" + wip.Description + "“ started.");

          try
          {
            wip.RealCallback?.Invoke(wip.RealParameters);

            LogAndTraceHelper.LogInfo("[ZP-STP] [Asynchronous after real function] workItemCallbackWrapper() for „" + wip.Description + "“.");
          }
          catch (OperationCanceledException exC)
          {
            LogAndTraceHelper.LogInfo(exC,
              "[ZP-STP] [Asynchronous in CATCH] OperationCanceledException, workItemCallbackWrapper() for „" + wip.Description + "“.");

            // Cancellation is not rethrown, so the pool sees a normal completion; this flag lets
            // the post-execute adapter report the item as canceled.
            wip.WasCanceled = true;
          }
          catch (Exception ex)
          {
            LogAndTraceHelper.LogError(ex, "[ZP-STP] [Asynchronous in CATCH] workItemCallbackWrapper() for „" + wip.Description + "“.");
            
            throw;
          }
          finally
          {
            LogAndTraceHelper.LogInfo("[ZP-STP] [Asynchronous in FINALLY] workItemCallbackWrapper() for „" + wip.Description + "“.");

            // Inline items were never added, so Remove simply finds nothing for them.
            lock (_thisLock)
            {
              if (_queuedWorkItems is not null)
              {
                _queuedWorkItems.Remove(wip);
                rememberQueueItemFinished(wip.Unique);
              }
            }
          }
        }

        LogAndTraceHelper.LogInfo("[ZP-STP] [Asynchronous end] workItemCallbackWrapper().");

        return null;
      }
      catch (System.Threading.ThreadAbortException tax)
      {
        LogAndTraceHelper.LogError(tax, "[ZP-STP] [Asynchronous end] ThreadAbortException in workItemCallbackWrapper().");

        throw;
      }
      catch (Exception ex)
      {
        LogAndTraceHelper.LogError(ex, "[ZP-STP] [Asynchronous end] Exception in workItemCallbackWrapper().");

        _manager.NotifyAboutException(ex);

        throw;
      }
      finally
      {
        LogAndTraceHelper.LogInfo("[ZP-STP] [Asynchronous end] in FINALLY block of workItemCallbackWrapper().");
      }
    }

    /// <summary>
    /// Cancels the pool group, then makes WantCancel return true for every tracked item that has
    /// parameters, so callbacks that poll it can stop. When wait is set, it waits via
    /// SmartThreadPool.WaitAny on the results of at most 63 of those items.
    /// </summary>
    public void CancelAll(bool wait)
    {
      // Reading workItemsGroup here creates the group if it does not exist yet.
      workItemsGroup?.Cancel();

      var results = new List<IWorkItemResult>();

      lock (_thisLock)
      {
        if (_queuedWorkItems is not null)
        {
          foreach (var qu in _queuedWorkItems)
          {
            if (qu?.RealParameters is not null)
            {
              qu.RealParameters.InternalWantCancelAction = new(() => true);

              // Items beyond the 63rd are still flagged but are not waited for.
              if (results.Count < 63)
              {
                results.Add(qu.QueueResult);
              }
            }
          }
        }
      }

      if (wait && results.Count > 0)
      {
        SmartThreadPool.WaitAny(Array.ConvertAll<IWorkItemResult, IWaitableResult>(results.ToArray(), x => x));
      }
    }

    /// <summary>
    /// Maps one-to-one onto SmartThreadPool priorities; an undefined enum value throws.
    /// </summary>
    private static WorkItemPriority mapWorkItemPriority(ThreadQueueWorkItemPriority priority)
    {
      return priority switch
      {
        ThreadQueueWorkItemPriority.Lowest      => WorkItemPriority.Lowest,
        ThreadQueueWorkItemPriority.BelowNormal => WorkItemPriority.BelowNormal,
        ThreadQueueWorkItemPriority.Normal      => WorkItemPriority.Normal,
        ThreadQueueWorkItemPriority.AboveNormal => WorkItemPriority.AboveNormal,
        ThreadQueueWorkItemPriority.Highest     => WorkItemPriority.Highest,
        _                                       => throw new ArgumentOutOfRangeException(nameof(priority))
      };
    }

    public bool WaitForIdle(TimeSpan span)
    {
      // Returns false when the group was never created; unlike the workItemsGroup getter, this
      // does not create it.
      return this._workItemsGroup?.WaitForIdle(span) ?? false;
    }

    /// <summary>
    /// Returns at once if the group was never created. Without a Cancel, including when waitInfo is
    /// null, it blocks until the group is idle, with no timeout. With a Cancel, it waits in
    /// WaitLoopDelay slices of 1000 ms and checks the cancel between slices, so a cancel is noticed
    /// within about a second.
    /// </summary>
    public void WaitForFinished(WaitFinishedInfo waitInfo)
    {
      IWorkItemsGroup? workItemsGroup1 = _workItemsGroup;
      if (workItemsGroup1 != null)
      {
        LogAndTraceHelper.LogInfo("[ZP-STP] Waiting for thread pool work item group to finish all items…");

        if (waitInfo?.Cancel is null)
        {
          workItemsGroup1.WaitForIdle();
        }
        else
        {
          while (this._workItemsGroup is not null && !this._workItemsGroup.WaitForIdle(waitInfo.WaitLoopDelay))
          {
            AsynchronousCancelHelper.CheckThrowCancel(waitInfo.Cancel);
          }
        }
        LogAndTraceHelper.LogInfo("[ZP-STP] …Successfully waited for thread pool work item group to finish all items.");
      }
    }

    /// <summary>
    /// Wraps the caller's callback and parameters together with the tracking key, description,
    /// cancel flag and pool result; it is the state object passed to workItemCallbackWrapper.
    /// </summary>
    private sealed class InternalThreadQueueWorkItemCallbackParameters
    {
      public InternalThreadQueueWorkItemCallbackParameters(string description, ThreadQueueWorkItemCallback realCallback,
        ThreadQueueWorkItemCallbackParameters? realParameters, int unique)
      {
        RealCallback = realCallback;
        RealParameters = realParameters;
        Unique = unique;
        Description = description;
      }

      public ThreadQueueWorkItemCallback RealCallback { get; }
      public ThreadQueueWorkItemCallbackParameters? RealParameters { get; }
      public bool WasCanceled { get; set; }
      public int Unique { get; }
      /// <summary>
      /// Set right after queuing, while _thisLock is held.
      /// </summary>
      public IWorkItemResult QueueResult { get; set; } = null!;
      public string Description { get; }
    }
  }
}
