/*
 * Lazily created singleton that owns one SmartThreadPool, a main work item group and a collection
 * of further named groups; the QueueWorkItem overloads all go through the main group. The pool is
 * built on first access to ThreadPool, which Start forces, and that access also marks the pool
 * initialized and clears both shutdown flags. Queueing checks CanEnqueueWorkItems and throws
 * ThreadPoolNotInitializedException before initialization or once shutdown has begun. Finish
 * raises the shutdown flags, waits according to WaitFinishedInfo, then doShutDown cancels every
 * group, shuts the pool down and resets all state, so the next access builds a fresh pool.
 * _thisLock guards the pool reference, main group creation and the group collection.
 */
using Amib.Threading;
using Amib.Threading.Internal;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;
using Thread = System.Threading.Thread;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using System.Runtime.CompilerServices;
namespace NorvoFen.RuntimeBase.ThreadPooling
{
    /// <summary>
    /// Manager zum Verwalten des Threadpools des Produzenten. Der Zugriff auf dieses Objekt erfolgt über <see cref="Instance"/>.
    /// </summary>
    public sealed class ThreadPoolManager : IThreadPool, ISimpleThreadPool
    {
        #region Singleton
        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode builds exactly one instance, even
        /// under concurrent first access.
        /// </summary>
        private static readonly Lazy<ThreadPoolManager> PrivateInstance
            = new Lazy<ThreadPoolManager>(() => new ThreadPoolManager());
        private ThreadPoolManager()
        {
            // This collection lives as long as the singleton; doShutDown only clears it and never
            // replaces it.
            OtherWorkItemGroups = new ThreadPoolWorkItemGroupCollection(this);
        }
        /// <summary>
        /// Zugriff auf die einzige Instanz des Singletons.
        /// </summary>
        public static ThreadPoolManager Instance => PrivateInstance.Value;
        #endregion
        #region Main thread pool group
        /// <summary>
        /// Arbeitseinheitsgruppe, die statusorientierte Arbeitseinheiten aufnimmt. Bei dieser Gruppe wird während des
        /// Produzierens eine Statusmeldung angezeigt.
        /// </summary>
        public const string SideGroup = "SideGroup";
        public void SetEnvironment(IThreadPoolEnvironment environment)
        {
            _environment = environment;
        }
        /// <summary>
        /// Volatile because MainWorkItemGroup reads it outside the lock on its fast path.
        /// </summary>
        private volatile ThreadPoolWorkItemGroup _mainThreadPoolGroup;
        /// <summary>
        /// Mit diesem Objekt wird nach außen signalisiert, dass ein Fehler im Threadpool aufgetreten ist.
        /// </summary>
        private IThreadPoolEnvironment _environment;
        /// <summary>
        /// Indicates whether the STP was initialized.
        /// This was done to avoid race conditions between STP-objects.
        /// </summary>
        private static long _wasStpInitialized;
        /// <summary>
        /// Static and stored as a long so it can be read and written with Interlocked; it becomes
        /// true only when ThreadPool creates a pool and false again in doShutDown.
        /// </summary>
        private static bool WasStpInitialized
        {
            get
            {
                return Interlocked.Read(ref _wasStpInitialized) == 1;
            }

            set
            {
                Interlocked.Exchange(ref _wasStpInitialized, value ? 1 : 0);
            }
        }
        /// <summary>
        /// Returns true if the thread pool is idle.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                // With no pool this reports idle without creating one; otherwise it reads
                // ThreadPool, which already exists and so creates nothing.
                lock (_thisLock)
                    return _threadPool == null || ThreadPool.IsIdle;
            }
        }
        public ThreadPoolManagerStatusInformation StatusInformation
        {
            get
            {
                lock (_thisLock)
                {
                    PerformanceCounter
                        numberOfActiveThreads,
                        numberOfThreadsInUse,
                        numberOfQueuedWorkItems,
                        numberOfCompletedWorkItems,
                        numberOfWorkItemsGroups;
                    // New counters are opened on every read and sampled once with NextValue; when
                    // the category or instance cannot be opened, the constructor throws
                    // InvalidOperationException and each affected figure is reported as -1.
                    try
                    {
                        numberOfActiveThreads = new PerformanceCounter("SmartThreadPool", "Active threads", performanceCounterInstanceName, true);
                        numberOfThreadsInUse = new PerformanceCounter("SmartThreadPool", "In use threads", performanceCounterInstanceName, true);
                        numberOfQueuedWorkItems = new PerformanceCounter("SmartThreadPool", "Work Items in queue", performanceCounterInstanceName, true);
                        numberOfCompletedWorkItems = new PerformanceCounter("SmartThreadPool", "Work Items processed", performanceCounterInstanceName, true);
                        numberOfWorkItemsGroups = new PerformanceCounter("SmartThreadPool", "Work Items Groups", performanceCounterInstanceName, true);
                    }
                    catch (InvalidOperationException)
                    {
                        numberOfActiveThreads = null;
                        numberOfThreadsInUse = null;
                        numberOfQueuedWorkItems = null;
                        numberOfCompletedWorkItems = null;
                        numberOfWorkItemsGroups = null;
                    }
                    var result = new ThreadPoolManagerStatusInformation
                    {
                        NumberOfActiveThreads = numberOfActiveThreads == null ? -1 : (int)numberOfActiveThreads.NextValue(),
                        NumberOfThreadsInUse = numberOfThreadsInUse == null ? -1 : (int)numberOfThreadsInUse.NextValue(),
                        NumberOfQueuedWorkItems = numberOfQueuedWorkItems == null ? -1 : (int)numberOfQueuedWorkItems.NextValue(),
                        NumberOfCompletedWorkItems = numberOfCompletedWorkItems == null ? -1 : (int)numberOfCompletedWorkItems.NextValue(),
                        NumberOfWorkItemsGroups = numberOfWorkItemsGroups == null ? -1 : (int)numberOfWorkItemsGroups.NextValue(),
                        QueueEntryNames = getQueueItemDescriptions(),
                        QueueEntryLog = getQueueItemLog()
                    };

                    return result;
                }
            }
        }
        private static string _performanceCounterInstanceName;
        private static string performanceCounterInstanceName
        {
            get
            {
                // Created on first use from a GUID and kept in a static field, so every pool this
                // process creates, and every counter read, uses the same instance name.
                return _performanceCounterInstanceName ?? (_performanceCounterInstanceName = $"NorvoFen thread pool {Guid.NewGuid()}");
            }
        }
        public int QueuedWorkItemSize
        {
            get
            {
                // 0 when no main group can be had, for example before Start or after a shutdown.
                return MainWorkItemGroup?.QueuedWorkItemSize ?? 0;
            }
        }
		/// <summary>
		/// Indicates whether we can still queue work items.
		/// </summary>
		internal bool CanEnqueueWorkItems
        {
            get
            {
				// The shutdown flags are checked first, so while Finish is draining, queueing is
				// refused even though the pool still exists.
				if ( WantShutDown || WantCancelAllForShutDown )
				{
					LogAndTraceHelper.LogInfo("[ZP-STP] Not queuing work item, because thread pool wants to finish.");
					return false;
				}
				// Only creating the pool through ThreadPool sets this flag, so every QueueWorkItem
				// overload throws until Start or some other ThreadPool access has run.
				if ( !WasStpInitialized )
				{
					LogAndTraceHelper.LogInfo("[ZP-STP] Not queuing work item, because thread pool is not yet initialized.");
					return false;
				}

				return true;
            }
        }
        #endregion
        #region Thread pool management
        /// <summary>
        /// Starten, falls noch nicht gestartet. Funktion kostet nichts, wenn bereits gestartet.
        /// </summary>
        public void Start()
        {
            // Reading the property runs the lazy creation under the lock; the value itself is not
            // needed.
            var dummy = ThreadPool;
        }
        internal ThreadPoolWorkItemGroup CreateWorkItemGroup(string groupName)
        {
            LogAndTraceHelper.LogInfo("Received request to create work item group „" + groupName + "“.");
            // Under the same conditions that CanEnqueueWorkItems rejects, this returns null
            // instead of throwing, so callers must check the result.
            if ( WantShutDown || WantCancelAllForShutDown || !WasStpInitialized )
            {
                return null;
            }
            else
            {
                var result = new ThreadPoolWorkItemGroup(false, this, groupName);
                // Registered under the lock so that doShutDown cancels this group and then drops
                // it with the others.
                lock (_thisLock)
                    OtherWorkItemGroups.Add(result);
                return result;
            }
        }
        #endregion
        #region Logging
        #region Dumping the queue
        private string getQueueItemDescriptions()
        {
            // The main group's text comes first, then the other groups in collection order, joined
            // by newlines.
            var itemGroups = new List<string>
            {
                // main pool
                MainWorkItemGroup.GetQueueItemDescriptions()
            };
            lock (_thisLock)
                itemGroups.AddRange(OtherWorkItemGroups.Select(tpg => tpg.GetQueueItemDescriptions()));
            return string.Join(Environment.NewLine, itemGroups.ToArray());
        }
        public void ClearQueueItemLog()
        {
            // Clear main work item group
            MainWorkItemGroup.ClearQueueItemLog();
            // Clear all other work item groups
            lock (_thisLock)
            {
                foreach (var twob in OtherWorkItemGroups)
                    twob.ClearQueueItemLog();
            }
        }
        private string getQueueItemLog()
        {
            if (LogCentral.IsConfigured && LogCentral.Current.IsLoggingEnabled(LogType.Pef))
            {
                var log = new List<string>(new[] { MainWorkItemGroup.GetQueueItemLog() });
                lock (_thisLock)
                    log.AddRange(OtherWorkItemGroups.Select(tpg => tpg.GetQueueItemLog()));
                // Reversing puts the other groups first, in reverse order, and the main group
                // last: groups Main, A, B give B, A, Main.
                log.Reverse();
                return string.Join(Environment.NewLine, log.ToArray());
            }
            // Returned whenever logging is not configured or Pef logging is off, so nothing is
            // collected from the groups.
            return "Logging is disabled. To see the log, enable logging.";
        }
        #endregion
        #endregion
        #region Stuff
        /// <summary>
        /// _wantCancelAll is static and _wantFinish is per instance; with a single instance both
        /// act as process-wide flags.
        /// </summary>
        private static long _wantCancelAll;
        private long _wantFinish;
        /// <summary>
        /// Set this value to true during application shut down, to honor remaining items from all queues, but to not accept new items anymore.
        /// </summary>
        public static bool WantCancelAllForShutDown
        {
            // The getter is private, so outside code can raise or clear this flag but cannot read
            // it.
            private get
            {
                return Interlocked.Read(ref _wantCancelAll) == 1;
            }
            set
            {
                Interlocked.Exchange(ref _wantCancelAll, value ? 1 : 0);
            }
        }
        /// <summary>
        /// Set this value to signal a stop of the thread. Thread will then stop when current item is being processed.
        /// </summary>
        public bool WantShutDown
        {
            get { return Interlocked.Read(ref _wantFinish) != 0; }
            // The private setter is used by Finish to raise the flag; pool creation and doShutDown
            // clear it again.
            private set { Interlocked.Exchange(ref _wantFinish, value ? 1 : 0); }
        }
        #endregion
        #region Thread pool
        /// <summary>
        /// Singleton instance of the thread pool. Get's created on demand.
        /// </summary>
        internal SmartThreadPool ThreadPool
        {
            get
            {
                lock (_thisLock)
                {
                    // Creation happens under _thisLock, so concurrent first callers share a single
                    // pool.
                    if (_threadPool == null)
                    {
                        LogAndTraceHelper.LogInfo("Creating new thread pool instance.");
                        // Start settings with the counter instance name. The state flags are reset here so that a pool
                        // created after a shutdown accepts work again.
                        var info = new STPStartInfo() // http://www.codeproject.com/Articles/7933/Smart-Thread-Pool
                        {
                            PerformanceCounterInstanceName = performanceCounterInstanceName
                        };
                        _threadPool = new SmartThreadPool(info);
                        // Because creation clears WantCancelAllForShutDown, setting it from
                        // outside before the pool exists has no lasting effect.
                        WasStpInitialized = true;
                        WantShutDown = false;
                        WantCancelAllForShutDown = false;
                        _threadPool.Start();
                    }
                    return _threadPool;
                }
            }
        }
        /// <summary>
        /// Guards _threadPool, main group creation and OtherWorkItemGroups.
        /// </summary>
        private readonly Lock _thisLock = new Lock();
        private SmartThreadPool _threadPool;
        /// <summary>
        /// Sonstige Arbeitseinheitsgruppen im STP
        /// </summary>
        public ThreadPoolWorkItemGroupCollection OtherWorkItemGroups { get; }
        public ThreadPoolWorkItemGroupCollection AllWorkItemGroups
        {
            get
            {
                // A clone with the main group inserted at index 0, so changes to the returned
                // collection do not reach OtherWorkItemGroups.
                var twogg = OtherWorkItemGroups.Clone();
                twogg.Insert(0, MainWorkItemGroup);
                return twogg;
            }
        }
        #endregion
        public ThreadPoolWorkItemGroup MainWorkItemGroup
        {
            get
            {
                // Double-checked locking: the fast path skips the lock once the group exists. When
                // the state check fails, null is returned and nothing is cached, so a call after
                // initialization tries again.
                if (_mainThreadPoolGroup == null)
                {
                    lock (_thisLock)
                        if (_mainThreadPoolGroup == null)
                            if (!WantShutDown && !WantCancelAllForShutDown && WasStpInitialized)
                                return _mainThreadPoolGroup = new ThreadPoolWorkItemGroup(true, this, "Main thread pool group");
                            else
                            {
                                LogAndTraceHelper.LogInfo("[ZP-STP] Cannot create main thread pool group, because STP not in the correct state.");
                                return null;
                            }
                }
                return _mainThreadPoolGroup;
            }
        }
        /// <summary>
        /// Queues in NotQueued mode at normal priority and returns the parameters object that
        /// carries postExecute, so the caller keeps a handle on the item.
        /// </summary>
        public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description, ThreadQueueWorkItemCallback callback, ThreadQueuePostExecuteCallback postExecute)
        {
            var prm = new ThreadQueueWorkItemCallbackParameters
            {
                PostExecute = postExecute
            };
            QueueWorkItem(description, AsynchronousMode.NotQueued, callback, prm, ThreadQueueWorkItemPriority.Normal);
            return prm;
        }
        public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description, ThreadQueueWorkItemCallback callback)
        {
            // When CanEnqueueWorkItems is false this throws; the overloads using "?." return null
            // if the main group cannot be had.
            if (CanEnqueueWorkItems)
                return MainWorkItemGroup?.QueueWorkItem(description, callback);
            else
                throw new ThreadPoolNotInitializedException();
        }
        public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description, AsynchronousMode asynchronousMode, ThreadQueueWorkItemCallback callback)
        {
            if (CanEnqueueWorkItems)
                return MainWorkItemGroup?.QueueWorkItem(description, asynchronousMode, callback, null, ThreadQueueWorkItemPriority.Normal);
            else
                throw new ThreadPoolNotInitializedException();
        }
        public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemPriority priority)
        {
            if (CanEnqueueWorkItems)
                return MainWorkItemGroup.QueueWorkItem(description, callback, priority);
            else
                throw new ThreadPoolNotInitializedException();
        }
        public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description, AsynchronousMode asynchronousMode, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters parameters, ThreadQueueWorkItemPriority priority = ThreadQueueWorkItemPriority.Normal)
        {
            if (CanEnqueueWorkItems)
                return MainWorkItemGroup?.QueueWorkItem(description, asynchronousMode, callback, parameters, priority);
            else
                throw new ThreadPoolNotInitializedException();
        }
        public ThreadQueueWorkItemCallbackParameters QueueWorkItem(string description, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters parameters, ThreadQueueWorkItemPriority priority = ThreadQueueWorkItemPriority.Normal)
        {
            if (CanEnqueueWorkItems)
                return MainWorkItemGroup.QueueWorkItem(description, callback, parameters, priority);
            else
                throw new ThreadPoolNotInitializedException();
        }
        /// <summary>
        /// Goes through ThreadPool and so creates a pool if none exists; TryWaitForIdle does not.
        /// </summary>
        public bool WaitForIdle(TimeSpan span)
        {
            return ThreadPool.WaitForIdle(span);
        }
        public bool TryWaitForIdle(TimeSpan span)
        {
            SmartThreadPool stp = null!;
            lock (_thisLock)
            {
                stp = _threadPool;

            }
            // Waits outside the lock, so queueing and shutdown are not blocked during the wait;
            // with no pool the result is true at once.
            return stp == null || stp.WaitForIdle(span);
        }
        /// <summary>
		/// Waits for the thread pool to finish all items.
		/// </summary>
		/// <param name="waitInfo">Information about how the thread pool should wait, and most importantly when to stop waiting.</param>
        public void WaitForFinished(WaitFinishedInfo waitInfo)
        {
            LogAndTraceHelper.LogInfo("[ZP-STP] Waiting for thread pool to finish all items.");
            // Dump waiting info
            LogAndTraceHelper.LogInfo("[ZP-STP] Wait info:");
            LogAndTraceHelper.LogInfo(waitInfo?.Dump("[ZP-STP]     ") ?? string.Empty);
            // Reads the field without the lock; when no pool exists, nothing is waited for and the
            // success message is still logged.
            if (_threadPool != null)
            {
                if (waitInfo == null || waitInfo.WaitMode != WaitFinishedMode.None)
                {
                    // With a null waitInfo or no Cancel object, any mode other than None waits for
                    // the whole pool without limit; for example MainGroup with Cancel null still
                    // waits until the entire pool is idle.
                    if (waitInfo?.Cancel == null)
                        _threadPool.WaitForIdle();
                    else
                    {
                        switch (waitInfo.WaitMode)
                        {
                            case WaitFinishedMode.None:
                                break;
                            case WaitFinishedMode.All:
                                // Waits in slices of WaitLoopDelay and checks for cancellation
                                // between them; on cancel the pool is shut down with that delay
                                // and OperationCanceledException is thrown. The loop also ends if
                                // another thread drops the pool.
                                while (_threadPool != null && !_threadPool.WaitForIdle(waitInfo.WaitLoopDelay))
                                {
                                    if (AsynchronousCancelHelper.Check(waitInfo.Cancel))
                                    {
                                        doShutDown(waitInfo.WaitLoopDelay);
                                        AsynchronousCancelHelper.ThrowCancel();
                                    }
                                }
                                break;
                            case WaitFinishedMode.MainGroup:
                                // Both group modes hand the same waitInfo to each group's own
                                // WaitForFinished; unknown group names are skipped, and a null
                                // GroupNames waits for nothing.
                                _mainThreadPoolGroup?.WaitForFinished(waitInfo);
                                break;
                            case WaitFinishedMode.CertainGroups:
                                {
                                    string[] names = waitInfo.GroupNames;
                                    if (names != null)
                                        names.ForEach(name =>
                                        {
                                            if (OtherWorkItemGroups.HasGroup(name))
                                                OtherWorkItemGroups[name].WaitForFinished(waitInfo);
                                        });
                                }
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            LogAndTraceHelper.LogInfo("[ZP-STP] Successfully waited for thread pool to finish all items.");
        }
        /// <summary>
        /// Finishes the threadpool ordering all worker threads to terminate after processing their current item.
        /// All queued items are processed until the queue is empty. Call <see cref="WaitForFinished"/> to wait until
        /// the work is done.
        /// </summary>
        public void Finish(WaitFinishedInfo waitInfo)
        {
            // Does nothing when no pool exists. The flags are raised before waiting so that
            // queueing, group creation and main group creation are all refused while the queue
            // drains.
            if (_threadPool != null)
            {
                WantShutDown = true;
                WantCancelAllForShutDown = true;
                // Queued items are waited for first; the shutdown then resets the flags and
                // drops the pool.
                WaitForFinished(waitInfo);
                // TimeSpan.Zero selects the parameterless Shutdown. If the wait was cancelled,
                // doShutDown has already run inside WaitForFinished and the exception skips this
                // line.
                doShutDown(TimeSpan.Zero);
            }
        }
        private void doShutDown(TimeSpan delay)
        {
            LogAndTraceHelper.LogInfo("[ZP-STP] Shutting down thread pool…");
            lock (_thisLock)
            {
                // Every group is cancelled before the pool is shut down, and all of it happens
                // under the lock so no new group or pool can appear in between.
                _mainThreadPoolGroup?.CancelAll(true);
                foreach (var twob in OtherWorkItemGroups)
                    twob.CancelAll(true);
                // Only a positive delay is passed to Shutdown(TimeSpan); zero or a negative value
                // uses the parameterless overload.
                if (delay > TimeSpan.Zero)
                    _threadPool.Shutdown(delay);
                else
                    _threadPool.Shutdown();
                // After this reset, the next ThreadPool access builds a new pool and main group;
                // groups from the old pool are gone and must be created again through
                // CreateWorkItemGroup.
                _threadPool = null;
                WasStpInitialized = false;
                WantShutDown = false;
                WantCancelAllForShutDown = false;
                _mainThreadPoolGroup = null;
                OtherWorkItemGroups.Clear();
            }
            LogAndTraceHelper.LogInfo("[ZP-STP] ...Successfully shut down thread pool.");
        }
        #region Helper
        /// <summary>
        /// An existing parameters object is returned unchanged, a post-execute delegate is wrapped,
        /// and null gives null; any other type fails at the cast with InvalidCastException.
        /// </summary>
        public static ThreadQueueWorkItemCallbackParameters MakePostExecuteCallback(object postExecuteCallback)
        {
            if (postExecuteCallback is ThreadQueueWorkItemCallbackParameters prm)
                return prm;
            else if (postExecuteCallback != null)
                return new ThreadQueueWorkItemCallbackParameters()
                {
                    PostExecute = (ThreadQueuePostExecuteCallback)postExecuteCallback,
                };
            else
                return null;
        }
        #endregion
        #region Implementing IThreadPool
        /// <summary>
        /// Both interface implementations queue on the main group, pass null as the WaitCallback
        /// state, and throw ThreadPoolNotInitializedException whenever QueueWorkItem would.
        /// </summary>
        void IThreadPool.QueueUserWorkItem(string description, WaitCallback waitCallback)
        {
            QueueWorkItem(description, (p) =>
            {
                waitCallback(null);
            });
        }
        void ISimpleThreadPool.QueueUserWorkItem(string description, WaitCallback waitCallback)
        {
            QueueWorkItem(description, (p) =>
            {
                waitCallback(null);
            });
        }
        #endregion
        #region Exception notification
        public void NotifyAboutException(Exception x)
        {
            // With no environment set through SetEnvironment, the exception is dropped without
            // notice.
            _environment?.NotifyAboutException(x);
        }
        #endregion
    }
    /// <summary>
    /// Snapshot filled by StatusInformation; each counter figure is -1 when its performance counter
    /// could not be opened.
    /// </summary>
    public sealed class ThreadPoolManagerStatusInformation
    {
        public int NumberOfActiveThreads { get; set; }
        public int NumberOfThreadsInUse { get; set; }
        public int NumberOfQueuedWorkItems { get; set; }
        public int NumberOfCompletedWorkItems { get; set; }
        public int NumberOfWorkItemsGroups { get; set; }
        public string QueueEntryNames { get; set; }
        public string QueueEntryLog { get; set; }
    }
}
