/*
 * Counts outstanding work under a single lock. Register increments the count and returns a
 * Registration whose Dispose decrements it. StopAcceptingNewWork makes later Register calls throw,
 * while existing registrations can still complete; no member sets it back to accepting.
 */
using System;
using System.Threading;
using System.Windows;
namespace NorvoFen.RuntimeBase.ThreadPooling
{
    public sealed class PendingWorkTracker
    {
        private readonly object _syncRoot = new object();
        private int _pendingCount;
        private bool _isAcceptingNewWork = true;

        public int PendingCount
        {
            get
            {
                lock (_syncRoot)
                {
                    return _pendingCount;
                }
            }
        }

        /// <summary>
        /// A snapshot taken under the lock through PendingCount; it can change as soon as it
        /// returns.
        /// </summary>
        public bool IsIdle => PendingCount == 0;

        public bool IsAcceptingNewWork
        {
            get
            {
                lock (_syncRoot)
                {
                    return _isAcceptingNewWork;
                }
            }
        }

        public Registration Register()
        {
            lock (_syncRoot)
            {
                if (!_isAcceptingNewWork)
                    throw new InvalidOperationException("Der Arbeits-Tracker nimmt während des Shutdowns keine neuen Aktionen mehr an.");

                // Incremented inside the same lock as the shutdown check, so no registration can
                // succeed after StopAcceptingNewWork has returned.
                _pendingCount++;
                return new Registration(this);
            }
        }

        public void StopAcceptingNewWork()
        {
            lock (_syncRoot)
            {
                _isAcceptingNewWork = false;
            }
        }

        private void complete()
        {
            lock (_syncRoot)
            {
                if (_pendingCount <= 0)
                    throw new InvalidOperationException("Der Arbeits-Tracker wurde zu oft abgeschlossen.");

                _pendingCount--;
            }
        }

        public sealed class Registration : IDisposable
        {
            private PendingWorkTracker _owner;

            internal Registration(PendingWorkTracker owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                // Exchange clears _owner atomically, so a second or concurrent Dispose of the same
                // registration finds null and never decrements twice.
                Interlocked.Exchange(ref _owner, null)?.complete();
            }
        }
    }
}
