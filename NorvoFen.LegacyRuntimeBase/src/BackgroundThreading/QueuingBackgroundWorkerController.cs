/*
 * Runs queued pieces of background work one at a time on a single BackgroundWorker, routing its
 * DoWork, progress and completion events to the delegates of the item in progress. RunWorkerAsync
 * adds an item, asks the running item to cancel, and starts the next item if the worker is idle.
 * Each completion dispatches the item's callbacks, reports any error and then starts the next
 * queued item. CancelAllAsync drops the queue and sets a flag that nothing here clears, so no
 * later item starts. An exception thrown by a progress callback cancels the worker and is reported
 * as the item's error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.AppHost;

namespace NorvoFen.LegacyRuntimeBase.BackgroundThreading
{
    /// <summary>
    /// Holds one queued request; each Call method skips its delegate when it is null, so any
    /// callback may be left out.
    /// </summary>
    internal class QueueItem
    {
        public DoWorkDelegate DoWork { get; set; }
        public ProgressChangedDelegate ProgressChanged { get; set; }
        public RunWorkerCompletedDelegate RunWorkerCompletedSuccess { get; set; }
        public RunWorkerCompletedDelegate RunWorkerCompletedError { get; set; }
        public RunWorkerCompletedDelegate RunWorkerCompletedCancelled { get; set; }
        public RunWorkerCompletedDelegate RunWorkerCompleted { get; set; }
        public object UserState { get; set; }

        public void CallDoWork(BackgroundWorker bw, DoWorkEventArgs e)
        {
            if (DoWork != null)
                DoWork(bw, e);
        }

        public void CallProgressChanged(BackgroundWorker bw, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged(bw, e);
        }

        public void CallRunWorkerCompletedSuccess(BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e)
        {
            if (RunWorkerCompletedSuccess != null)
                RunWorkerCompletedSuccess(bw, e);
        }

        public void CallRunWorkerCompletedError(BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e)
        {
            if (RunWorkerCompletedError != null)
                RunWorkerCompletedError(bw, e);
        }

        public void CallRunWorkerCompletedCancelled(BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e)
        {
            if (RunWorkerCompletedCancelled != null)
                RunWorkerCompletedCancelled(bw, e);
        }

        public void CallRunWorkerCompleted(BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e)
        {
            if (RunWorkerCompleted != null)
                RunWorkerCompleted(bw, e);
        }
    }


    public class QueuingBackgroundWorkerController
    {
        #region Private Fields
        private readonly IExceptionNotify _exceptionNotify;
        readonly BackgroundWorker _bw = new BackgroundWorker();

        readonly Queue<QueueItem> _queue = new Queue<QueueItem>();

        /// <summary>
        /// Set by CancelAllAsync and never reset here; while it is true, processNextInQueue starts
        /// nothing.
        /// </summary>
        bool _wantCancel;

        QueueItem _currentQueueItem;
        Action _finishedCancelAction;

        /// <summary>
        /// Holds an exception thrown by a progress callback; the completion handler passes it to
        /// the completion args as their error and then clears it.
        /// </summary>
        Exception _currentException = null;
        #endregion

        #region Properties
        public bool IsBusy
        {
            get { return _bw.IsBusy; }
        }

        private bool cancellationPending
        {
            get
            {
                return _wantCancel || _bw.CancellationPending;
            }
        }
        #endregion

        #region Constructor
        public QueuingBackgroundWorkerController(IExceptionNotify exceptionNotify)
        {
            _exceptionNotify = exceptionNotify;
            _bw.WorkerReportsProgress = true;
            _bw.WorkerSupportsCancellation = true;
            _bw.DoWork += bw_DoWork;
            _bw.ProgressChanged += bw_ProgressChanged;
            _bw.RunWorkerCompleted += bw_RunWorkerCompleted;
        }
        #endregion

        #region Events / Event Handlers
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            var qi = _currentQueueItem;

            if (qi != null)
                qi.CallDoWork(_bw, e);
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var qi = _currentQueueItem;

            if (qi != null)
            {
                try
                {
                    qi.CallProgressChanged(_bw, e);
                }
                catch (Exception catchedEx)
                {
                    // The exception is kept rather than rethrown and the worker is asked to
                    // cancel, so completion reports it as the error instead of a plain
                    // cancellation, unless it is an OperationCanceledException, which the args
                    // count as cancellation.
                    _currentException = catchedEx;
                    BackgroundWorker tmpSender = (BackgroundWorker)sender;
                    tmpSender.CancelAsync();
                }
            }
        }

        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var eArgs = new ExtendedRunWorkerCompletedEventArgs(e, _currentException);
            _currentException = null;
            var qi = _currentQueueItem;
            // Cleared before the callbacks run so that processNextInQueue below sees no current
            // item.
            _currentQueueItem = null;

            if (qi != null)
            {
                qi.CallRunWorkerCompleted(_bw, eArgs);
                // RunWorkerCompleted always runs first, then exactly one of the error, cancelled
                // or success callbacks; an error takes precedence over cancellation.
                if (eArgs.HasError)
                    qi.CallRunWorkerCompletedError(_bw, eArgs);
                else if (eArgs.Cancelled)
                    qi.CallRunWorkerCompletedCancelled(_bw, eArgs);
                else
                    qi.CallRunWorkerCompletedSuccess(_bw, eArgs);
            }

            if (eArgs.HasError)
            {
                // Without a notifier the error is thrown from this handler, and the rest of it,
                // including starting the next item, does not run.
                if (_exceptionNotify == null)
                    throw new Exception("Fehler während der Verarbeitung.", eArgs.Error);
                else
                    _exceptionNotify.NotifyAboutException(eArgs.Error, null);
            }

            processNextInQueue();

            // The pending CancelAllAsync action is cleared before it is called, so it runs only
            // once.
            if (_finishedCancelAction != null)
            {
                var tmpAction = _finishedCancelAction;
                _finishedCancelAction = null;

                tmpAction();
            }

            if (_wantCancel)
                Trace.TraceInformation("Queuing Background Worker with global cancel ended.");
        }
        #endregion

        public void RunWorkerAsync(
            DoWorkDelegate doWork, 
            ProgressChangedDelegate progressChanged,
            RunWorkerCompletedDelegate runWorkerCompletedSuccess,
            RunWorkerCompletedDelegate runWorkerCompletedError,
            RunWorkerCompletedDelegate runWorkerCompletedCancelled,
            RunWorkerCompletedDelegate runWorkerCompleted,
            object userState = null)
        {
            _queue.Enqueue(new QueueItem()
            {   
                DoWork = doWork,
                ProgressChanged = progressChanged,
                RunWorkerCompletedSuccess = runWorkerCompletedSuccess,
                RunWorkerCompletedError = runWorkerCompletedError,
                RunWorkerCompletedCancelled = runWorkerCompletedCancelled,
                RunWorkerCompleted = runWorkerCompleted,
                UserState = userState
            });

            // A new request cancels whatever item is running; items already waiting stay queued
            // and run in order.
            _bw.CancelAsync();
            processNextInQueue();
        }

        private void processNextInQueue()
        {
            // Called after each enqueue and each completion; requiring an idle worker and no
            // current item keeps at most one item running at a time.
            if (false == _wantCancel && false == _bw.IsBusy && _currentQueueItem == null && _queue.Count > 0)
            {
                _currentQueueItem = _queue.Dequeue();
                _bw.RunWorkerAsync();             
            }
        }

        public void CancelAllAsync(Action finishedCancelAction = null)
        {
            // Calls made while a cancel is already pending, whether from this method or from the
            // worker, are ignored together with their action.
            if (false == cancellationPending)
            {
                _queue.Clear();
                _finishedCancelAction = finishedCancelAction;
                _wantCancel = true;
                _bw.CancelAsync();
                // With nothing running, no completion event will come, so the action runs at once;
                // otherwise the completion handler calls it.
                if (false == _bw.IsBusy && _finishedCancelAction != null)
                {
                    _finishedCancelAction = null;
                    finishedCancelAction();
                }
            }
        }
    }
}
