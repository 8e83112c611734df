/*
 * Runs queued jobs one at a time on a single BackgroundWorker. RunWorkerAsync appends a job, by
 * default asks the running job to cancel, and tries to start the next one, which happens only when
 * the worker is idle and no current item is set. The completion handler clears the current item,
 * fires the job's callbacks, reports errors, starts the next queued job and finally runs any
 * action left by CancelAsync. The current item, the progress exception and the cancel action are
 * shared between the public methods and the worker's event handlers without locking.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.ThreadPooling;

namespace NorvoFen.RuntimeBase.BackgroundThreading
{
    public class QueuingBackgroundWorkerController
    {
        private readonly IThreadPoolEnvironment _threadPoolEnvironment;

        public QueuingBackgroundWorkerController( IThreadPoolEnvironment threadPoolEnvironment )
        {
            _threadPoolEnvironment = threadPoolEnvironment;

            // Jobs receive the worker itself and may call ReportProgress or watch
            // CancellationPending; without these flags, ReportProgress and CancelAsync on the
            // worker would throw.
            _bw.WorkerReportsProgress = true;
            _bw.WorkerSupportsCancellation = true;
            _bw.DoWork += bw_DoWork;
            _bw.ProgressChanged += bw_ProgressChanged;
            _bw.RunWorkerCompleted += bw_RunWorkerCompleted;
        }

        private readonly BackgroundWorker _bw = new BackgroundWorker();

        private readonly Queue<QueueItem> _queue = new Queue<QueueItem>();

        /// <summary>
        /// Job whose DoWork is running or whose completion is pending; null lets processNextInQueue
        /// start another.
        /// </summary>
        private QueueItem? _currentQueueItem;

        private Action? _finishedCancelAction;

        /// <summary>
        /// Exception thrown by a progress callback; it replaces the worker's own error when the job
        /// completes, then is reset.
        /// </summary>
        private Exception? _currentException;

        private void bw_DoWork( object? sender, DoWorkEventArgs e )
        {
            _currentQueueItem?.CallDoWork( _bw, e );
        }

        private void bw_ProgressChanged( object? sender, ProgressChangedEventArgs e )
        {
            var currentQueueItem = _currentQueueItem;

            if ( currentQueueItem != null )
            {
                try
                {
                    currentQueueItem.CallProgressChanged( _bw, e );
                }
                catch ( Exception ex )
                {
                    LogAndTraceHelper.LogInfo( ex, "Fehler während des ProgressChanged-Ereignis im Queueing-Background-Worker." );
                    // The failure is kept rather than rethrown, and cancellation is requested, so
                    // the job ends and is reported through the error callbacks.
                    _currentException = ex;
                    ( sender as BackgroundWorker )?.CancelAsync();
                }
            }
        }

        private void bw_RunWorkerCompleted( object? sender, RunWorkerCompletedEventArgs e )
        {
            // Built before the fields are reset because it needs the stored progress exception;
            // when one is present, HasError is true even if DoWork finished normally.
            var extEvents = new ExtendedRunWorkerCompletedEventArgs( e, _currentException );
            _currentException = null;

            var currentQueueItem = _currentQueueItem;
            _currentQueueItem = null;

            if ( currentQueueItem != null )
            {
                currentQueueItem.CallRunWorkerCompleted( _bw, extEvents );

                // Error is tested before Cancelled. An OperationCanceledException counts as
                // cancelled, not as an error, so that job reaches the cancelled callback. The
                // general RunWorkerCompleted callback above always runs first.
                if ( extEvents.HasError )
                {
                    currentQueueItem.CallRunWorkerCompletedError( _bw, extEvents );
                }
                else if ( extEvents.Cancelled )
                {
                    currentQueueItem.CallRunWorkerCompletedCancelled( _bw, extEvents );
                }
                else
                {
                    currentQueueItem.CallRunWorkerCompletedSuccess( _bw, extEvents );
                }
            }

            if ( extEvents.HasError )
            {
                var error = extEvents.Error;
                LogAndTraceHelper.LogInfo( error, "Fehler während der Verarbeitung im Queueing-Background-Worker." );
                // Without an environment the error is raised from this handler, which leaves it
                // before the next job is started and before any cancel action runs.
                if ( _threadPoolEnvironment == null )
                {
                    if ( error == null )
                    {
                        throw new ZpRuntimeBaseException( "Fehler während der Verarbeitung." );

                    }
                    else
                    {
                        throw new ZpRuntimeBaseException( "Fehler während der Verarbeitung.", error );

                    }
                }
                _threadPoolEnvironment.NotifyAboutException( error );
            }

            // With _currentQueueItem cleared above, the next queued job can start from here.
            processNextInQueue();

            if ( _finishedCancelAction != null )
            {
                // Cleared before it is invoked, so a CancelAsync made inside the action can leave
                // a new one.
                var action = _finishedCancelAction;
                _finishedCancelAction = null;
                action();
            }
        }

        public bool IsBusy => _bw.IsBusy;

        public bool CancellationPending => _bw.CancellationPending;

        public void RunWorkerAsync( DoWorkDelegate doWork, ProgressChangedDelegate progressChanged, RunWorkerCompletedDelegate runWorkerCompletedSuccess, 
            RunWorkerCompletedDelegate runWorkerCompletedError, RunWorkerCompletedDelegate runWorkerCompletedCancelled, 
            RunWorkerCompletedDelegate runWorkerCompleted,  object? userState = null, bool cancelCurrent = true )
        {
            _queue.Enqueue( new QueueItem { DoWork = doWork, ProgressChanged = progressChanged, RunWorkerCompletedSuccess = runWorkerCompletedSuccess, RunWorkerCompletedError = runWorkerCompletedError, RunWorkerCompletedCancelled = runWorkerCompletedCancelled, RunWorkerCompleted = runWorkerCompleted, UserState = userState } );

            // CancelAsync only sets CancellationPending, so the new job waits in the queue until
            // the running DoWork returns. Example: A runs and B is added; A sees the flag and
            // stops; A's cancelled callbacks fire; then the completion handler starts B.
            if ( cancelCurrent )
            {
                _bw.CancelAsync();
            }

            processNextInQueue();
        }

        private void processNextInQueue()
        {
            if ( !_bw.IsBusy && _currentQueueItem == null && _queue.Count > 0 )
            {
                _currentQueueItem = _queue.Dequeue();
                _bw.RunWorkerAsync( _currentQueueItem.UserState );
            }
        }

        public Cancelable GetCancelable()
        {
            return _bw.ToCancelable();
        }

        public void CancelAsync( Action? finishedCancelAction = null )
        {
            // A second call while a cancellation is pending neither clears the jobs queued since
            // then nor records its action.
            if ( CancellationPending )
            {
                // Nothing to do
            }
            else
            {
                // Queued jobs are discarded without their callbacks. While a job runs, the action is
                // invoked from the completion handler; when idle it runs at once.
                _queue.Clear();
                if ( !_bw.IsBusy )
                {
                    finishedCancelAction?.Invoke();
                    return;
                }
                _finishedCancelAction = finishedCancelAction;
                _bw.CancelAsync();
            }
        }
    }
}
