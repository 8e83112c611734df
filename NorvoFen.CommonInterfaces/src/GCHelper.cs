namespace NorvoFen.CommonInterfaces {
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Frees managed memory and then asks Windows to trim this process's working set, so paged-out
	/// memory appears released.
	/// </summary>
	public static class GCHelper {
		public enum GCOptions {
			None,

			/// <summary>
			/// Also waits for the finalizers that the collection queued, and collects what they
			/// released, before returning.
			/// </summary>
			Sync,

			/// <summary>
			/// Like Sync, and compacts the large object heap too.
			/// </summary>
			Aggressive
		}

		/// <summary>
		/// A collection whose failure is only traced, never thrown.
		/// </summary>
		public static void SafeSimpleCollect(GCOptions options = GCOptions.None) {
			try {
				if (options == GCOptions.Aggressive) {
					System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
				}

				GC.Collect();
				if (options != GCOptions.None) {
					GC.WaitForPendingFinalizers();
					GC.Collect();
				}
			}
			catch (Exception ex) {
				Trace.TraceWarning($"Fehler in GCHelper.SafeSimpleCollect: {ex}");
			}
		}

		[DllImport("psapi.dll")]
#pragma warning disable IDE1006  // Naming du style Some Member.
		private static extern int EmptyWorkingSet(nint hwProc);

#pragma warning restore IDE1006  // Naming du style Some Member.

		/// <summary>
		/// This method fully collects garbage and does its best to minimize the
		/// memory footprint.
		/// </summary>
		public static void FullCollect(bool waitForPendingFinalizers = true) {
			// do an initiate collection
			minimizeFootprint();
			System.GC.Collect();
			if (waitForPendingFinalizers) {
				// Finalizers run only after the first collection, so a second collection is needed
				// to reclaim what they released.
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
			}

			minimizeFootprint();
			// Waits at most one second; the trim after it runs whether or not the full collection
			// finished. Mono does not implement the wait.
			try {
				System.GC.WaitForFullGCComplete(1000);
			}
			catch (NotImplementedException) {
			}
			minimizeFootprint();
		}

		private static void minimizeFootprint() {
			// psapi.dll is Windows' own; elsewhere (Mono on Linux) there is no working set to trim.
			try {
				EmptyWorkingSet(Process.GetCurrentProcess().Handle);
			}
			catch (DllNotFoundException) {
			}
		}
	}
}
