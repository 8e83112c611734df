using System;
using System.Collections.Generic;
using System.Threading;
using NorvoFen.LegacyRuntimeBase.AppHost;

namespace NorvoFen.LegacyRuntimeBase.ThreadPooling
{
	/// <summary>
	/// The legacy host's thread pool: runs work items one after another, in the order they were
	/// queued, on a background thread of the system thread pool, keeps them queued until they have
	/// run so that callers can wait for them, and hands their exceptions to the host.
	/// </summary>
	public sealed class ThreadPoolManager
	{
		private readonly IRuntimeBaseHost _host;
		private readonly object _thisLock = new object();
		private readonly Queue<Action> _queue = new Queue<Action>();
		private volatile bool _wantShutDown;

		public ThreadPoolManager(IRuntimeBaseHost host)
		{
			_host = host;
		}

		public bool WantShutDown
		{
			get { return _wantShutDown; }
		}

		public ThreadQueueWorkItemCallbackParameters QueueWorkItem(ThreadQueueWorkItemCallback callback)
		{
			return QueueWorkItem(callback, new ThreadQueueWorkItemCallbackParameters());
		}

		public ThreadQueueWorkItemCallbackParameters QueueWorkItem(ThreadQueueWorkItemCallback callback, ThreadQueueWorkItemCallbackParameters parameters)
		{
			parameters.ThreadPoolManager = this;
			lock (_thisLock)
			{
				_queue.Enqueue(() => callback(parameters));
				// One thread runs the queue at a time; it is started with the first item of an idle pool.
				if (_queue.Count > 1)
				{
					return parameters;
				}
			}

			ThreadPool.QueueUserWorkItem(delegate { runQueuedItems(); });

			return parameters;
		}

		private void runQueuedItems()
		{
			while (true)
			{
				Action item;
				lock (_thisLock)
				{
					if (_queue.Count == 0)
					{
						return;
					}
					item = _queue.Peek();
				}

				try
				{
					item();
				}
				catch (Exception x)
				{
					_host.NotifyAboutException(x, null);
				}
				finally
				{
					lock (_thisLock)
					{
						_queue.Dequeue();
						Monitor.PulseAll(_thisLock);
					}
				}
			}
		}

		/// <summary>
		/// Blocks until every queued work item has run.
		/// </summary>
		public void WaitForFinished()
		{
			lock (_thisLock)
			{
				while (_queue.Count > 0)
				{
					Monitor.Wait(_thisLock);
				}
			}
		}

		/// <summary>
		/// Tells the work items to stop (their parameters' WantCancel) and waits until all have run.
		/// </summary>
		public void Finish()
		{
			_wantShutDown = true;
			WaitForFinished();
		}
	}
}
