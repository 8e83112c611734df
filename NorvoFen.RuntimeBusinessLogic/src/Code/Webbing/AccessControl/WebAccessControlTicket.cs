using Zeta.EnterpriseLibrary.Windows.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Locking;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl
{
	/// <summary>
	/// Defines the interface for locking-tickets.
	/// Tickets are returned by locking-functions.  
	/// When the ticket is disposed the lock is relinquished.
	/// </summary>
	public class WebAccessControlTicket : System.IDisposable
	{
		private LockGuard _lockGuard;
		private WaitCursor _waitCursor;

		public WebAccessControlTicket()
		{
			// The wait cursor is shown for as long as the ticket is alive, whether or not it holds
			// a lock.
			this._waitCursor = new WaitCursor();
		}

		public WebAccessControlTicket(LockGuard lockGuard)
		{
			this._lockGuard = lockGuard;
			this._waitCursor = new WaitCursor();
		}

		~WebAccessControlTicket()
		{
			freeResources();
		}

		public void Dispose()
		{
			freeResources();
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Each field is set to null before it is disposed, so calling Dispose more than once, or
		/// the finalizer after Dispose, does not release the lock or cursor twice.
		/// </summary>
		private void freeResources()
		{
			if(_lockGuard != null) {
				LockGuard guard = _lockGuard;
				_lockGuard = null;

				guard.Dispose();
			}

			if(_waitCursor != null) {
				WaitCursor guard = _waitCursor;
				_waitCursor = null;

				guard.Dispose();
			}
		}
	}
}
