/*
 * Sets the event without failing: a null event is ignored, and an ObjectDisposedException from an
 * event that is already disposed is swallowed.
 */
using System;
using System.Threading;

namespace NorvoFen.RuntimeBase.Components
{
    public static class ManualResetEventExtensions
    {
        public static void SafeSet( this ManualResetEventSlim @event )
        {
            try
            {
                @event?.Set();
            }
            catch ( ObjectDisposedException )
            {
            }
        }
    }
}
