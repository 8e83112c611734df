/*
 * Extension helpers on ManualResetEventSlim that treat a null or disposed handle as unsignaled.
 * Waits on such a handle return at once instead of throwing, so callers need no null or disposal
 * checks.
 */
using System;
using System.Threading;
namespace NorvoFen.RuntimeBase.ThreadPooling
{
    public static class ThreadingHelper
    {
        public const int DefaultWaitMillisecondsShort = 500;
        public const int DefaultWaitMilliseconds = 5000;

        public static bool IsSignaled(this ManualResetEventSlim waitHandle)
        {
            try
            {
                // A null handle gives false, and ObjectDisposedException from a disposed handle is
                // also mapped to false.
                return waitHandle?.IsSet ?? false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        public static void SafeWaitOne(this ManualResetEventSlim waitHandle)
        {
            try
            {
                waitHandle?.Wait();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public static void SafeWaitOne(this ManualResetEventSlim waitHandle, int millisecondsTimeout)
        {
            try
            {
                // The result of Wait is discarded, so the caller cannot tell whether the event was
                // set or the timeout elapsed.
                waitHandle?.Wait(millisecondsTimeout);
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
