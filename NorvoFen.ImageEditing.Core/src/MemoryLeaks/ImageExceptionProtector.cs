using System;
using System.Drawing;
using System.Reflection;
using ZetaShortPaths;

namespace NorvoFen.ImageEditing.Core.MemoryLeaks
{
	/// <summary />
	public static class ImageExceptionProtector
	{
		/// <summary>
		/// https://stackoverflow.com/questions/10986151/gdi-processing-causes-sharing-violation-exception-in-temporary-file-open-attemp
		/// It protects the image access method against the gdi+ bug with the "temporary" file.
		/// </summary>
		public static void Protect(Action action)
		{
			ZspSimpleFileAccessProtector.Protect(
				action,
				new ZspSimpleFileAccessProtectorInformation
				{
					DoGarbageCollectBeforeSleep = true,
					Use = true,
					RetryCount = 2
				});
		}
	}

	/// <summary />
	public static class ImageMemoryExtensions
	{
		/// <summary>
		/// Null-secure wrapper for IDisposable-interface.
		/// </summary>
		/// <param name="image">The image to dispose securely (it can be null)</param>
		public static void SafeDispose(this Image image)
		{
			image?.Dispose();
		}

		/// <summary />
		public static bool IsDisposed(this Image image)
		{
			// Reads the private "nativeImage" field through reflection. A null image counts as
			// disposed, and so does a zero handle. If the field is missing the comparison is
			// false, so the image counts as not disposed.
			return image == null || (IntPtr?)(image.GetType()
				                                   .GetField("nativeImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(image)) == IntPtr.Zero;
		}
	}
}
