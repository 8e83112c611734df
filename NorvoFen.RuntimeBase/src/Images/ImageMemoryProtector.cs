/*
 * Runs an image operation and, when it throws OutOfMemoryException, forces a garbage collection,
 * waits briefly and runs the whole delegate again. After the last attempt it gives up with a
 * wrapping ZpRuntimeBaseException. Other exceptions pass straight through.
 */
using System;
using System.Threading;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App;

namespace NorvoFen.RuntimeBase.Images;

public static class ImageMemoryProtector
{
	private const int TryCount = 3;

	private static readonly TimeSpan WaitDelay = TimeSpan.FromMilliseconds(10.0);

	public static void Protect(Action actionToProtect, bool enable = true)
	{
		if (!enable)
		{
			actionToProtect();
			return;
		}
		// The bound is inclusive, so TryCount 3 gives four calls (i = 0..3). Failures at i = 0, 1
		// and 2 each collect and sleep 10 ms, and a failure at i = 3 throws.
		for (int i = 0; i <= TryCount; i++)
		{
			try
			{
				actionToProtect();
				break;
			}
			catch (OutOfMemoryException ex)
			{
				LogAndTraceHelper.LogInfo(ex, $"Caught out-of-memory exception while protecting image memory. Loop count: {i} of {TryCount}.");
				if (i >= TryCount && isRetryable(ex))
				{
					ZpRuntimeBaseException ex2 = new ZpRuntimeBaseException("Zu oft versucht, eine Bildoperation auszuführen.", ex);
					ex.Data["Try count"] = i;
					throw ex2;
				}
				LogAndTraceHelper.LogInfo(ex, $"Doing garbage collect and waiting {WaitDelay} until trying again.");
				GCHelper.SafeSimpleCollect();
				Thread.Sleep(WaitDelay);
			}
		}
	}

	private static bool isRetryable(Exception exception)
	{
		return exception is OutOfMemoryException;
	}
}
