using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	/// File and folder helpers of the legacy runtime (the members that 019 and 020 call), on the
	/// long-path file types.
	/// </summary>
	public static class ProducerFileHelper
	{
		private static readonly Regex FindNumbersRegEx = new Regex(@"(\d+)");

		/// <summary>
		/// Creates the folder (with its parents) if it does not exist yet; returns it.
		/// </summary>
		public static ZlpDirectoryInfo CheckCreateFolder(ZlpDirectoryInfo folder)
		{
			if (folder != null && !folder.Exists)
			{
				folder.Create();
			}

			return folder;
		}

		/// <summary>
		/// Replaces the destination; the copy keeps the source's file times, so that
		/// <see cref="IsFileOneNewerThanFileTwo"/> sees it as up to date.
		/// </summary>
		public static void CopyFile(ZlpFileInfo sourceFilePath, ZlpFileInfo destinationFilePath, ICopyFileEventsSink sink)
		{
			ZlpSafeFileOperations.SafeDeleteFile(destinationFilePath.FullName);
			CheckCreateFolder(destinationFilePath.Directory);

			using (var source = new FileStream(sourceFilePath.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var destination = new FileStream(destinationFilePath.FullName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				var buffer = new byte[16 * 1024];
				int bytesRead;
				var totalBytesRead = 0;
				while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
				{
					destination.Write(buffer, 0, bytesRead);
					totalBytesRead += bytesRead;
					sink?.OnProgress(sourceFilePath.FullName, totalBytesRead);
				}
			}

			File.SetCreationTime(destinationFilePath.FullName, File.GetCreationTime(sourceFilePath.FullName));
			File.SetLastWriteTime(destinationFilePath.FullName, File.GetLastWriteTime(sourceFilePath.FullName));
		}

		/// <summary>
		/// Copies only when the source is newer than the destination (or the destination is missing).
		/// </summary>
		public static bool CopyFileIfNewer(ZlpFileInfo sourceFilePath, ZlpFileInfo destinationFilePath, ICopyFileEventsSink sink)
		{
			if (!IsFileOneNewerThanFileTwo(sourceFilePath, destinationFilePath))
			{
				return false;
			}

			CopyFile(sourceFilePath, destinationFilePath, sink);
			return true;
		}

		/// <summary>
		/// Copies the folder recursively; the sink may skip single files and folders.
		/// </summary>
		public static void CopyFolderTree(ZlpDirectoryInfo sourceFolderPath, ZlpDirectoryInfo destinationFolderPath, ICopyFileEventsSink2 sink)
		{
			CheckCreateFolder(destinationFolderPath);

			foreach (var filePath in Directory.GetFiles(sourceFolderPath.FullName))
			{
				var source = new ZlpFileInfo(filePath);
				var destination = new ZlpFileInfo(ZlpPathHelper.Combine(destinationFolderPath.FullName, source.Name));
				if (sink == null || sink.OnProgressFile(source, destination))
				{
					CopyFile(source, destination, sink);
				}
			}

			foreach (var folderPath in Directory.GetDirectories(sourceFolderPath.FullName))
			{
				var source = new ZlpDirectoryInfo(folderPath);
				var destination = new ZlpDirectoryInfo(ZlpPathHelper.Combine(destinationFolderPath.FullName, source.Name));
				if (sink == null || sink.OnProgressFolder(source, destination))
				{
					CopyFolderTree(source, destination, sink);
				}
			}
		}

		/// <summary>
		/// Deletes the files and subfolders of the folder (the folder itself stays); the sink may
		/// keep single files and folders.
		/// </summary>
		public static void SafeDeleteDirectoryContents(ZlpDirectoryInfo folderPath, IDeleteDirectoryContentsEventsSink sink)
		{
			if (folderPath == null || !folderPath.Exists)
			{
				return;
			}

			foreach (var filePath in Directory.GetFiles(folderPath.FullName))
			{
				if (sink == null || sink.OnProgressFile(new ZlpFileInfo(filePath)))
				{
					ZlpSafeFileOperations.SafeDeleteFile(filePath);
				}
			}

			foreach (var subFolderPath in Directory.GetDirectories(folderPath.FullName))
			{
				var subFolder = new ZlpDirectoryInfo(subFolderPath);
				if (sink == null || sink.OnProgressFolder(subFolder))
				{
					SafeDeleteDirectoryContents(subFolder, sink);
					if (!Directory.EnumerateFileSystemEntries(subFolderPath).Any())
					{
						ZlpSafeFileOperations.SafeDeleteDirectory(subFolder);
					}
				}
			}
		}

		public static bool FileWildcardExists(string folderPath, string searchPattern)
		{
			return Directory.Exists(folderPath) && Directory.EnumerateFiles(folderPath, searchPattern).Any();
		}

		/// <summary>
		/// True for a local or UNC path, false for a URL or a bare name.
		/// </summary>
		public static bool IsFilePath(string path)
		{
			if (string.IsNullOrEmpty(path) ||
				path.StartsWith(Uri.UriSchemeFile) || path.StartsWith(Uri.UriSchemeFtp) ||
				path.StartsWith(Uri.UriSchemeHttp) || path.StartsWith(Uri.UriSchemeHttps))
			{
				return false;
			}

			return Path.IsPathRooted(path) || path.Contains("\\");
		}

		/// <summary>
		/// A missing first file is never newer; a missing second file always counts as older.
		/// </summary>
		public static bool IsFileOneNewerThanFileTwo(ZlpFileInfo one, ZlpFileInfo two)
		{
			if (one == null || !one.Exists)
			{
				return false;
			}

			if (two == null || !two.Exists)
			{
				return true;
			}

			return File.GetLastWriteTime(one.FullName) > File.GetLastWriteTime(two.FullName);
		}

		public static bool IsSystemOrHiddenFile(ZlpFileInfo filePath, string[] additionalSubStringsToMatch)
		{
			return filePath != null && filePath.Exists &&
				(isSystemOrHidden(File.GetAttributes(filePath.FullName)) || isSubStringMatch(additionalSubStringsToMatch, filePath.FullName));
		}

		public static bool IsSystemOrHiddenFolder(ZlpDirectoryInfo folderPath, string[] additionalSubStringsToMatch)
		{
			return folderPath != null && folderPath.Exists &&
				(isSystemOrHidden(File.GetAttributes(folderPath.FullName)) || isSubStringMatch(additionalSubStringsToMatch, folderPath.FullName));
		}

		public static ZlpFileInfo GenerateUniqueDstFilePath(ZlpFileInfo sourceFilePath, ZlpDirectoryInfo destinationFolderPath)
		{
			return GenerateUniqueDstFilePath(sourceFilePath, destinationFolderPath, sourceFilePath.Name, FileUniqueMode.RealLookup);
		}

		public static ZlpFileInfo GenerateUniqueDstFilePath(ZlpFileInfo sourceFilePath, ZlpDirectoryInfo destinationFolderPath, FileUniqueMode uniqueMode)
		{
			return GenerateUniqueDstFilePath(sourceFilePath, destinationFolderPath, sourceFilePath.Name, uniqueMode);
		}

		public static ZlpFileInfo GenerateUniqueDstFilePath(ZlpFileInfo sourceFilePath, ZlpDirectoryInfo destinationFolderPath, string destinationFileName)
		{
			return GenerateUniqueDstFilePath(sourceFilePath, destinationFolderPath, destinationFileName, FileUniqueMode.RealLookup);
		}

		/// <summary>
		/// The wanted name in the folder if it is free; else a trailing number in the name is
		/// counted up with its zero padding ("Scan007" → "Scan008"), or one is added ("Name2").
		/// JustUnique gives a GUID name with the source's extension without looking.
		/// </summary>
		public static ZlpFileInfo GenerateUniqueDstFilePath(ZlpFileInfo sourceFilePath, ZlpDirectoryInfo destinationFolderPath, string destinationFileName, FileUniqueMode uniqueMode)
		{
			var folder = destinationFolderPath.FullName;
			if (uniqueMode == FileUniqueMode.JustUnique)
			{
				return new ZlpFileInfo(ZlpPathHelper.Combine(folder, Guid.NewGuid().ToString("N") + sourceFilePath.Extension));
			}

			var nameWithoutExtension = Path.GetFileNameWithoutExtension(destinationFileName);
			var extension = Path.GetExtension(destinationFileName);
			var name = nameWithoutExtension + extension;
			if (File.Exists(ZlpPathHelper.Combine(folder, name)))
			{
				string before, after;
				int number, digits;
				var hasNumber = DetectLastNumberInString(nameWithoutExtension, out before, out after, out number, out digits);
				var next = hasNumber ? number + 1 : 2;
				var tries = 0;
				do
				{
					if (++tries > 1000)
					{
						throw new ApplicationException(string.Format(LegacyRuntimeBase.Properties.Resources.Str_ProducerFileHelper_TriedTooOftenWithSameName, tries, destinationFileName));
					}

					name = hasNumber
						? before + MakeNumLen(next, digits) + after + extension
						: nameWithoutExtension + next + extension;
					next++;
				}
				while (File.Exists(ZlpPathHelper.Combine(folder, name)));
			}

			return new ZlpFileInfo(ZlpPathHelper.Combine(folder, name));
		}

		/// <summary>
		/// Splits the text at its last run of digits: "a12b34" gives "a12b", 34 (2 digits) and "".
		/// </summary>
		public static bool DetectLastNumberInString(string text, out string partBeforeNumber, out string partAfterNumber, out int foundNumber, out int foundDigitCount)
		{
			text = text ?? string.Empty;
			var matches = FindNumbersRegEx.Matches(text);
			if (matches.Count > 0)
			{
				var last = matches[matches.Count - 1];
				if (int.TryParse(last.Value, NumberStyles.None, CultureInfo.InvariantCulture, out foundNumber))
				{
					foundDigitCount = last.Length;
					partBeforeNumber = text.Substring(0, last.Index);
					partAfterNumber = text.Substring(last.Index + last.Length);
					return true;
				}
			}

			partBeforeNumber = text;
			partAfterNumber = string.Empty;
			foundNumber = 0;
			foundDigitCount = 0;
			return false;
		}

		/// <summary>
		/// Pads with leading zeros: (7, 3) gives "007", (1234, 2) gives "1234".
		/// </summary>
		public static string MakeNumLen(int number, int digitCount)
		{
			return number.ToString(CultureInfo.InvariantCulture).PadLeft(digitCount, '0');
		}

		/// <summary>
		/// Replaces the destination with the source file.
		/// </summary>
		public static void MoveFileTo(ZlpFileInfo sourceFilePath, ZlpFileInfo destinationFilePath)
		{
			ZlpSafeFileOperations.SafeDeleteFile(destinationFilePath.FullName);
			File.Move(sourceFilePath.FullName, destinationFilePath.FullName);
		}

		/// <summary>
		/// Renames an existing file to "old.&lt;ticks&gt;.&lt;name&gt;" in its folder.
		/// </summary>
		public static void MakeOldFile(string filePath)
		{
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
			{
				return;
			}

			var newFilePath = ZlpPathHelper.Combine(Path.GetDirectoryName(filePath), string.Format("old.{0}.{1}", DateTime.Now.Ticks, Path.GetFileName(filePath)));
			LogCentral.Current.LogInfo(string.Format("Moving '{0}' to '{1}'.", filePath, newFilePath));
			File.Move(filePath, newFilePath);
		}

		private static bool isSystemOrHidden(FileAttributes attributes)
		{
			return (attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0;
		}

		/// <summary>
		/// Entries found anywhere in the path, compared without case.
		/// </summary>
		private static bool isSubStringMatch(ICollection<string> subStrings, string name)
		{
			return subStrings != null && subStrings.Any(s => !string.IsNullOrEmpty(s) && name.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0);
		}
	}
}
