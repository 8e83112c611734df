/*
 * Ends the current process once a given parent process is gone. A 500 ms timer repeatedly scans
 * the process list for the parent ID and kills this process when the ID no longer appears. Polling
 * starts only if the ID is positive and the process exists at construction; disposal or
 * finalization stops and releases the timer.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Timers;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.Upgrading.MainConverter.App
{
	internal class ParentProcessExitPoller : IDisposable
	{
		private readonly int _parentProcessID;
		private Timer _pollTimer;

		public ParentProcessExitPoller(int parentProcessID)
		{
			_parentProcessID = parentProcessID;
			// An ID of zero or less, or one already gone, leaves the timer null, so the object
			// never polls.
			if (_parentProcessID > 0 && procExists(_parentProcessID))
			{
				startPolling();
			}
		}

		private void startPolling()
		{
			_pollTimer = new Timer(500d);
			_pollTimer.Elapsed += _pollTimer_Elapsed;
			_pollTimer.Start();
		}

		private void _pollTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is stopped during the check, so a slow process scan cannot overlap with
			// the next tick. After disposal, the null check skips the check.
			if (_pollTimer != null)
			{
				_pollTimer.Stop();
				doCheck();
				_pollTimer.Start();
			}
		}

		private static bool procExists(int id)
		{
			return getProcByID(id) != null;
		}

		private static Process getProcByID(int id)
		{
			// Returns null when no running process has the ID.
			return Process.GetProcesses().FirstOrDefault(pr => pr.Id == id);
		}

		private void doCheck()
		{
			if (!procExists(_parentProcessID))
			{
				LogCentral.Current.LogInfo(String.Format("Beende Prozess, weil Parent-Prozess PID {0} weg ist.", _parentProcessID));
				Trace.TraceInformation("Beende Prozess, weil Parent-Prozess PID {0} weg ist.", _parentProcessID);

				Process.GetCurrentProcess().Kill();
			}
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			GC.SuppressFinalize(this);
			doDispose();
		}

		~ParentProcessExitPoller()
		{
			doDispose();
		}

		private void doDispose()
		{
			stopPolling();
		}

		#endregion

		private void stopPolling()
		{
			if (_pollTimer != null)
			{
				_pollTimer.Stop();
				_pollTimer.Dispose();
				_pollTimer = null;
			}
		}
	}
}
