/*
 * Static helpers for the file engine. They create a folder when it is missing and copy a directory
 * tree recursively, with per-file and per-folder callbacks deciding what is copied. They also test
 * whether an entry has the hidden or system attribute or equals one of the extra paths given.
 */
using System.Linq;
using ZetaLongPaths;
using SyvaZa.Runtime.Helper;

namespace SyvaZa.Runtime.Protocols.FileProtocol
{
	internal static class FileHelper
	{
		/// <summary>
		/// Null is passed through unchanged, and an existing folder is left as it is.
		/// </summary>
		public static ZlpDirectoryInfo CheckCreateFolder(this ZlpDirectoryInfo folderPath)
		{
			if(folderPath != null && !folderPath.Exists) folderPath.Create();
			return folderPath;
		}

		/// <summary>
		/// Each callback gets the source and destination full paths and returns false to skip that
		/// entry; a null callback copies everything. Skipping a folder skips its whole subtree, and
		/// copied files overwrite existing targets.
		/// </summary>
		public static void CopyFolderTree(ZlpDirectoryInfo sourceFolderPath, ZlpDirectoryInfo destinationFolderPath, System.Func<string, string, bool> onCopyFileAction, System.Func<string, string, bool> onCopyDirectoryAction)
		{
			ZlpDirectoryInfo destinationFolder = destinationFolderPath;
			CheckCreateFolder(destinationFolder);
			// Copy all files in the source directory 
			ZlpFileInfo[] files = sourceFolderPath.GetFiles();
			foreach (ZlpFileInfo file in files)
			{
				string relativeFilePath = file.Name;
				ZlpFileInfo destinationFile = new ZlpFileInfo(PathHelper.Combine(destinationFolder.FullName,relativeFilePath));
				bool okToContinue = onCopyFileAction == null || onCopyFileAction(file.FullName, destinationFile.FullName);
				if (okToContinue) ZlpIOHelper.CopyFile(file.FullName, destinationFile.FullName, true);
			}
			// Copy all directories in the source directory (recursive)
			ZlpDirectoryInfo[] folders = sourceFolderPath.GetDirectories();
			foreach (ZlpDirectoryInfo folderPath in folders)
			{
				ZlpDirectoryInfo sourceDirectory = folderPath;
			    // Example: source C:\a with child C:\a\b gives \b, which is combined with the
			    // destination folder for the recursive call.
			    string relativeFolderPath = folderPath.FullName.Substring(sourceFolderPath.FullName.Length);
			    ZlpDirectoryInfo destinationDirectory = new ZlpDirectoryInfo(PathHelper.Combine(destinationFolder.FullName, relativeFolderPath));
				bool okToContinue = onCopyDirectoryAction == null || onCopyDirectoryAction(sourceDirectory.FullName, destinationDirectory.FullName);
				if (okToContinue) CopyFolderTree(sourceDirectory, destinationDirectory, onCopyFileAction, onCopyDirectoryAction);
			}
		}

		public static bool IsSystemOrHiddenFile(this ZlpFileInfo filePath, params string[] additionalSubStringsToMatch)
		{
			// A null or missing entry counts as neither hidden nor system.
			if (filePath == null || !filePath.Exists) return false;
			ZetaLongPaths.Native.FileAttributes fileAttributes = filePath.Attributes;
			if ((fileAttributes & ZetaLongPaths.Native.FileAttributes.System) != 0 || (fileAttributes & ZetaLongPaths.Native.FileAttributes.Hidden) != 0) return true;
			if (isSubStringMatch(additionalSubStringsToMatch, filePath.FullName)) return true;
			return false;
		}

		public static bool IsSystemOrHiddenFolder(ZlpDirectoryInfo folderPath, params string[] additionalSubStringsToMatch)
		{
			if (folderPath == null || !folderPath.Exists) return false;
			ZetaLongPaths.Native.FileAttributes fileAttributes = folderPath.Attributes;
			if ((fileAttributes & ZetaLongPaths.Native.FileAttributes.System) != 0 || (fileAttributes & ZetaLongPaths.Native.FileAttributes.Hidden) != 0) return true;
			if (isSubStringMatch(additionalSubStringsToMatch, folderPath.FullName)) return true;
			return false;
		}

		/// <summary>
		/// An entry matches only when it equals the entire path, compared ordinally and ignoring
		/// case, so "tmp" does not match C:\tmp\x. A null or empty list never matches.
		/// </summary>
		static bool isSubStringMatch(System.Collections.Generic.ICollection<string> substrings, string name)
		{
			return (substrings != null && substrings.Count > 0) && !string.IsNullOrEmpty(name) &&
				substrings.Any(substring => string.Compare(substring, name, System.StringComparison.OrdinalIgnoreCase) == 0);
		}
	}
}
