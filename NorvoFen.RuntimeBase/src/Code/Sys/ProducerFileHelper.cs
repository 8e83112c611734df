using System;
using System.Collections.Generic;
using System.IO;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.Properties;


namespace NorvoFen.RuntimeBase.Code.Sys {
	#region ICopyFileEventsSink

	/// <summary>
	/// Receives byte-level progress for a single file copy; totalBytes is the source length read
	/// once before the loop starts.
	/// </summary>
	public interface ICopyFileEventsSink {
		void OnProgress(string sourcePath, string destinationPath,
			int totalBytes, int bytesCopied);
	}

	#endregion

	#region ICopyFileEventsSink2

	/// <summary>
	/// The bool results decide whether CopyFolderTree copies that file or descends into that
	/// folder; false skips it.
	/// </summary>
	public interface ICopyFileEventsSink2 : ICopyFileEventsSink {
		bool OnProgressFolder(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath);
		bool OnProgressFile(FileInfo sourceFilePath, FileInfo destinationFilePath);
	} 

	#endregion

	#region FileUniqueMode

	/// <summary>
	/// Chooses how GenerateUniqueDstFilePath avoids clashing with files that already exist.
	/// </summary>
	public enum FileUniqueMode {
		/// <summary>
		/// The file name is checked, whether it already exists.
		/// A unique name is generated based upon a counter attached
		/// to the cleaned file name.
		/// </summary>
		RealLookup,

		/// <summary>
		/// The file name is always converted to a GUID.
		/// </summary>
		JustUnique
	}

	#endregion

	/// <summary>
	/// Provides methods to build and migrate file paths.
	/// </summary>
	public static class ProducerFileHelper {


		/// <summary>
		/// Copies a file from one path to another
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destinationFilePath"></param>
		public static void CopyFile(FileInfo sourceFilePath, FileInfo destinationFilePath, ICopyFileEventsSink sink) {
			CopyFile(sourceFilePath.FullName, destinationFilePath.FullName, sink);
		}

		/// <summary>
		/// Copies a file from one path to another if it is found, that the source file is newer as the destination one
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destinationFilePath"></param>
		public static bool CopyFileIfNewer(FileInfo sourceFilePath, FileInfo destinationFilePath, ICopyFileEventsSink sink) {
			return CopyFileIfNewer(sourceFilePath.FullName, destinationFilePath.FullName, sink);
		}

		/// <summary>
		/// Copies a file from one path to another
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destinationFilePath"></param>
		public static void CopyFile(FileInfo sourceFilePath, FileInfo destinationFilePath) {
			CopyFile(sourceFilePath.FullName, destinationFilePath.FullName);
		}

		/// <summary>
		/// Copies a file from one path to another
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destinationFilePath"></param>
		public static void CopyFile(string sourceFilePath, string destinationFilePath) {
			ProducerFileHelper.CopyFile(sourceFilePath, destinationFilePath, null);
		}

		/// <summary>
		/// Copies a file from one path to another if it is found, that the source file is newer as the destination one
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destinationFilePath"></param>
		public static bool CopyFileIfNewer(string sourceFilePath, string destinationFilePath, ICopyFileEventsSink sink) {
			// This is also true when the destination is missing, so a first-time copy always
			// happens.
			if(ProducerFileHelper.IsFileOneNewerThanFileTwo(sourceFilePath, destinationFilePath)) {
				CheckCreateFolder(new FileInfo(destinationFilePath).Directory);
				ProducerFileHelper.CopyFile(sourceFilePath, destinationFilePath, sink);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Copies a file from one path to another
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destinationFilePath"></param>
		public static void CopyFile(string sourceFilePath, string destinationFilePath, ICopyFileEventsSink sink) {
            // The destination is deleted before the copy, so if the copy then fails, the old
            // destination file is already gone.
            SafeFileOperations.SafeDeleteFile(destinationFilePath);

            CheckCreateFolder(new FileInfo(destinationFilePath).Directory);
            using(FileStream fsSource = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                using(FileStream fsDest = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None)) {
                    // 3. buffer variables
                    int totalBytes = (int)fsSource.Length;
                    int BufferSize = 16 * 1024;
                    byte[] buffer = new byte[BufferSize];
                    int bytesRead = 0;
                    int totalBytesRead = 0;
                    // 4. copy in blocks of 16k at a time
                    while((bytesRead = fsSource.Read(buffer, 0, BufferSize)) > 0) {
                        fsDest.Write(buffer, 0, bytesRead);
                        totalBytesRead += bytesRead;
                        if(sink != null) {
                            sink.OnProgress(sourceFilePath, destinationFilePath, totalBytes, totalBytesRead);
                        }
                    }
                    // 5. close streams. the dispose will close it
                }
            }

            // The timestamps are set only after both streams are disposed, because the final write
            // would otherwise update the destination's write time. Keeping the source's write time
            // lets IsFileOneNewerThanFileTwo treat the copy as up to date.
            File.SetCreationTime(destinationFilePath, File.GetCreationTime(sourceFilePath));
            File.SetLastAccessTime(destinationFilePath, File.GetLastAccessTime(sourceFilePath));
            File.SetLastWriteTime(destinationFilePath, File.GetLastWriteTime(sourceFilePath));
		}

		/// <summary>
		/// Moves a file
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destinationFolderPath"></param>
		public static void MoveFile(string sourceFilePath, string destinationFolderPath) {
			// The parameter is named as a folder, but it is passed on as the full destination file
			// path.
			MoveFile(sourceFilePath, destinationFolderPath, null);
		}

		/// <summary>
		/// Moves a file
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destinationFilePath"></param>
		public static void MoveFile(string sourceFilePath, string destinationFilePath, ICopyFileEventsSink sink) {
			// The source is deleted only after the copy has finished without an exception, so a
			// failed copy leaves the source in place.
			ProducerFileHelper.CopyFile(sourceFilePath, destinationFilePath, sink);
            SafeFileOperations.SafeDeleteFile(sourceFilePath);
		}

		/// <summary>
		/// Copies a folder recursively
		/// </summary>
		/// <param name="sourceFolderPath"></param>
		/// <param name="destinationFolderPath"></param>
		public static void CopyFolderTree(string sourceFolderPath, string destinationFolderPath) {
			ProducerFileHelper.CopyFolderTree(sourceFolderPath, destinationFolderPath, null);
		}

		/// <summary>
		/// Copies a folder recursively
		/// </summary>
		/// <param name="sourceFolderPath"></param>
		/// <param name="destinationFolderPath"></param>
		public static void CopyFolderTree(string sourceFolderPath, string destinationFolderPath, ICopyFileEventsSink2 sink) {
			DirectoryInfo di = new DirectoryInfo(destinationFolderPath);
			ProducerFileHelper.CheckCreateFolder(di);

			string[] files = Directory.GetFiles(sourceFolderPath);
			if(files != null) {
				foreach(string filePath in files) {
					string fileName = Path.GetFileName(filePath);
					// The file keeps its source name inside the destination folder.
					string destinationFilePath = PathHelper.Combine(di.FullName, fileName);
					bool hasToBeCopied = true;
					if(sink != null) {
						hasToBeCopied = sink.OnProgressFile(new FileInfo(filePath), new FileInfo(destinationFilePath));
					}

					if(hasToBeCopied) {
						ProducerFileHelper.CopyFile(filePath, destinationFilePath, sink);
					}
				}
			}

			string[] folders = Directory.GetDirectories(sourceFolderPath);
			if(folders != null) {
				foreach(string sourceFolderName in folders) {
					DirectoryInfo sourceFolderChild = new DirectoryInfo(sourceFolderName);
					// The relative part starts after the source path, so it begins with a
					// separator when sourceFolderPath has no trailing one; how it is joined
					// depends on PathHelper.Combine.
					string srcRelativePath = sourceFolderName.Substring(sourceFolderPath.Length);
					DirectoryInfo destFolderChild = new DirectoryInfo(PathHelper.Combine(di.FullName, srcRelativePath));

					bool hasToBeCopied = true;
					if(sink != null) {
						hasToBeCopied = sink.OnProgressFolder(sourceFolderChild, destFolderChild);
					}

					if(hasToBeCopied) {
						ProducerFileHelper.CopyFolderTree(sourceFolderChild.FullName, destFolderChild.FullName, sink);
					}
				}
			}

		}

		/// <summary>
		/// Returns true, if this is is a file path (not a folder path or url)
		/// </summary>
		public static bool IsFilePath(string path) {
			if(string.IsNullOrEmpty(path)) {
				return false;
			}

			// This is an ordinal, case-sensitive prefix test against the bare scheme names
			// ("file", "ftp", "http", "https"), so it also rejects a relative name that merely
			// starts with one of those words.
			if(path.StartsWith(Uri.UriSchemeFile) || path.StartsWith(Uri.UriSchemeFtp) || path.StartsWith(Uri.UriSchemeHttp)
			|| path.StartsWith(Uri.UriSchemeHttps)) {
				return false;
			}

			if(PathHelper.IsAbsolutePath(path) || PathHelper.IsDriveLetterPath(path) || PathHelper.IsUncPath(path)) {
				return true;
			}
			// A relative value counts as a file path only if it contains a backslash; a bare name
			// such as "a.txt" returns false.
			return path.Contains(@"\");
		}

		#region GetUniqueFolderNameInFolder

		/// <summary>
		/// Gets uniquified folder name in the given folder
		/// </summary>
		/// <param name="containingFolder">folder path of folder containing the result folder path</param>
		/// <param name="wantedName">wanted name of the new folder</param>
		/// <returns>path to non existing folder</returns>
		public static string GetUniqueFolderNameInFolder(string containingFolder, string wantedName) {
			string ignore;
			string ret = GetUniqueFolderNameInFolder(containingFolder, wantedName, out ignore);
			return ret;
		}

		/// <summary>
		/// Gets uniquified folder name in the given folder
		/// </summary>
		/// <param name="containingFolder">folder path of folder containing the result folder path</param>
		/// <param name="wantedName">wanted name of the new folder</param>
		/// <param name="nameOnly">name of folder (may differ from requested)</param>
		/// <returns>path to non existing folder</returns>
		public static string GetUniqueFolderNameInFolder(string containingFolder, string wantedName, out string nameOnly) {
			string path = containingFolder;
			string nm = wantedName;
			// Numbering starts at 2, so "Images" is followed by "Images2", then "Images3".
			int cnt = 2;

			while(Directory.Exists(PathHelper.Combine(path, nm))) {
				// After about 1000 taken names this throws instead of falling back to a GUID,
				// unlike file generation.
				if(cnt > 1001) {
					throw new ApplicationException(Resources.Str_ProducerFileHelper_TriedTooOftenWithSameName);
				}
				nm = string.Format("{0}{1}", wantedName, cnt);
				cnt++;
			}
			// Only existence at call time is checked; the folder is not created, so another
			// process can still take the name first.
			nameOnly = nm;
			return PathHelper.Combine(path, nm);
		}

		#endregion

		#region GenerateUniqueDstFilePath

		/// <summary>
		/// Generates a destination file path which is uniquified.E
		/// <note>This methods performs disk operations (checks for file existence)</note>
		/// </summary>
		/// <param name="sourceFilePath">source file path which refers to the origin of the file</param>
		/// <param name="destinationFolderPath">destination folder where the uniquified file is saved to</param>
		/// <param name="uniqueMode">desired mode of uniquification</param>
		/// <returns>generated destination file path</returns>
		public static FileInfo GenerateUniqueDstFilePath(string sourceFilePath, DirectoryInfo destinationFolderPath,
			FileUniqueMode uniqueMode) {
			return
				GenerateUniqueDstFilePath(sourceFilePath, destinationFolderPath.FullName,
					PathHelper.GetNameWithExtension(sourceFilePath), uniqueMode);
		}

		/// <summary>
		/// Generates a destination file path which is uniquified.E
		/// <note>This methods performs disk operations (checks for file existence)</note>
		/// </summary>
		/// <param name="sourceFilePath">source file path which refers to the origin of the file</param>
		/// <param name="destinationFolderPath">destination folder where the uniquified file is saved to</param>
		/// <param name="uniqueMode">desired mode of uniquification</param>
		/// <returns>generated destination file path</returns>
		public static FileInfo GenerateUniqueDstFilePath(FileInfo sourceFilePath, DirectoryInfo destinationFolderPath, FileUniqueMode uniqueMode) {
			return GenerateUniqueDstFilePath(sourceFilePath.FullName, destinationFolderPath.FullName, sourceFilePath.Name, uniqueMode);
		}

		/// <summary>
		/// Generates a destination file path which is uniquified.E
		/// <note>This methods performs disk operations (checks for file existence)</note>
		/// </summary>
		/// <param name="sourceFilePath">source file path which refers to the origin of the file</param>
		/// <param name="destinationFolderPath">destination folder where the uniquified file is saved to</param>
		/// <param name="destinationFileName">desired file name which is used to build the detination path</param>
		/// <param name="uniqueMode">desired mode of uniquification</param>
		/// <returns>generated destination file path</returns>
		public static FileInfo GenerateUniqueDstFilePath(FileInfo sourceFilePath, string destinationFolderPath,
	string destinationFileName, FileUniqueMode uniqueMode) {
			return GenerateUniqueDstFilePath(sourceFilePath.FullName, destinationFolderPath, destinationFileName, uniqueMode);
		}

		/// <summary>
		/// Generates a destination file path which is uniquified.E
		/// <note>This methods performs disk operations (checks for file existence)</note>
		/// </summary>
		/// <param name="sourceFilePath">source file path which refers to the origin of the file</param>
		/// <param name="destinationFolderPath">destination folder where the uniquified file is saved to</param>
		/// <param name="destinationFileName">desired file name which is used to build the detination path</param>
		/// <param name="uniqueMode">desired mode of uniquification</param>
		/// <returns>generated destination file path</returns>
		public static FileInfo GenerateUniqueDstFilePath(FileInfo sourceFilePath, DirectoryInfo destinationFolderPath,
			string destinationFileName, FileUniqueMode uniqueMode) {
			return GenerateUniqueDstFilePath(sourceFilePath.FullName, destinationFolderPath.FullName, destinationFileName, uniqueMode);
		}

		/// <summary>
		/// Generates a destination file path which is uniquified.E
		/// <note>This methods performs disk operations (checks for file existence)</note>
		/// </summary>
		/// <param name="sourceFilePath">source file path which refers to the origin of the file</param>
		/// <param name="destinationFolderPath">destination folder where the uniquified file is saved to</param>
		/// <param name="destinationFileName">desired file name which is used to build the detination path</param>
		/// <param name="uniqueMode">desired mode of uniquification</param>
		/// <returns>generated destination file path</returns>
		public static FileInfo GenerateUniqueDstFilePath(string sourceFilePath, string destinationFolderPath,
			string destinationFileName, FileUniqueMode uniqueMode) {

			if(uniqueMode == FileUniqueMode.JustUnique) {
				// The GUID is formatted without hyphens and takes the extension from the source
				// path, not from destinationFileName. Existence is not checked.
				return new FileInfo(PathHelper.Combine(destinationFolderPath, System.Guid.NewGuid().ToString("N") + PathHelper.GetExtension(sourceFilePath)));
			} else {
				string dstPath = destinationFolderPath;
				string fn = Path.GetFileNameWithoutExtension(destinationFileName);
				string ext = Path.GetExtension(destinationFileName);
				string name = fn + ext;
				// Names go "report.txt", then "report_2.txt", "report_3.txt", and so on.
				int i = 2;
				while(File.Exists(PathHelper.Combine(dstPath, name)) == true) {
					name = string.Format("{0}_{1}{2}", fn, i, ext);
					// When the counter passes 1000, a warning is logged and the method falls back
					// to JustUnique mode, so it never throws.
					if(++i > 1000) {
						LogCentral.Current.LogWarn(string.Format("Cannot create file '{0}' (tried too often with same name).", destinationFileName));
						return GenerateUniqueDstFilePath(sourceFilePath, destinationFolderPath, destinationFileName, FileUniqueMode.JustUnique);
					}
				}
				return new FileInfo(PathHelper.Combine(dstPath, name));
			}
		}
		#endregion

		#region IsFileReallyOneIsNewerThanFileTwo

		/// <summary>
		/// A null first file is never newer; a null second file always counts as older.
		/// </summary>
		public static bool IsFileOneNewerThanFileTwo(FileInfo one, FileInfo two) {
			if(one == null) {
				return false;
			}
			if(two == null) {
				return true;
			}
			return IsFileOneNewerThanFileTwo(one.FullName, two.FullName);
		}

		public static bool IsFileOneNewerThanFileTwo(string one, string two) {
			// A missing source is never newer, so CopyFileIfNewer skips it without error.
			if(string.IsNullOrEmpty(one) || File.Exists(one) == false) {
				return false;
			}

			if(string.IsNullOrEmpty(two) || File.Exists(two) == false) {
				return true;
			}

			DateTime dt1 = File.GetLastWriteTime(one);
			DateTime dt2 = File.GetLastWriteTime(two);
            // The comparison is strict: equal write times mean not newer, so files already copied,
            // which keep the source's timestamp, are not copied again.
            bool ret = (dt1 > dt2) ? true : false;
			return ret;
		}

		#endregion

		#region MoveFileTo

		/// <summary>
		/// Moves the source file to the destination file (will be overwritten if it existed before call has completed).
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destinationFilePath"></param>
		public static void MoveFileTo(FileInfo sourceFilePath, FileInfo destinationFilePath) {
		    // The destination is deleted first because FileInfo.MoveTo throws when the target
		    // exists. If the move then fails, the old destination is already lost.
		    SafeFileOperations.SafeDeleteFile(destinationFilePath.FullName);
			// This updates sourceFilePath in place to point at the new location.
			sourceFilePath.MoveTo(destinationFilePath.FullName);
        }

		#endregion

		/// <summary>
		/// Creates the folder structure if it doesn't exist
		/// </summary>
		/// <param name="folderPath"></param>
		/// <returns></returns>
		public static DirectoryInfo CheckCreateFolder(DirectoryInfo folderPath) {
			// A null folder is passed through unchanged. DirectoryInfo.Create also creates any
			// missing parent folders.
			if(folderPath != null && !folderPath.Exists) {
				folderPath.Create();
			}
			return folderPath;
		}

		#region  IsSystemOrHiddenFile

		public static bool IsSystemOrHiddenFile(FileInfo filePath) {
			return IsSystemOrHiddenFile(filePath, null);
		}

		public static bool IsSystemOrHiddenFile(FileInfo filePath, string[] additionalSubStringsToMatch) {
			// parameters
			if(filePath == null || !filePath.Exists) {
				return false;
			}
			// checking
			FileAttributes fa = filePath.Attributes;
			if((fa & FileAttributes.Hidden) != 0 || (fa & FileAttributes.System) != 0) {
				return true;
			}
			if(isSubStringMatch(additionalSubStringsToMatch, filePath.FullName)) {
				return true;
			} else {
				return false;
			}
		}

		#endregion

		#region IsSystemOrHiddenFolder

		public static bool IsSystemOrHiddenFolder(DirectoryInfo folderPath) {
			return IsSystemOrHiddenFolder(folderPath, null);
		}

		public static bool IsSystemOrHiddenFolder(DirectoryInfo folderPath, string[] additionalSubStringsToMatch) {
			// parameters
			if(folderPath == null || !folderPath.Exists) {
				return false;
			}
			// checking
			FileAttributes fa = folderPath.Attributes;
			if((fa & FileAttributes.Hidden) != 0 || (fa & FileAttributes.System) != 0) {
				return true;
			}
			if(isSubStringMatch(additionalSubStringsToMatch, folderPath.FullName)) {
				return true;
			} else {
				return false;
			}
		} 

		private static bool isSubStringMatch(ICollection<string> substrings, string name) {
			// parameters
			if(substrings == null || substrings.Count <= 0 || string.IsNullOrEmpty(name)) {
				return false;
			}
			// checking
			foreach(string check in substrings) {
				// This matches when an entry occurs anywhere in the path, ignoring case.
				if(!string.IsNullOrEmpty(check) && name.IndexOf(check, StringComparison.OrdinalIgnoreCase) >= 0) {
					return true;
				}
			}

			return false;
		}

		#endregion

	}
}
