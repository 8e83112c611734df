/*
 * Tests whether the current user can write to a folder and caches the outcome per normalized path.
 * The check demands a code-access write permission, then creates, writes and deletes a GUID-named
 * probe file in the folder. A null path or missing folder returns false without touching the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Permissions;
using ZetaShortPaths;
using ZspPathHelper = ZetaShortPaths.ZspPathHelper;

namespace NorvoFen.RuntimeBusinessLogic.FolderStorages
{

	public static class FolderWritePermissionChecker
	{
		/// <summary>
		/// Keyed by normalized path; every access locks the dictionary itself.
		/// </summary>
		private static readonly Dictionary<string, bool> WritePermissionsCache = new Dictionary<string, bool>();

		private static void cachePermissions(string folderPath, bool has)
		{
			folderPath = normalizeFolderPath(folderPath);
			lock (WritePermissionsCache) WritePermissionsCache[folderPath] = has;
		}

		private static bool hasCachePermission(string folderPath, out bool has)
		{
			folderPath = normalizeFolderPath(folderPath);
			// Only a cached true counts as a hit: a cached false returns false here, so the caller
			// runs the full check again.
			lock (WritePermissionsCache) return WritePermissionsCache.TryGetValue(folderPath, out has) && has;
		}

		private static string normalizeFolderPath(string folderPath)
		{
			if (!string.IsNullOrEmpty(folderPath))
			{
				// Trimmed, trailing slashes removed and lower-cased, so "C:\Data\" and "c:\data"
				// share one entry.
				return folderPath.Trim().TrimEnd('\\', '/').ToLowerInvariant();
			}

			return string.Empty;
		}

		public static bool HasUserWritePermissions(DirectoryInfo folderPath)
		{
			if (folderPath != null)
			{
				return HasUserWritePermissions(folderPath.FullName);
			}

			return false;
		}

		public static bool HasUserWritePermissions(string folderPath)
		{
			if (folderPath == null)
			{
				return false;
			}

			if (!Directory.Exists(folderPath))
			{
				return false;
			}

			if (hasCachePermission(folderPath, out bool hasCached))
			{
				return hasCached;
			}

			string actualFolderPath = folderPath;
			FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.Write, actualFolderPath);
			try
			{
				permission.Demand();

				string fileName = ZspPathHelper.Combine(actualFolderPath, Guid.NewGuid().ToString());

				try
				{
					using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write))
					using (TextWriter tw = new StreamWriter(fs))
					{
						tw.WriteLine(Guid.NewGuid().ToString());
					}
				}
				catch (DirectoryNotFoundException)
				{
					// Directory and access failures return false without caching, so the next call
					// tests again.
					return false;
				}
				catch (UnauthorizedAccessException)
				{
					return false;
				}
				finally
				{
					// The probe file is removed even when writing failed.
					if (File.Exists(fileName))
					{
						ZspSafeFileOperations.SafeDeleteFile(fileName);
					}
				}

				cachePermissions(folderPath, true);
				return true;
			}
			catch (SecurityException)
			{
				// A denied demand caches false, but hasCachePermission ignores cached false, so
				// later calls still probe.
				cachePermissions(folderPath, false);
				return false;
			}
		}
	}
}
