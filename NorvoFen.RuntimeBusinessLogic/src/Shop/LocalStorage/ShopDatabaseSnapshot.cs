/*
 * Produces a standalone copy of a SQLite shop database. It runs SQLite's online backup from a
 * read-only connection into a hidden temporary file beside the destination, then moves that file
 * over the destination. The copy is switched to rollback journaling, is optionally given the
 * source's timestamps, and the temporary file and its sidecar files are deleted whether or not the
 * copy succeeds.
 */
using System;
using System.IO;
using System.Threading;
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage
{
    internal static class ShopDatabaseSnapshot
    {
        public static void Copy(
            FileInfo sourceFile,
            FileInfo destinationFile,
            bool cloneFileDates,
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The case-insensitive path comparison refuses to back up a database onto itself,
            // which would replace the source.
            if (string.Equals(
                sourceFile.FullName,
                destinationFile.FullName,
                StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The shop snapshot must have a different destination.", nameof(destinationFile));

            // A unique name in the destination folder keeps the final move within one directory
            // and avoids clashes between concurrent snapshots.
            var temporaryDestinationFile = Path.Combine(
                destinationFile.DirectoryName!,
                $".shop-snapshot-{Guid.NewGuid():N}.db");
            try
            {
                Directory.CreateDirectory(destinationFile.DirectoryName!);
                using (var sourceConnection = new SQLiteConnection(
                           sourceFile.FullName,
                           SQLiteOpenFlags.ReadOnly | SQLiteOpenFlags.SharedCache,
                           storeDateTimeAsTicks: true))
                {
                    // Waits up to five seconds for a lock held by a writer before the backup
                    // fails.
                    sourceConnection.BusyTimeout = TimeSpan.FromSeconds(5);
                    sourceConnection.Backup(temporaryDestinationFile, "main");
                }

                // Cancellation is checked only between steps; a running backup is not interrupted.
                cancellationToken.ThrowIfCancellationRequested();

                using (var destinationConnection = new SQLiteConnection(
                           temporaryDestinationFile,
                           SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache,
                           storeDateTimeAsTicks: true))
                {
                    // Sets DELETE journal mode on the copy, so it does not depend on -wal or -shm
                    // files lying next to it.
                    destinationConnection.ExecuteScalar<string>("PRAGMA journal_mode=DELETE");
                }

                if (cloneFileDates)
                {
                    // Refresh drops cached attributes, so the copied timestamps are the source's
                    // current ones.
                    sourceFile.Refresh();
                    File.SetCreationTimeUtc(temporaryDestinationFile, sourceFile.CreationTimeUtc);
                    File.SetLastWriteTimeUtc(temporaryDestinationFile, sourceFile.LastWriteTimeUtc);
                }

                cancellationToken.ThrowIfCancellationRequested();
                // The destination is replaced only after the copy is complete, so a failure
                // earlier leaves any previous snapshot in place.
                File.Move(temporaryDestinationFile, destinationFile.FullName, overwrite: true);
            }
            catch (Exception e)
            {
                // Both paths are attached to the exception before it is rethrown with its original
                // stack trace.
                e.Data["Source file path"] = sourceFile.FullName;
                e.Data["Destination file path"] = destinationFile.FullName;
                throw;
            }
            finally
            {
                // After a successful move the temporary file no longer exists. File.Delete does
                // not throw for a missing file, so these lines also clear leftovers after a
                // failure.
                File.Delete(temporaryDestinationFile);
                File.Delete(temporaryDestinationFile + "-wal");
                File.Delete(temporaryDestinationFile + "-shm");
                File.Delete(temporaryDestinationFile + "-journal");
            }
        }
    }
}
