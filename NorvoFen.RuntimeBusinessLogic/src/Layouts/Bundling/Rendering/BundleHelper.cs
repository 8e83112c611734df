using System.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering
{
	/// <summary>
	/// Provides helper methods for track-entity-bundles but also for other types of source bundles.
	/// </summary>
	public static
		class BundleHelper
	{
		private const string Assets = "assets";

		/// <summary>
		/// Normalizes the <see cref="BundleSourceInfo" /> and inlines assets and modules in their respective folders. Multiple
		/// calls to this method result in no change to the given <paramref name="info"/>.
		/// </summary>
		/// <param name="info"> The information about the source file that should be normalized. </param>
		/// <returns> The normalized source file path. </returns>
		public static BundleSourceInfo Normalize(this BundleSourceInfo info)
		{
			// The input is cloned, so the caller's instance is never changed.
			info = info.Clone();
			info.OriginalRelativeFilePath = normalizeRelativeSourceFilePath(info.OriginalRelativeFilePath, out var didNormalize);

			if (didNormalize)
			{
				info.DidNormalize = true;
				// Stripping "assets" from the relative path moves it into the base folder, so base
				// plus relative path still name the same file.
				info.BaseFolderPath = ZspPathHelper.Combine(info.BaseFolderPath, Assets);
			}

			return info;
		}

		/// <summary>
		/// Reverts a previous normalization of the <see cref="BundleSourceInfo" />. If the given <paramref name="info"/>
		/// was not normalized, it is returned unchanged.
		/// </summary>
		/// <param name="info"> The information about the source file that should be de-normalized. </param>
		/// <returns> The de-normalized source file information. </returns>
		public static BundleSourceInfo DeNormalize(this BundleSourceInfo info)
		{
			if (info.DidNormalize)
			{
				info = info.Clone();
				info.OriginalRelativeFilePath = ZspPathHelper.CombineVirtual(Assets, info.OriginalRelativeFilePath);
				// This reverses Normalize, which appended exactly one "assets" folder to the base
				// path.
				info.BaseFolderPath = new DirectoryInfo(info.BaseFolderPath).Parent.FullName;

				return info;
			}

			return info;
		}

		private static string normalizeRelativeSourceFilePath(string filePath, out bool didNormalize)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				didNormalize = false;
				return filePath;
			}

			// The test is a plain prefix check, so a path like "assetsX/a.js" also matches and
			// becomes "X/a.js".
			if (filePath.StartsWithNoCase(Assets))
			{
				didNormalize = true;
				var fpc = filePath.Substring(Assets.Length);
				fpc = fpc.TrimStart('/');
				return fpc;
			}
			else if (filePath.StartsWithNoCase($"/{Assets}"))
			{
				didNormalize = true;
				// "/assets/css/a.css" becomes "css/a.css". Any further leading slashes are trimmed
				// as well.
				var fpc = filePath.Substring($"/".Length + Assets.Length);
				fpc = fpc.TrimStart('/');
				return fpc;
			}

			didNormalize = false;
			return filePath;
		}
	}
}
