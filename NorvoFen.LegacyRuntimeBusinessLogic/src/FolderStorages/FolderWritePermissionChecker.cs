/*
 * Decides whether the current process can write into a folder. It first demands write permission
 * through code access security, then creates, writes and deletes a randomly named file there. A
 * successful probe or a SecurityException is stored in a shared dictionary keyed by a normalized
 * path, so the same folder in any casing or with a trailing slash shares one entry. Missing
 * folders and I/O refusals return false without being stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Permissions;
using ZetaLongPaths;
using ZetaLongPaths.Native;

namespace NorvoFen.LegacyRuntimeBusinessLogic.FolderStorages
{
    /// <summary>
    /// Answers are cached per folder for the life of the process. Access to the dictionary is
    /// locked, so concurrent callers share it safely.
    /// </summary>
    public static class FolderWritePermissionChecker
    {
        /// <summary>
        /// Keys are normalized paths and values are probe results. The dictionary itself serves as
        /// the lock object.
        /// </summary>
        private static readonly Dictionary<string, bool> WritePermissionsCache = new Dictionary<string, bool>();

        /// <summary>
        /// Inserts or overwrites, so probing the same folder again replaces the earlier result
        /// instead of throwing on a duplicate key.
        /// </summary>
        private static void cachePermissions(string folderPath, bool has)
        {
            folderPath = normalizeFolderPath(folderPath);
            lock (WritePermissionsCache)
            {
                if (WritePermissionsCache.ContainsKey(folderPath))
                {
                    WritePermissionsCache[folderPath] = has;
                    return;
                }
                WritePermissionsCache.Add(folderPath, has);
            }
        }

        /// <summary>
        /// Returns the cached value itself, not whether an entry exists. A cached true yields true
        /// with has set. A cached false and a missing entry both yield false, and the caller then
        /// probes the folder again.
        /// </summary>
        private static bool hasCachePermission(string folderPath, out bool has)
        {
            folderPath = normalizeFolderPath(folderPath);
            lock (WritePermissionsCache)
            {
                if (WritePermissionsCache.TryGetValue(folderPath, out has)) return has;
            }
            return false;
        }

        /// <summary>
        /// For example ' C:\Data\ ' and 'c:\data' both become 'c:\data'. Null or empty maps to the
        /// empty-string key.
        /// </summary>
        private static string normalizeFolderPath(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath)) return string.Empty;
            return folderPath.Trim().TrimEnd('\\', '/').ToLowerInvariant();
        }

        public static bool HasUserWritePermissions(ZlpDirectoryInfo folderPath)
        {
            return (folderPath != null) && (HasUserWritePermissions(folderPath.FullName));
        }

        public static bool HasUserWritePermissions(string folderPath)
        {
            // Null and non-existent folders are rejected before the cache is consulted, so they
            // are never stored.
            if ((folderPath == null) || (!ZlpIOHelper.DirectoryExists(folderPath))) return false;
            bool hasWritePermission;
            if (hasCachePermission(folderPath, out hasWritePermission)) return hasWritePermission;

            string directoryPath = folderPath;

            // Demand throws SecurityException when code access security denies write access; that
            // case is caught below and cached as false.
            var permission = new FileIOPermission(FileIOPermissionAccess.Write, directoryPath);
            try
            {
                permission.Demand();

                // create some random file
                string testTempFilePath = ZlpPathHelper.Combine(directoryPath, Guid.NewGuid().ToString());
                try
                {
                    // CreateAlways creates or truncates the probe file, and the GUID name keeps it
                    // apart from existing files. Writing a line shows the folder accepts data, not
                    // only that the demand passed.
                    using (var fs = new FileStream(ZlpIOHelper.CreateFileHandle(testTempFilePath, CreationDisposition.CreateAlways,
                                                                                ZetaLongPaths.Native.FileAccess.GenericWrite,
                                                                                ZetaLongPaths.Native.FileShare.Read),
                                                   System.IO.FileAccess.Write))
                    using (TextWriter writer = new StreamWriter(fs))
                        writer.WriteLine(Guid.NewGuid().ToString());
                }
                catch (DirectoryNotFoundException)
                {
                    // These two failures return false without caching, so the next call probes
                    // again. Any other exception propagates to the caller after the finally block
                    // runs.
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                finally
                {
                    // ensure test file is deleted
                    if (ZlpIOHelper.FileExists(testTempFilePath))
                        ZlpSafeFileOperations.SafeDeleteFile(testTempFilePath);
                }
                // Reached only after the file was written; the finally block has already removed
                // it.
                cachePermissions(folderPath, true);
                return true;
            }
            catch (SecurityException)
            {
                cachePermissions(folderPath, false);
                return false;
            }
        }
    }
}
