/*
 * Copies a finished backup zip into the backup root folder of each named cloud location and
 * removes old backups there. Location names are resolved through
 * CloudLocationController.GetLocation, and names it returns null for are skipped without notice.
 * Copying has a synchronous form through ProducerFileHelper.CopyFile and an asynchronous form that
 * streams the file and then carries over its modification time. Cleanup deletes files in each
 * location whose modification time is older than a cutoff taken from the project's backup
 * frequency. This is why the copy keeping the source's time decides when a copy becomes due for
 * deletion.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Cloud;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Files;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
    internal sealed class LocalCloudBackupController
    {
        private WebProject project;

        public LocalCloudBackupController(WebProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// Progress cancellation is checked before each location. The same zip goes to every
        /// location under its own file name.
        /// </summary>
        public void DoLocalCloudBackup(Cancelable progress, IEnumerable<string> cloudLocationUniqueNames, string zipFilePath)
        {
            foreach (string un in cloudLocationUniqueNames)
            {
                CancelHelper.CheckThrowCancel(progress);

                var cl = CloudLocationController.GetLocation(un);

                if (cl != null)
                {
                    this.coreDoLocalCloudBackup(cl, new FileInfo(zipFilePath));
                }
            }
        }

        /// <summary>
        /// Locations are handled one after another, and each copy is awaited before the next
        /// starts. Both token and progress object are checked before each location.
        /// </summary>
        public async Task DoLocalCloudBackupAsync(
            Cancelable progress,
            IEnumerable<string> cloudLocationUniqueNames,
            string zipFilePath,
            CancellationToken cancellationToken)
        {
            foreach (string un in cloudLocationUniqueNames)
            {
                cancellationToken.ThrowIfCancellationRequested();

                CancelHelper.CheckThrowCancel(progress);

                var cl = CloudLocationController.GetLocation(un);

                if (cl != null)
                {
                    await this.coreDoLocalCloudBackupAsync(
                        cl,
                        new FileInfo(zipFilePath),
                        cancellationToken
                    ).ConfigureAwait(false);
                }
            }
        }

        private void coreDoLocalCloudBackup(
            CloudLocation location,
            FileInfo zipFilePath)
        {
            var dir = location.GetBackupRootFolder(this.project);
            var targetPath = dir.CombineFile(zipFilePath.Name);

            ProducerFileHelper.CopyFile(
                zipFilePath,
                targetPath,
                null,
                true,
                false,
                null,
                true);
        }

        private async Task coreDoLocalCloudBackupAsync(
            CloudLocation location,
            FileInfo zipFilePath,
            CancellationToken cancellationToken)
        {
            var dir = location.GetBackupRootFolder(this.project);
            var destinationFilePath = dir.CombineFile(zipFilePath.Name);

            // The destination folder is created before a stream is opened on a file inside it.
            dir.Create();

            // Both ends use 128 KB buffers with asynchronous, sequential access. FileMode.Create
            // replaces an existing file of the same name, and FileShare.None keeps others from
            // opening the target while it is written.
            using (var sourceStream = new System.IO.FileStream(
                zipFilePath.FullName,
                System.IO.FileMode.Open,
                System.IO.FileAccess.Read,
                System.IO.FileShare.Read,
                bufferSize: 128 * 1024,
                options: System.IO.FileOptions.Asynchronous | System.IO.FileOptions.SequentialScan))
            using (var destinationStream = new System.IO.FileStream(
                destinationFilePath.FullName,
                System.IO.FileMode.Create,
                System.IO.FileAccess.Write,
                System.IO.FileShare.None,
                bufferSize: 128 * 1024,
                options: System.IO.FileOptions.Asynchronous | System.IO.FileOptions.SequentialScan))
            {
                await sourceStream.CopyToAsync(destinationStream, 128 * 1024, cancellationToken).ConfigureAwait(false);
            }

            // This is set after both streams are disposed, so no later write changes it. The copy
            // then carries the source zip's time, which the age check in
            // coreCleanupOldCloudBackups compares against the cutoff.
            destinationFilePath.LastWriteTime = zipFilePath.LastWriteTime;
        }

        /// <summary>
        /// Each resolvable location is cleaned in turn, with progress cancellation checked before
        /// each one.
        /// </summary>
        public void CleanupOldCloudBackups(
            Cancelable progress,
            IEnumerable<string> cloudLocationUniqueNames)
        {
            foreach (string un in cloudLocationUniqueNames)
            {
                CancelHelper.CheckThrowCancel(progress);

                var cl = CloudLocationController.GetLocation(un);

                if (cl != null)
                {
                    this.coreCleanupOldCloudBackups(progress, cl);
                }
            }
        }

        /// <summary>
        /// Runs the synchronous cleanup on a thread pool thread. The token is checked only before
        /// and after that run, so while it runs only the progress object can stop it.
        /// </summary>
        public async Task CleanupOldCloudBackupsAsync(
            Cancelable progress,
            IEnumerable<string> cloudLocationUniqueNames,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();

                this.CleanupOldCloudBackups(progress, cloudLocationUniqueNames);

                cancellationToken.ThrowIfCancellationRequested();
            }, cancellationToken).ConfigureAwait(false);
        }

        private void coreCleanupOldCloudBackups(
            Cancelable progress,
            CloudLocation location)
        {
            // The cutoff is now minus KeepOldBackupsFrequencyFactor times the scheduled frequency
            // in days. For example, if the product is 21 days, every matching file last written
            // more than 21 days ago is deleted.
            var olderThan = DateTime.Now.AddDays(
                -ProjectBackupController.KeepOldBackupsFrequencyFactor
                * new ProjectBackupSettings(this.project, null).ScheduledBackupFrequencyDays);

            // Hinweis: Hier tatsächlich auch nach allen Backups schauen, nicht nur die eigenem. Also
            // altmodische Backup-Dateien werden auch weggeputzt.
            string globPattern = "Backup - " + CoreBackupController.GetTitleForFileName(this.project.Context.GlobalFolderEnvironment, this.project, null) + " - *.zip";

            // Only files whose names start with "Backup - ", this project's title and " - ", and
            // end in .zip, are considered; other files in the folder stay untouched.
            var files = location.GetBackupRootFolder(this.project).SafeGetFiles(
                globPattern);

            LogAndTraceHelper.LogInfo($"[LocalCloudBackController - Alte Backups löschen] {files.Length} potentielle Backup-Dateien gefunden.");

            for (int fi = 0; fi < files.Length; fi++)
            {
                CancelHelper.CheckThrowCancel(progress);

                var file = files[fi];

                // Only strictly older files are deleted; a file written exactly at the cutoff is
                // kept.
                if (file.LastWriteTime < olderThan)
                {
                    LogAndTraceHelper.LogInfo($"[LocalCloudBackController - Alte Backups löschen] „{file}“ WIRD gelöscht, weil "
                        + $"sein Änderungsdatum „{file.LastWriteTime}“ < „{olderThan}“ ist.");

                    ZspSafeFileOperations.SafeDeleteFile(file.FullName);
                }
                else
                {
                    LogAndTraceHelper.LogInfo($"[LocalCloudBackController - Alte Backups löschen] „{file}“ wird NICHT gelöscht, weil "
                        + $"sein Änderungsdatum „{file.LastWriteTime}“ >= „{olderThan}“ ist.");
                }
            }
        }
    }
}
