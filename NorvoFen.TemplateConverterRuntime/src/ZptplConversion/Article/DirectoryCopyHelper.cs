/*
 * Copies a folder tree into another folder. It first recreates every subfolder, then copies each
 * file, overwriting existing copies. The optional wantCopy filter receives the source and
 * destination paths and decides per file. Nothing happens if the source folder does not exist.
 */
using System;
using System.IO;
using System.Linq;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Article
{
	internal static class DirectoryCopyHelper
	{
		public static void CopyFolderContent(string sourceFolderPath, string destinationFolderPath, Func<string, string, bool> wantCopy)
		{
			if (!Directory.Exists(sourceFolderPath))
				return;

			// Kopiere erst einmal alle Ordner in den Zielordner.
			Directory.GetDirectories(sourceFolderPath, "*", SearchOption.AllDirectories)
				.ToList()
				.ForEach(dir => Directory.CreateDirectory(dir.Replace(sourceFolderPath, destinationFolderPath)));

			// Kopiere die Dateien in die Zielordner.
			Directory.GetFiles(sourceFolderPath, "*", SearchOption.AllDirectories).ToList().ForEach(file =>
			{
				var destinationFilePath = file.Replace(sourceFolderPath, destinationFolderPath);

				// A null filter copies every file.
				if (wantCopy == null || wantCopy(file, destinationFilePath))
					File.Copy(file, destinationFilePath, true);
			});
		}
	}
}
