/*
 * Runs callbacks either on the calling thread or through one lazily created SmartThreadPool and
 * its work-items group. When work is queued during a web request, the application host is carried
 * onto the worker thread. Queuing and WaitForIdle reach the pool through lazy getters guarded by
 * one lock object, so the pool is built on first use. Results of queued items are kept and pruned
 * at most every 120 seconds, and the first stored exception is rethrown to whoever queues next.
 * Finish waits until idle, shuts the pool down and clears the pool field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using Amib.Threading;
using Zeta.EnterpriseLibrary.Logging;
using Zeta.EnterpriseLibrary.Windows.Sorting;
using NorvoFen.RuntimeBase.Code.AppHost;

namespace NorvoFen.RuntimeBase.Code.ThreadPooling
{
	public class ThreadPoolManager
	{
		private readonly Host _host;
		/// <summary>
		/// Guards lazy creation of the pool, the group and the result list, and the pruning pass;
		/// the nested getters take it again on the same thread, which Monitor allows.
		/// </summary>
		private readonly object _thisLock = new object();
        /// <summary>
        /// Static, so every manager in the process reports under the same counter instance name.
        /// </summary>
        private static string _performanceCounterInstanceName;

		private SmartThreadPool _threadPool;
		private IWorkItemsGroup _mainThreadPoolGroup;
		/// <summary>
		/// Starts at MinValue, so the first access of the result list always runs a pruning pass.
		/// </summary>
		private DateTime _lastTimeQueuedWorkItemsChecked = DateTime.MinValue;
		/// <summary>
		/// Results of items queued in parallel mode, kept until a pruning pass finds them completed
		/// or canceled.
		/// </summary>
		private List<IWorkItemResult> _queuedWorkItems;

		public ThreadPoolManager(Host host)
		{
			this._host = host;
		}

		public void QueueWorkItem(ThreadQueueWorkItemCallback callback)
		{
			QueueWorkItem(AsynchronousMode.Parallel, callback, null);
		}

		public void QueueWorkItem(AsynchronousMode asynchronousMode, ThreadQueueWorkItemCallback callback)
		{
			QueueWorkItem(asynchronousMode, callback, null);
		}

		public void QueueWorkItem(ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters parameters)
		{
			QueueWorkItem(AsynchronousMode.Parallel, callback, parameters);
		}

		public void QueueWorkItem(
			AsynchronousMode asynchronousMode, ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters parameters)
		{
			// HttpContext.Current is read here on the queuing thread, and only whether it was
			// present is kept for the worker.
			InternalThreadQueueWorkItemCallbackParameters internalParameters =
				new InternalThreadQueueWorkItemCallbackParameters(this._host, HttpContext.Current, callback, parameters);

			switch (asynchronousMode)
			{
				case AsynchronousMode.Parallel:
					lock (this._thisLock)
					{
						// The queuedWorkItems getter runs before the new item is queued, so if its
						// pruning pass rethrows an earlier failure, this item is not queued and
						// the exception reaches this caller.
						this.queuedWorkItems.Add(this.mainThreadPoolGroup.QueueWorkItem(new WorkItemCallback(workItemCallbackWrapper), internalParameters));
					}
					break;
				// Runs on the caller's thread; the wrapper reports any exception and then rethrows
				// it to this caller.
				case AsynchronousMode.Serial:
					workItemCallbackWrapper(internalParameters);
					break;
				default:
					throw new ArgumentOutOfRangeException("asynchronousMode");
			}
		}

		/// <summary>
		/// Goes through the lazy getter, so calling this before anything was queued creates the
		/// pool.
		/// </summary>
		public bool WaitForIdle(TimeSpan span)
		{
			return this.threadPool.WaitForIdle(span);
		}

		/// <summary>
		/// Unlike WaitForIdle, this does nothing if no pool exists yet and waits without a timeout.
		/// </summary>
		public void WaitForFinished()
		{
			if (this._threadPool != null)
			{         
				LogCentral.Current.LogInfo("Waiting for thread pool to finish all items...");
				this._threadPool.WaitForIdle();
				LogCentral.Current.LogInfo("...Successfully waited for thread pool to finish all items.");
			}
		}

		internal void Finish()
		{
			if (this._threadPool != null)
			{
				this.WaitForFinished();

				LogCentral.Current.LogInfo("Shutting down thread pool...");
				this._threadPool.Shutdown();
				LogCentral.Current.LogInfo("...Successfully shut down thread pool.");

				this._threadPool = null;
			}
		}

		public Host Host
		{
			get
			{
				return this._host;
			}
		}

		public bool IsIdle
		{
			get
			{
				lock (this._thisLock)
				{
					if (this._threadPool == null)
						return true;
					// A zero timeout makes this a non-blocking check of whether the pool is idle
					// now; the null test above keeps the check from creating a pool.
					return this.threadPool.WaitForIdle(0);
				}
			}
		}

		/// <summary>
		/// Creates four read-only counters of the SmartThreadPool category under the shared
		/// instance name on every call; it does not create the pool.
		/// </summary>
		public ThreadPoolManagerStatusInformation StatusInformation
		{
			get
			{
				lock (this._thisLock)
				{
                    PerformanceCounter activeThreads = new PerformanceCounter("SmartThreadPool", "Active threads", performanceCounterInstanceName, true);
                    PerformanceCounter inUseThreads = new PerformanceCounter("SmartThreadPool", "In use threads", performanceCounterInstanceName, true);
                    PerformanceCounter workItemsInQueue = new PerformanceCounter("SmartThreadPool", "Work Items in queue", performanceCounterInstanceName, true);
                    PerformanceCounter workItemsProcessed = new PerformanceCounter("SmartThreadPool", "Work Items processed", performanceCounterInstanceName, true);

					var statusInfo = new ThreadPoolManagerStatusInformation
					                 	{
					                 		NumberOfActiveThreads = (int)activeThreads.NextValue(),
					                 		NumberOfThreadsInUse = (int)inUseThreads.NextValue(),
					                 		NumberOfQueuedWorkItems = (int)workItemsInQueue.NextValue(),
					                 		NumberOfCompletedWorkItems = (int) workItemsProcessed.NextValue()
					                 	};

					return statusInfo;
				}
			}
		}

		private static string performanceCounterInstanceName
		{
			get
			{
				if (_performanceCounterInstanceName == null)
				{
					// A new GUID keeps the instance name apart from those of other pools, and it
					// is made once and then reused.
					_performanceCounterInstanceName = string.Format("NorvoFen thread pool {0}", Guid.NewGuid());
				}
				return _performanceCounterInstanceName;
			}
		}

		private SmartThreadPool threadPool
		{
			get
			{
				lock (this._thisLock)
				{
					if (this._threadPool == null)
					{
						// http://www.codeproject.com/useritems/SmartThreadPool.asp
						STPStartInfo startInfo = new STPStartInfo
						{
							PerformanceCounterInstanceName = performanceCounterInstanceName
						};

						// Starting the pool with the shared instance name ties its counters to the
						// name StatusInformation reads.
						this._threadPool = new SmartThreadPool(startInfo);
					}

					return this._threadPool;
				}
			}
		}

		private IWorkItemsGroup mainThreadPoolGroup
		{
			get
			{
				lock (this._thisLock)
				{
					if (this._mainThreadPoolGroup == null)
					{
						WIGStartInfo startInfo = new WIGStartInfo();
						// A concurrency of 1 lets this group run only one of its items at a time,
						// so parallel-mode items run one after another, off the caller's thread.
						this._mainThreadPoolGroup = this.threadPool.CreateWorkItemsGroup(1, startInfo);
					}

					return this._mainThreadPoolGroup;
				}
			}
		}

		private IList<IWorkItemResult> queuedWorkItems
		{
			get
			{
				lock (this._thisLock)
				{
					if (this._queuedWorkItems == null)
					{
						this._queuedWorkItems = new List<IWorkItemResult>();
					}

					// Each access may run a pruning pass, which can throw a stored work-item
					// exception.
					this.checkProcessQueuedWorkItems();

					return this._queuedWorkItems;
				}
			}
		}

		/// <summary>
		/// Runs every callback in both modes. It sets the host when the work was queued from a web
		/// request, clears it again in the finally block, and on failure reports the exception
		/// through Host.Current before rethrowing.
		/// </summary>
		private static object workItemCallbackWrapper(object state)
		{
			InternalThreadQueueWorkItemCallbackParameters internalParameters = null;
			try
			{
				internalParameters = (InternalThreadQueueWorkItemCallbackParameters)state;

				internalParameters.CheckApplyHostToCurrentThread();

				try
				{
					internalParameters.RealCallback(internalParameters.RealParameters);
				}
				finally
				{
					internalParameters.CheckRemoveHostFromCurrentThread();
				}

				return null;
			}
			catch (Exception ex)
			{
				// Reports through Host.Current, which relies on the host being applied again here
				// when the work was queued from a web request.
				if (internalParameters != null)
					internalParameters.CheckApplyHostToCurrentThread();
				try
				{
					Host.Current.NotifyAboutException(ex);
				}
				finally
				{
					if (internalParameters != null)
						internalParameters.CheckRemoveHostFromCurrentThread();
				}

				// A bare throw keeps the stack trace; in parallel mode the exception ends up on
				// the work item result, where the pruning pass reads it.
				throw;
			}
		}

		/// <summary>
		/// Example: with accesses at 60 s and then 130 s after the last pass, the 60 s access skips
		/// pruning, while the 130 s access removes finished items and rethrows the first exception
		/// met in list order.
		/// </summary>
		private void checkProcessQueuedWorkItems()
		{
			lock (this._thisLock)
			{
				if (this._queuedWorkItems != null)
				{
					TimeSpan spanSinceLastCheck = DateTime.Now - this._lastTimeQueuedWorkItemsChecked;

					if (spanSinceLastCheck.TotalSeconds > 120)
					{
						this._lastTimeQueuedWorkItemsChecked = DateTime.Now;

						List<IWorkItemResult> itemsToRemove = new List<IWorkItemResult>();
						IWorkItemResult firstException = null;

						foreach (IWorkItemResult workItemResult in this._queuedWorkItems)
						{
							if (workItemResult.IsCanceled || workItemResult.IsCompleted)
							{
								itemsToRemove.Add(workItemResult);
							}

							// Checked for every item, finished or not, so the exception of an item
							// being removed is still found; only the first in list order is
							// rethrown, and the others leave with their removed items.
							if (workItemResult.Exception != null && firstException == null)
							{
								firstException = workItemResult;
							}
						}

						foreach (IWorkItemResult itemToRemove in itemsToRemove)
						{
							this._queuedWorkItems.Remove(itemToRemove);
						}

						if (firstException != null)
						{
							// Hier sind ggf. Fehler im Parallel Run der WorkItems aufgetreten.

							string exceptionRaiseMsg = string.Format("About to throw exception from thread pool work item with state '{0}'.",
							                                         firstException.State);

							LogCentral.Current.LogError(exceptionRaiseMsg, firstException.Exception as Exception);

							Exception ex = firstException.Exception as Exception;
							if (ex != null)
							{
								// Thrown out of the lock and the queuedWorkItems getter; the item
								// was already removed above, so the same exception is thrown only
								// once.
								throw ex;
							}
							
						}
					}
				}
			}
		}

		/// <summary>
		/// Wraps the caller's callback and parameters together with the host and a flag for whether
		/// queuing happened during a web request.
		/// </summary>
		private class InternalThreadQueueWorkItemCallbackParameters
		{
			private readonly Host _host;
			private readonly bool _isWebEnvironment;
			private readonly ThreadQueueWorkItemCallbackParameters _realParameters;
			private readonly ThreadQueueWorkItemCallback _realCallback;

			public InternalThreadQueueWorkItemCallbackParameters(
				Host host, HttpContext httpContext, ThreadQueueWorkItemCallback realCallback,
				ThreadQueueWorkItemCallbackParameters realParameters)
			{
				this._host = host;
				this._isWebEnvironment = httpContext != null;
				this._realCallback = realCallback;
				this._realParameters = realParameters;
			}

			/// <summary>
			/// Only in a web environment is the host stored in thread-local storage for this
			/// thread; otherwise the thread is left unchanged.
			/// </summary>
			public void CheckApplyHostToCurrentThread()
			{
				if (this._isWebEnvironment)
				{
					Host.SetToTls(this._host);
				}
			}

			/// <summary>
			/// Clears the thread-local host, again only in a web environment, so a pool thread does
			/// not carry it into its next item.
			/// </summary>
			public void CheckRemoveHostFromCurrentThread()
			{
				if (this._isWebEnvironment)
				{
					Host.SetToTls(null);
				}
			}

			public ThreadQueueWorkItemCallback RealCallback
			{
				get
				{
					return this._realCallback;
				}
			}

			public ThreadQueueWorkItemCallbackParameters RealParameters
			{
				get
				{
					return this._realParameters;
				}
			}
		}
	}
}
