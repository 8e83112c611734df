/*
 * Builds a string from a file's MD5 hash and its byte length joined by a hyphen.
 */
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public static class WebImageAssetSmallCalculator
	{
		#region Static methods

		private static string calcHash(ZlpFileInfo filePath)
		{
			// Two files with the same hash but different lengths get different strings.
			return $"{filePath.MD5Hash}-{filePath.Length}";
		}

		#endregion
	}
}
