using System;

namespace NorvoFen.RuntimeBase.Sys;

public static class DisposeExtensions
{
	/// <summary>
	/// Disposes disposable.
	/// </summary>
	/// <param name="disposable">The disposable.</param>
	public static void CheckDispose (this IDisposable disposable)
	{
		// Does nothing for null.
		disposable?.Dispose ();
	}
}
