// Missing class of this part, written from its callers: reads an image asset's file and names the asset when it fails.
using System;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	public static class ImageAssetReader
	{
		/// <summary>
		/// Runs the read; a file that can't be read as an image (out of memory, bad argument) gives an exception
		/// that names the asset, the file and the article. A missing file still throws FileNotFoundException.
		/// </summary>
		public static T Read<T>(int imageAssetID, string imageAssetName, string filePath, Func<T> read, int articleID = 0)
		{
			try
			{
				return read();
			}
			catch (Exception x) when (x is OutOfMemoryException || x is ArgumentException)
			{
				throw new ZpRuntimeBusinessLogicException(describe(imageAssetID, imageAssetName, filePath, articleID) + " kann nicht als Bild gelesen werden.", x);
			}
		}

		/// <summary>
		/// Throws when the asset's file is empty (0 bytes).
		/// </summary>
		public static void CheckNotEmpty(int imageAssetID, string imageAssetName, string filePath, int articleID = 0)
		{
			var file = new FileInfo(filePath);
			if (file.Exists && file.Length == 0)
			{
				throw new ZpRuntimeBusinessLogicException(describe(imageAssetID, imageAssetName, filePath, articleID) + " ist leer.");
			}
		}

		private static string describe(int imageAssetID, string imageAssetName, string filePath, int articleID) =>
			$"Die Datei „{filePath}“ des Bildes „{imageAssetName}“ (ID {imageAssetID}" + (articleID > 0 ? $", Artikel-ID {articleID}" : string.Empty) + ")";
	}
}
