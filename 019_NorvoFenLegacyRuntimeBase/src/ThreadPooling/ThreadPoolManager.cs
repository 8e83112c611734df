using System;
using System.Threading;
using NorvoFen.LegacyRuntimeBase.AppHost;

namespace NorvoFen.LegacyRuntimeBase.ThreadPooling
{
	/// <summary>
	/// The legacy host's thread pool: runs work items on the system thread pool, counts those
	/// pending so that callers can wait for them, and hands their exceptions to the host.
	/// </summary>
	public sealed class ThreadPoolManager
	{
		private readonly IRuntimeBaseHost _host;
		private readonly object _thisLock = new object();
		private int _pendingCount;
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
				_pendingCount++;
			}

			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					callback(parameters);
				}
				catch (Exception x)
				{
					_host.NotifyAboutException(x, null);
				}
				finally
				{
					lock (_thisLock)
					{
						_pendingCount--;
						Monitor.PulseAll(_thisLock);
					}
				}
			});

			return parameters;
		}

		/// <summary>
		/// Blocks until every queued work item has run.
		/// </summary>
		public void WaitForFinished()
		{
			lock (_thisLock)
			{
				while (_pendingCount > 0)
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
