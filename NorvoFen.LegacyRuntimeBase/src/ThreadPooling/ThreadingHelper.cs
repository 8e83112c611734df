using System;
using System.Threading;

namespace NorvoFen.LegacyRuntimeBase.ThreadPooling
{
  /// <summary>
  /// Provides a couple of threading utilities.
  /// </summary>
  public static class ThreadingHelper
  {
    /// <summary>
    /// Default wait milliseconds.
    /// </summary>
    public const int DefaultWaitMilliseconds = 5000;

    /// <summary>
    /// Really waits until operation is complete (regardless on how long it last).
    /// </summary>
    /// <param name="waitHandle">The wait handle to wait on.</param>
    public static void SafeWaitOne(WaitHandle waitHandle)
    {
      // A null, closed or invalid handle returns at once without waiting.
      if (
        waitHandle != null
        && waitHandle.SafeWaitHandle != null
        && !waitHandle.SafeWaitHandle.IsClosed 
        && !waitHandle.SafeWaitHandle.IsInvalid)
      {
        // The handle can still be closed between the check and the wait; ObjectDisposedException
        // then ends the wait without an error.
        try
        {
          // this call is blocking forever if not signaled for some reason
          waitHandle.WaitOne();
        }
        catch (ObjectDisposedException)
        {
          // ok, dude is gone
        }
      }
    }

    /// <summary>
    /// Waits until operation is complete or the timeout elapses.
    /// </summary>
    /// <param name="waitHandle">The wait handle to wait on.</param>
    /// <param name="millisecondsTimeout">The number of milliseconds to wait, or System.Threading.Timeout.Infinite (-1) to wait indefinitely. </param>
    public static void SafeWaitOne(WaitHandle waitHandle, int millisecondsTimeout)
    {
      if (
        waitHandle != null
        && waitHandle.SafeWaitHandle != null
        && !waitHandle.SafeWaitHandle.IsClosed 
        && !waitHandle.SafeWaitHandle.IsInvalid)
      {
        // The result of WaitOne is discarded, so the caller cannot tell a signal from a timeout.
        // Passing false means no synchronization domain is exited for the wait.
        try
        {
          // this call is blocking until signaled or timed out
          waitHandle.WaitOne(millisecondsTimeout, false);
        }
        catch (ObjectDisposedException)
        {
          // ok, dude is gone
        }
      }
    }
  }
}
