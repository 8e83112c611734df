/*
 * Runs a supplied action on disposal, or from the finalizer if it is never disposed; explicit
 * disposal suppresses finalization first.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys
{
    public sealed class GenericDisposer : IDisposable
    {
        Action dj;

        public GenericDisposer(Action disposeAction)
        {
            this.dj = disposeAction;
        }

        ~GenericDisposer()
        {
            doDispose();
        }

        void IDisposable.Dispose()
        {
            #region Suppress finalize
            GC.SuppressFinalize(this);
            #endregion

            doDispose();
        }

        private void doDispose()
        {
            // A null action makes both paths do nothing.
            dj?.Invoke();
        }

    }
}
