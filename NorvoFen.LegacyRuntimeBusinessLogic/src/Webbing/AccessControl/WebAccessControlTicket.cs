/*
 * Wraps an optional LockGuard and releases it exactly once, on Dispose or, failing that, by the
 * finalizer.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.AccessControl
{
    /// <summary>
    /// Ticket für einen ausgeführten Zugriff.
    /// </summary>
    public class WebAccessControlTicket : IDisposable
    {
        private LockGuard _lockGuard;

        /// <summary>
        /// A ticket made this way holds no lock, so disposing it does nothing.
        /// </summary>
        public WebAccessControlTicket()
        {
        }

        public WebAccessControlTicket(LockGuard lockGuard)
        {
            _lockGuard = lockGuard;
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            freeResources();

            GC.SuppressFinalize(this);
        }

        ~WebAccessControlTicket()
        {
            freeResources();
        }

        private void freeResources()
        {
            if (_lockGuard != null)
            {
                // The field is cleared before disposing, so a second call, such as a later
                // finalizer run, finds null and does nothing.
                var temp = _lockGuard;
                _lockGuard = null;
                ((IDisposable) temp).Dispose();
            }
        }

        #endregion
    }
}
