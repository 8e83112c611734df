/*
 * Opens the project's supplemental LiteDB file, content\content.db under the base folder, wrapped
 * in a SupplementalDbGuard that the caller must dispose. Before the first open of each file path
 * in the process, it tries a LiteDB format upgrade, and logs who holds the file if it is locked.
 * Both entry points share one lock, so opening is serialized.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using LiteDB;
using LiteDB.Engine;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

public static class SupplementalDatabaseStorageHelper
{
    private static readonly ConcurrentBag<string> _didConvert = [];

    private static readonly Lock TypeLock = new();

    private static FileInfo getCoreDatabaseFilePath(WebProject? project, DirectoryInfo? baseFolderPath)
    {
        // The project's own base folder wins; the passed folder is used only when the project or
        // its BaseFolderPath is null.
        baseFolderPath = project?.BaseFolderPath ?? baseFolderPath;
        return baseFolderPath!.CombineFile(@"content\content.db");
    }

    // ReSharper disable once SuggestBaseTypeForParameter
    extension(WebProject? project)
    {
        // ReSharper disable once SuggestBaseTypeForParameter
        public SupplementalDbGuard GetSupplementalDatabase()
        {
            lock (TypeLock)
            {
                ConnectionString connectionString = getConnectionString(project, null, out string filePath);
                checkConvert(filePath);
                return new SupplementalDbGuard(new LiteDatabase(connectionString));
            }
        }
    }

    public static SupplementalDbGuard GetSupplementalDatabase(WebProject project, DirectoryInfo baseFolderPath)
    {
        lock (TypeLock)
        {
            ConnectionString connectionString = getConnectionString(project, baseFolderPath, out string filePath);
            checkConvert(filePath);
            return new SupplementalDbGuard(new LiteDatabase(connectionString));
        }
    }

    private static ConnectionString getConnectionString(WebProject? project, DirectoryInfo? baseFolderPath, out string filePath)
    {
        filePath = getCoreDatabaseFilePath(project, baseFolderPath).FullName;
        ConnectionString connectionString = new() { Filename = filePath };
        return connectionString;
    }

    private static void checkConvert(string filePath)
    {
        // The path is recorded before the attempt, so a failed upgrade is not retried for that
        // path. The check and the add both run under TypeLock, so they cannot race.
        if (!_didConvert.Contains(filePath))
        {
            _didConvert.Add(filePath);

            try
            {
                if (FileLockHelper.IsFileLocked(filePath))
                {
                    LogAndTraceHelper.LogWarn(FileLockHelper.WhoIsLocking(filePath, true).Message);
                }

                bool doneSomething = LiteEngine.Upgrade(filePath);
                LogAndTraceHelper.LogInfo($"Upgrading LiteDB '{filePath}' returned '{doneSomething}'.");
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the database is still opened afterwards.
                LogAndTraceHelper.LogWarn(ex, $"Upgrading LiteDB '{filePath}' failed.");
            }
        }
    }
}
