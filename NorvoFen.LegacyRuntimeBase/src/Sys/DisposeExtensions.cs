/*
 * Disposes the object when it is not null; null is ignored.
 */
using System;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public static class DisposeExtensions
	{
		public static void CheckDispose (this IDisposable disposable)
		{
			if (disposable != null)
				disposable.Dispose ();
		}
	}
}
