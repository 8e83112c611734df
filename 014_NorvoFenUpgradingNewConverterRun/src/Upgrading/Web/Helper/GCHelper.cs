namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Helper {
	using System.Diagnostics;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Frees managed memory and then asks Windows to trim this process's working set, so paged-out
	/// memory appears released.
	/// </summary>
	internal static class GCHelper {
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
			// finished.
			System.GC.WaitForFullGCComplete(1000);
			minimizeFootprint();
		}

		private static void minimizeFootprint()
			=> EmptyWorkingSet(Process.GetCurrentProcess().Handle);
	}
}
